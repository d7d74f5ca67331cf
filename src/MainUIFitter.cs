/*
 * Fits a 1280x720 landscape UI to the screen once, in Awake. At 16:9 or narrower it stretches to
 * fill the screen; wider screens get a centered, wider rect that is scaled down.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainUIFitter : MonoBehaviour
{
    private RectTransform rt;
    void Awake()
    {
        rt = this.GetComponent<RectTransform>();

        //缩放系数=当前屏幕宽高比/工程设置宽高比（1280:720=16:9）
        float k = 16f / 9f;

        //只考虑横屏
        float modify = Mathf.Max((float)Screen.width / (float)Screen.height / k, 1f);

        //小于1.01时强制拉伸达到充满屏幕
        if (modify <= 1.01f)
        {
            rt.anchorMax = Vector2.one;
            rt.anchorMin = Vector2.zero;
            rt.sizeDelta = new Vector2(0f, 0f);
            rt.localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            // Example: 2400x1080 gives modify 1.25, so the size becomes 1600x720 at scale 0.75.
            rt.anchorMin = new Vector2(0.5f, 0.5f);
            rt.anchorMax = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(1280f * modify, 720f);
            rt.localScale = new Vector3(2f - modify, 2f - modify, 1f);
        }
    }
}
