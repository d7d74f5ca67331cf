/*
 * Runs flight animations that carry UI or world objects from a start point to an end point along a
 * curved, waving path. StartGeneral builds an enumerator and registers it. LateUpdate then
 * advances every registered enumerator once per frame and removes those that are null or finished.
 * The singleton is loaded from a Resources prefab on first access and survives scene loads. Update
 * records where the latest touch began, exposed as LastTouchPoint.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

//Coin Or WPanel Move Director.
public class CommonObtainDirector : MonoBehaviour
{
    //motion data API

    public AnimationCurve WingForceCurve;
    /// <summary>
    /// All curves are sampled with normalized time from 0 to 1.
    /// </summary>
    public AnimationCurve DistCurve;
    public AnimationCurve WeightCurve;
    public AnimationCurve OptAlphaCurve;
    public AnimationCurve OptScaleCurve;

	static CommonObtainDirector instance = null;

    /// <summary>
    /// Advanced in insertion order by LateUpdate; ClearAll drops every entry without running any
    /// completion callback.
    /// </summary>
    private List<IEnumerator> etors = new List<IEnumerator>();//do not remove from call order.
    public Vector2 LastTouchPoint = Vector2.zero;

	public static CommonObtainDirector Instance
	{
		get
		{
			if (null == instance)
			{
				_init();
			}
			return instance;
		}
	}

	private static void _init()
	{
		// Needs a prefab named CommonObtainDirector under Resources that carries this component.
		instance = ((GameObject)Instantiate(Resources.Load("CommonObtainDirector", typeof(GameObject)))).GetComponent<CommonObtainDirector>();
		instance.gameObject.name = instance.GetType().Name;
	}

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

    /// <summary>
    /// Finished entries are collected here and removed after the loop so the list is not changed
    /// while it is being iterated.
    /// </summary>
    List<IEnumerator> lazyRemove = new List<IEnumerator>();
    void Update()
    {
        if ( 0 < Input.touchCount &&
             Input.touches[0].phase == TouchPhase.Began)
        {
            LastTouchPoint = Input.touches[0].position;
        }
    }

    void LateUpdate()
    {
        lazyRemove.Clear();
        // Count is captured first, so animations added during this pass, for example by an
        // onComplete callback, start moving on the next frame.
        for (int count = etors.Count, i = 0; count > i; ++i)
        {
            if (null == etors[i] || false == etors[i].MoveNext())
            {
                lazyRemove.Add(etors[i]);
            }
        }

        for (int count = lazyRemove.Count, i = 0; count > i; ++i)
        {
            etors.Remove(lazyRemove[i]);
        }
    }

    public void Init()
    {
    }

    //clear all object call method.
    public void ClearAll()
    {
        for (int count = etors.Count, i = 0; count > i; ++i)
        {
            etors[i] = null;
        }
        etors.Clear();
    }

	/// <summary>
	/// The returned enumerator is already driven by LateUpdate; running it elsewhere too would
	/// advance it more than once per frame.
	/// </summary>
	public IEnumerator StartGeneral(Transform target, Vector3 startPos, Vector3 endPos, float period, float sphereRadius, Action onComplete, Action<float> onUpdate = null)
	{
		IEnumerator it = crtGeneral(target, startPos, endPos, period, sphereRadius, onComplete, onUpdate);
		etors.Add(it);
		return it;
	}

	IEnumerator crtGeneral(Transform target, Vector3 startPos, Vector3 endPos, float period, float sphereRadius, Action onComplete, Action<float> onUpdate = null)
    {
		//z-order통제
        startPos.z = endPos.z;
        // Both z values are flattened to 0 so motion stays in the XY plane.
        endPos.z = startPos.z = 0;

		//Random In Ball
		var rndUnit = UnityEngine.Random.insideUnitCircle * sphereRadius;
		// The start is shifted by a random point within sphereRadius; a radius of 0 keeps the
		// exact start.
		var newStartPos = startPos + new Vector3(rndUnit.x, rndUnit.y, 0f); //거의 일치하니 Z포지션 연산은 의미가 작다.

		//fixed parameter
		bool isCW = 0.5f <= UnityEngine.Random.value ? true : false;

		//static value
		Vector3 v3Start = newStartPos;
		Vector3 v3End = endPos;
        Vector3 towardVectorOrg = v3End - v3Start;
		towardVectorOrg.z = 0f;
		var v3Mag = towardVectorOrg.magnitude;
        // If start and end coincide, this is zero, the perpendicular is zero too, and no sideways
        // sway occurs.
        Vector3 towardVector = towardVectorOrg.normalized;
        // Crossing with forward or back gives the in-plane perpendicular on one side or the other,
        // so the arc bends left or right at random.
        Vector3 perpVector = Vector3.Cross(towardVector, isCW ? Vector3.forward : Vector3.back).normalized;
		perpVector.z = 0f;

		//RectTransform Support
		RectTransform rtTransTarget = target.GetComponent<RectTransform>();
        bool isRectTransform = null != rtTransTarget;

        if (isRectTransform)
            rtTransTarget.anchoredPosition = newStartPos;
        else
            target.position = newStartPos;

        

        // Time starts at -deltaTime so the first pass samples norm 0; a period of 0 or less skips
        // the loop and jumps straight to the end.
        for (float time = -Time.deltaTime; period > (time += Time.deltaTime); )
        {
            //Normlize
            var norm = time / period;

            //Evaluate
            var weight = WeightCurve.Evaluate(norm);
            var wingForce = WingForceCurve.Evaluate(norm);
            var dist = DistCurve.Evaluate(norm);

            bool isNegDist = 0f > dist;

            // Vector3.Lerp clamps dist to 0..1, so curve overshoot does not carry the object past
            // either end.
            Vector3 distPosition = Vector3.Lerp(newStartPos, endPos, dist);
            Vector3 wingPosition = perpVector * wingForce;
			wingPosition.z = 0f;

            // Weight 0 gives the full sideways offset and weight 1 puts the object on the straight
            // line.
            if (isRectTransform)
                rtTransTarget.anchoredPosition = Vector3.Lerp(distPosition + wingPosition, distPosition, weight);// waving effect
            else
                target.position = Vector3.Lerp(distPosition + wingPosition, distPosition, weight);// waving effect

            if (null != onUpdate)
                onUpdate(norm);
            // Yields once; the next LateUpdate MoveNext resumes here.
            yield return 0;
        }

		//최종 도달 위치 정합성 부여
		if (isRectTransform)
            rtTransTarget.anchoredPosition = endPos;
        else
            target.position = endPos;

		// The snap to endPos above removes any gap left by the last sampled frame before
		// onComplete runs inside LateUpdate.
		if (null != onComplete)
		    onComplete();

		yield break;
    }
}
