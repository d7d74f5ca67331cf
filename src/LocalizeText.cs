/*
 * Keeps a legacy UI Text on the built-in Arial font and shows lang_Key as its text whenever it is
 * enabled or the language changes. A static list lets LocalizeChange refresh every active
 * instance.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


[RequireComponent(typeof(Text))]
public class LocalizeText : MonoBehaviour, ILanguageChange {
    public string lang_Key;
    private Text thisText;
    public Text ThisText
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
        if (this.gameObject.activeInHierarchy)
        {
            OnEnable();
        }
    }
    void Awake()
    {
        LocalizeTextList.Add(this);
        thisText = this.GetComponent<Text>();
    }

    void OnEnable ()
    {
        // Reassigned on every enable, so any font set elsewhere is replaced.
        this.thisText.font = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");//材质
        if (!string.IsNullOrEmpty(lang_Key))
        {	            
            // The key string itself becomes the text, and an empty key keeps the current text.
            thisText.text = lang_Key;
        }
    }

    void OnDestroy()
    {
        LocalizeTextList.Remove(this);
    }
}
