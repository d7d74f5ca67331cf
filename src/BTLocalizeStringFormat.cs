/*
 * Builds a text from a format string whose arguments are literal values or localization keys that
 * are translated when the component is enabled.
 */
using TMPro;
using UnityEngine;

[System.Serializable]
public class CustomStringFormat
{
    public bool isLocaleKey;
    public string value;

    public override string ToString()
    {
        if(isLocaleKey)
        {
            return Lean.Localization.LeanLocalization.GetTranslationText(value);
        }
        return value;
    }
}

public class BTLocalizeStringFormat : MonoBehaviour
{
    public CustomStringFormat[] stringValues;
    public TextMeshProUGUI targetText;

    [TextArea]
    public string formatString = "{0} : {1}";

    void OnEnable()
    {
        // The array is passed as the argument list, and each element's ToString picks either the
        // literal or the translation; "{0} : {1}" with a key and "100" gives the translation, a
        // colon, then 100.
        targetText.text = string.Format(formatString, stringValues);
    }
}
