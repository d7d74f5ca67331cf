/*
 * Builds name-keyed lookups of inspector-assigned sprites and particle materials once in Awake and
 * serves them through a static instance. Callers must use the Get methods only after Awake has
 * run. Each Get method indexes its dictionary directly, so an unknown name throws
 * KeyNotFoundException rather than returning null.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class AtlasDatabase : MonoBehaviour
{
	public Font CommonSimChinaFont;
	public Sprite[] flagicons;
	public Sprite[] localizationDB;
	public Sprite[] skinDB;
	public Sprite[] shopGemItemDB;
	public Material[] particleMatDB;

	private Dictionary<string, Sprite> localizationDBDict;
	private Dictionary<string, Sprite> skinDBDict;
	private Dictionary<string, Sprite> shopGemItemDBDict;
	private Dictionary<string, Material> particleMatDBDict;
	public static AtlasDatabase instance;
	void Awake()
	{
		// Installs a plain SynchronizationContext on the thread running Awake before the lookups
		// are built.
		SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());

		// Whichever AtlasDatabase awakes last becomes the shared instance.
		instance = this;

		skinDBCnt = skinDB.Length;
		shopGemItemDBCnt = shopGemItemDB.Length;
		localizationDBCnt = localizationDB.Length;
		particleMatDBCnt = particleMatDB.Length;

		localizationDBDict = new Dictionary<string, Sprite>();
		skinDBDict = new Dictionary<string, Sprite>();
		shopGemItemDBDict = new Dictionary<string, Sprite>();
		particleMatDBDict = new Dictionary<string, Material>();

		// Dictionary.Add throws on a repeated asset name, so names within each array must be
		// unique or Awake stops partway.
		for (int i = 0; i < localizationDBCnt; ++i)
		{
			localizationDBDict.Add(localizationDB[i].name, localizationDB[i]);
		}

		for (int i = 0; i < skinDBCnt; ++i)
		{
			skinDBDict.Add(skinDB[i].name, skinDB[i]);
		}

		for (int i = 0; i < shopGemItemDBCnt; ++i)
		{
			shopGemItemDBDict.Add(shopGemItemDB[i].name, shopGemItemDB[i]);
		}
		for (int i = 0; i < particleMatDBCnt; ++i)
		{
			particleMatDBDict.Add(particleMatDB[i].name, particleMatDB[i]);
		}
	}

	int skinDBCnt;
	public Sprite GetLocalizationSprite(string spriteName)
	{
		return localizationDBDict[spriteName];
	}
	public Sprite GetSkinSprite(string spriteName)
	{
		return skinDBDict[spriteName];
	}

	int shopGemItemDBCnt;
	public Sprite GetShopGemItemSprite(string spriteName)
	{
		return shopGemItemDBDict[spriteName];
	}

	int localizationDBCnt;

	int particleMatDBCnt;
	/// <summary>
	/// The argument is matched against the material's asset name, not a file path.
	/// </summary>
	public Material GetParticleMaterial(string newMaterialPath)
	{
		return particleMatDBDict[newMaterialPath];
	}
}
