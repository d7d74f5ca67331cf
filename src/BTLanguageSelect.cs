/*
 * Marks the active language button and switches the language when one is clicked. The buttons must
 * follow BTLangOrder's order, since both methods use the enum value as the array index.
 */
using System;
using Lean.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BTLanguageSelect : MonoBehaviour
{
    public GameObject[] langBtnGO;
    public Image[] langBtns;

    void OnEnable()
    {
        // Converts the language name to SystemLanguage and then to BTLangOrder by name, falling
        // back to English if either step fails.
        if (!Enum.TryParse(LeanLocalization.CurrentLanguage, out SystemLanguage systemLanguage))
        {
            systemLanguage = SystemLanguage.English;
        }
        if (!Enum.TryParse(systemLanguage.ToString(), out BTLangOrder language))
        {
            language = BTLangOrder.English;
        }

        for (int i = 0; i < langBtns.Length; i++)
        {
            langBtns[i].enabled = (i == (int)language);
        }
    }

    public void OnChangeLanguage()
    {
        for (int i = 0; i < langBtnGO.Length; i++)
        {
            // The clicked button is identified through the event system's selected object, and its
            // index names the new language.
            langBtns[i].enabled = (EventSystem.current.currentSelectedGameObject == langBtnGO[i]);
            if (langBtns[i].enabled)
            {
                LeanLocalization.CurrentLanguage = Enum.GetName(typeof(BTLangOrder), i);
            }
        }
    }
}
