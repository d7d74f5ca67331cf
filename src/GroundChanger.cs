/*
 * Applies a ground material picked by an index saved in PlayerPrefs, optionally scrolling its
 * texture along x.
 */
using UnityEngine;

public class GroundChanger : MonoBehaviour
{
	public Material[] groundSets;
	public Renderer targetRenderer;

	public bool useUVFlow = false;
	public float uvspeed;

	private float time = 0;
	private Vector2 uvVector = Vector2.zero;

	public static int LastGroundIdx {
		get { return PlayerPrefs.GetInt ("LASTGROUNDIDX", 3); }
		set { PlayerPrefs.SetInt ("LASTGROUNDIDX", value); }
	}
		
	private void OnEnable()
	{
		SetGround ();
	}

	public void SetGround()
	{
		// Values above 2 pick randomly among materials 0 to 2, since the int maximum of
		// Random.Range is exclusive.
		if(LastGroundIdx > 2)
		{
			targetRenderer.material = groundSets[Random.Range (0, 3)];
		} else {
			targetRenderer.material = groundSets[LastGroundIdx];
		}
	}
	private void LateUpdate()
	{
		if (useUVFlow)
		{
			time += uvspeed;
			time = Mathf.Repeat (time, 1);

			uvVector.x = time;
			targetRenderer.material.mainTextureOffset = uvVector;
		}
	}

	public static void SetNextGroundSet()
	{
		// Cycles 0,1,2,3; reads default 0, not 3, so with no saved key the first call stores 1.
		int cIndex = PlayerPrefs.GetInt ("LASTGROUNDIDX", 0);
		cIndex++;
		if (cIndex >= 4)
			cIndex = 0;
		PlayerPrefs.SetInt ("LASTGROUNDIDX", cIndex);
	}
}
