/*
 * Fills a TextMeshPro text with the translation LeanLocalization returns for lang_Key. Instances
 * join a static list in Awake and leave it on destroy. LocalizeChange re-translates the active
 * ones, and inactive ones catch up in OnEnable when they are shown again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Lean.Localization;


[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizeTMPText : MonoBehaviour, ILanguageChange
{
    public string lang_Key;
    private TextMeshProUGUI thisText;
    public TextMeshProUGUI ThisText
    {
        get
        {
            return thisText;
        }
    }

    public static List<ILanguageChange> LocalizeTextList = new List<ILanguageChange>();

    public static void LocalizeChange()
    {
        foreach (var item in LocalizeTextList)
        {
            item.OnLanguageChange();
        }
    }

    public void ForceKeyChange(string key)
    {
        lang_Key = key;
        OnLanguageChange();
    }

    public void OnLanguageChange()
    {
        // Skipped while the object is inactive; the next OnEnable applies the current key anyway.
        if (this.gameObject.activeInHierarchy)
        {
            OnEnable();
        }
    }
    void Awake()
    {
        LocalizeTextList.Add(this);
        thisText = this.GetComponent<TextMeshProUGUI>();
    }

    void OnEnable()
    {
        // An empty key leaves whatever text is already set.
        if (!string.IsNullOrEmpty(lang_Key))
        {
            thisText.text = LeanLocalization.GetTranslationText(lang_Key);
        }
    }

    void OnDestroy()
    {
        LocalizeTextList.Remove(this);
    }
}
