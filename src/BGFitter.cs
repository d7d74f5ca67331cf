/*
 * Scales a background at start so it widens to cover screens wider than 16:9.
 */
using UnityEngine;

public class BGFitter : MonoBehaviour {

    void Start ()
    {
        var defaultAspect = 16.0f / 9.0f;
        // A 2:1 screen gives 2 / 1.778 ≈ 1.125; narrower screens clamp to 1.
        var ScaleHeight = Mathf.Max((float)Screen.width / Screen.height/defaultAspect, 1f);
        Debug.Log("sacle "+ScaleHeight);
        GetComponent<RectTransform>().localScale = new Vector3(1.6f* ScaleHeight, 0.9f*ScaleHeight, 1);
    }
}
