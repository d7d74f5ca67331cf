using System.Collections.Generic;
using Lean;
using UnityEngine;

/// <summary>
/// Names the scene's pools: every LeanPool below this object is found by its object's name
/// ("player", "item", "explosion", "tankexplosion", "audio", the wreck's pool).
/// </summary>
public class PrefabPreloader : MonoBehaviour
{
	public static Dictionary<string, LeanPool> preload_pooler = new Dictionary<string, LeanPool>();

	void Awake()
	{
		preload_pooler.Clear();
		foreach (LeanPool pool in GetComponentsInChildren<LeanPool>(true)) {
			preload_pooler[pool.name] = pool;
		}
	}
}
