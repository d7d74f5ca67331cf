/*
 * Sets the particle renderer's material to the one the atlas database returns for lang_Key. It
 * uses the same static registry and load-only-on-change rule as the localized image, and it also
 * refreshes inactive instances.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class LocalizeParticleSystem : MonoBehaviour, ILanguageChange
{
	public string lang_Key;

    public static List<ILanguageChange> LocalizePartSysList = new List<ILanguageChange>();
    /// <summary>
    /// Key of the material last assigned, or empty until the first load.
    /// </summary>
    private string oldMaterialPath = string.Empty;
    /// <summary>
    /// Fetched from the same GameObject in Awake; RequireComponent only guarantees the
    /// ParticleSystem, and Unity adds this renderer alongside it.
    /// </summary>
    private ParticleSystemRenderer thisPartSysRenderer;

    public static void LocalizeChange()
    {
        foreach (var item in LocalizePartSysList)
        {
            item.OnLanguageChange();
        }
    }


    public void OnLanguageChange()
    {
        OnEnable();
    }

    // Use this for initialization
    void Awake()
    {
        LocalizePartSysList.Add(this);
        thisPartSysRenderer = this.GetComponent<ParticleSystemRenderer>();
    }

    void OnEnable()
    {
        if (!string.IsNullOrEmpty(lang_Key))
        {
            string needLoadKey = lang_Key;

            {
                // The first load records the key and assigns the material; after that, only a
                // different key reloads, so repeated enables keep the current material.
                if (string.IsNullOrEmpty(oldMaterialPath))
                {
                    oldMaterialPath = needLoadKey;
                    this.thisPartSysRenderer.material = AtlasDatabase.instance.GetParticleMaterial(needLoadKey);
                }
                else if (!needLoadKey.Equals(oldMaterialPath))
                {
                    releaseResources();
                    oldMaterialPath = needLoadKey;
                    this.thisPartSysRenderer.material = AtlasDatabase.instance.GetParticleMaterial(needLoadKey);
                }
            }
        }
    }

    private void releaseResources()
    {
        // Clears the material and tells TankClient3 a resource is unused, but only if a material
        // was set.
        if (null != this.thisPartSysRenderer.material)
        {
            this.thisPartSysRenderer.material = null;
            if (null != TankClient3.instance)
            {
                TankClient3.instance.NotifyUnusedResource();
            }
        }
    }

    void OnDestroy()
    {
        releaseResources();
        LocalizePartSysList.Remove(this);
    }
}
