/*
 * Visual projectile group that shows one to five bullets side by side, sized by level, then flies
 * to a target and returns itself to the pool. Setup picks the layout, StartAction moves and
 * schedules the despawn, and OnDespawn hides and clears everything so the next Setup starts from a
 * blank state.
 */
using UnityEngine;
using Lean;

public class TankBulletTail : MonoBehaviour
{
	GameObject thisGameObject;
	Transform thisTransform;

	public TrailRenderer[] trailRenderer;
	public ParticleSystem[] particleRenderer;
	public GameObject[] bulletGO;

	Vector3[] bulletSplines;
	void Awake ()
	{
		thisGameObject = gameObject;
		thisTransform = transform;

		bulletSplines = new Vector3[]{Vector3.zero,Vector3.zero,Vector3.zero ,Vector3.zero,Vector3.zero };
	}

	public void OnDespawn ()
	{
		
		// Hides every bullet and clears trails and particles, so a reused object shows only what
		// the next Setup turns on.
		for (int i = 0; i < bulletGO.Length; ++i)
			bulletGO[i].SetActive(false);
		for (int i = 0; i < trailRenderer.Length; ++i)
			trailRenderer[i].Clear();
		for (int i = 0; i < particleRenderer.Length; ++i)
		{
			particleRenderer[i].Stop(true);
			particleRenderer[i].Clear(true);
		}
	}

	public void Setup(int type, int level)
	{
        // Scale grows linearly from 1.0 at level 1 to 1.5 at level 50; level 25 gives 24/49*0.5+1,
        // about 1.245.
        float scale = ((level - 1) / (49f)) * 0.5f + 1f;
        thisTransform.localScale = Vector3.one * scale;
		// Types 2 to 5 show that many bullets 0.4 units apart, centred on zero, with offsets
		// multiplied by the scale; the arrays must hold at least that many entries. Any other type
		// shows one bullet at the centre.
		if (type == 2)
		{
			bulletGO[0].SetActive(true);
			bulletGO[1].SetActive(true);
			bulletGO[0].transform.localPosition = new Vector3(-0.2f, 0, 0) * scale;
			bulletGO[1].transform.localPosition = new Vector3(0.2f, 0, 0) * scale;
			particleRenderer[0].Play(true);
			particleRenderer[1].Play(true);
		}
		else if (type == 3)
		{
			bulletGO[0].SetActive(true);
			bulletGO[1].SetActive(true);
			bulletGO[2].SetActive(true);
			bulletGO[0].transform.localPosition = new Vector3(-0.4f, 0, 0) * scale;
			bulletGO[1].transform.localPosition = new Vector3(0, 0, 0) * scale;
			bulletGO[2].transform.localPosition = new Vector3(0.4f, 0, 0) * scale;
			particleRenderer[0].Play(true);
			particleRenderer[1].Play(true);
			particleRenderer[2].Play(true);
		}
		else if (type == 4)
		{
			bulletGO[0].SetActive(true);
			bulletGO[1].SetActive(true);
			bulletGO[2].SetActive(true);
			bulletGO[3].SetActive(true);
			bulletGO[0].transform.localPosition = new Vector3(-0.6f, 0, 0) * scale;
			bulletGO[1].transform.localPosition = new Vector3(-0.2f, 0, 0) * scale;
			bulletGO[2].transform.localPosition = new Vector3(0.2f, 0, 0) * scale;
			bulletGO[3].transform.localPosition = new Vector3(0.6f, 0, 0) * scale;
			particleRenderer[0].Play(true);
			particleRenderer[1].Play(true);
			particleRenderer[2].Play(true);
			particleRenderer[3].Play(true);
		}
		else if (type == 5)
		{
			bulletGO[0].SetActive(true);
			bulletGO[1].SetActive(true);
			bulletGO[2].SetActive(true);
			bulletGO[3].SetActive(true);
			bulletGO[4].SetActive(true);
			bulletGO[0].transform.localPosition = new Vector3(-0.8f, 0, 0) * scale;
			bulletGO[1].transform.localPosition = new Vector3(-0.4f, 0, 0) * scale;
			bulletGO[2].transform.localPosition = new Vector3(0f, 0, 0) * scale;
			bulletGO[3].transform.localPosition = new Vector3(0.4f, 0, 0) * scale;
			bulletGO[4].transform.localPosition = new Vector3(0.8f, 0, 0) * scale;
			particleRenderer[0].Play(true);
			particleRenderer[1].Play(true);
			particleRenderer[2].Play(true);
			particleRenderer[3].Play(true);
			particleRenderer[4].Play(true);
		}
		else
		{
			bulletGO[0].SetActive(true);
			bulletGO[0].transform.localPosition = new Vector3(0f, 0, 0);
			particleRenderer[0].Play(true);
		}
	}
	public void StartAction(Vector3 moveTo,float delay)
	{
		// Tweens to the target's x and y while keeping the current z.
		LeanTween.move(thisGameObject, new Vector3(moveTo.x, moveTo.y, thisTransform.position.z), delay).setEase(LeanTweenType.easeOutSine);
		// Despawn comes at twice the travel time; with a delay of 0.5 the group arrives at 0.5 s
		// and is pooled at 1.0 s.
		LeanTween.delayedCall(delay*2f, ()=>
		{
			LeanPool.Despawn(thisGameObject);
		});
	}
}
