/*
 * Runs in edit mode too, picking a random hue for IndirectColor at start and pushing the color to
 * the global shader property _IndirectColor whenever it differs from the last pushed value.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class GlobalEnvironmentSetting : MonoBehaviour
{
    public Color IndirectColor = Color.gray;
    Color storedIndirectColor = Color.gray;

    private void Awake()
    {
        float newScreenWidth = (Screen.width * 1f);
        float aspectRatio = (float)Screen.height / (float)Screen.width;

        // Re-applies the current width and the height it implies, so the size stays and fullscreen
        // is forced.
        Screen.SetResolution((int)newScreenWidth, (int)(newScreenWidth * aspectRatio), true);

        var textures = FindObjectsOfType<Texture>();
        for (int n = 0; textures.Length > n; ++n)
        {
        }
    }

    // Use this for initialization
    IEnumerator Start()
    {
        Random.seed = (int)System.DateTime.Now.Ticks;
        float currentH, currentS, currentV;
        Color.RGBToHSV(IndirectColor, out currentH, out currentS, out currentV);
        // Only the hue is randomized; with zero saturation, as in the default gray, the color does
        // not change.
        currentH = Random.value;
        changeIndirectColor(currentH, currentS, currentV);

        yield break;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void LateUpdate()
    {
        if (IndirectColor != storedIndirectColor) OnChangeIndirectColor();
    }

    void changeIndirectColor(float H, float S, float V)
    {
        float a = IndirectColor.a;
        Color c = Color.HSVToRGB(Mathf.Clamp01(H + Time.smoothDeltaTime * 0.1f), S, V);
        c.a = a;
        IndirectColor = c;
    }
    void OnChangeIndirectColor()
    {
        Shader.SetGlobalColor("_IndirectColor", IndirectColor);
        storedIndirectColor = IndirectColor;
    }
}
