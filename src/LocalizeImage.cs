/*
 * Shows a localized sprite on the attached Image, using lang_Key directly as the load path, read
 * from Resources or from the atlas database depending on fromAtlasDB. Each instance joins a static
 * list in Awake and leaves it in OnDestroy, so LocalizeChange can refresh all of them. A sprite is
 * loaded only when the key differs from the last one loaded, and the old sprite is cleared and
 * reported unused first.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class LocalizeImage : MonoBehaviour, ILanguageChange
{
    public string lang_Key;

    public string jalteZo_Key;

    public bool fromAtlasDB = true;

    private Image thisImage;

    /// <summary>
    /// Key of the sprite last loaded, or empty when nothing has been loaded yet.
    /// </summary>
    private string oldSpritePath = string.Empty;

    public static List<ILanguageChange> LocalizeImageList = new List<ILanguageChange>();

    public static void LocalizeChange()
    {
        foreach (var item in LocalizeImageList)
        {
            item.OnLanguageChange();
        }
    }

    public void ForceKeyChange(string key) {
        lang_Key = key;
        OnLanguageChange();
    }

    /// <summary>
    /// Reloads even when the object is inactive, because it calls OnEnable directly without
    /// checking activeInHierarchy.
    /// </summary>
    public void OnLanguageChange()
    {
        OnEnable();
    }

    // Use this for initialization
    void Awake()
    {
        LocalizeImageList.Add(this);
        thisImage = this.GetComponent<Image>();
    }

    void OnEnable()
    {
        if (!string.IsNullOrEmpty(lang_Key))
        {
            string needLoadKey = lang_Key;

            {
                // Example: the first enable with key "a" loads "a"; ForceKeyChange("b") releases
                // "a" and loads "b"; setting "b" again changes nothing.
                if (string.IsNullOrEmpty(oldSpritePath))
                {
                    oldSpritePath = needLoadKey;

                    if (!fromAtlasDB)
                    {
                        this.thisImage.sprite = Resources.Load<Sprite>(needLoadKey);
                    }
                    else 
                    {
                        this.thisImage.sprite = AtlasDatabase.instance.GetLocalizationSprite(needLoadKey);
                    }

                    // Resizes the RectTransform to match the sprite's pixel size.
                    thisImage.SetNativeSize();
                }
                else if (!needLoadKey.Equals(oldSpritePath))
                {
                    releaseResources();
                    oldSpritePath = needLoadKey;
                    if (!fromAtlasDB)
                    {
                        this.thisImage.sprite = Resources.Load<Sprite>(needLoadKey);
                    }
                    else
                    {
                        this.thisImage.sprite = AtlasDatabase.instance.GetLocalizationSprite(needLoadKey);
                    }

                    thisImage.SetNativeSize();
                }
            }			
        }
    }
    
    private void releaseResources() {
        // Notifies TankClient3 only when a sprite was actually cleared, so repeated calls send no
        // extra notices.
        if (null != this.thisImage.sprite) {
            this.thisImage.sprite = null;
            if (null != TankClient3.instance) {
                TankClient3.instance.NotifyUnusedResource();
            }
        }
    }

    void OnDestroy()
    {
        releaseResources();
        LocalizeImageList.Remove(this);
    }
}
