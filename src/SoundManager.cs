/*
 * Plays background music, one-shot effects and one looping effect from an indexed clip array, kept
 * in a single persistent instance built from a Resources prefab. Instance creates it on first
 * access; InitAsync can load it in the background beforehand. Repeats of an effect ID within 0.1
 * seconds are dropped: PlaySFX registers a hold iterator per ID, and Update steps every hold once
 * per frame until it releases the ID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections; 
using Object = UnityEngine.Object;

public class SoundManager : MonoBehaviour {

	private static SoundManager instance = null ;

	/// <summary>
	/// Seconds during which a repeat of the same effect ID is ignored.
	/// </summary>
	private const float kHoldingPeriod = 0.1f;
	
	public AudioSource AudioSourceInst;
	public AudioSource FXSourceInst;
	public AudioSource FXLoopSourceInst;
	public AudioClip[] AudioDatas = null;

	/// <summary>
	/// IDs on hold; the iterators that release them are stepped by Update, not started as
	/// coroutines.
	/// </summary>
	private HashSet<int> holdingAudioID = new HashSet<int>();
	private List<IEnumerator> holdingAudioDuplicates = new List<IEnumerator>();
	private List<IEnumerator> lazyRemoveUpdateHoldingAudioDuplicates = new List<IEnumerator>();

	public static SoundManager Instance
	{
		get
		{
			if(null == SoundManager.instance)
			{
				_init();
			}
			return SoundManager.instance;
		}
	}

	/// <summary>
	/// 인스턴스를 강제로 초기화한다.
	/// </summary>
	private static void _init()
	{
		SoundManager.instance = (Object.Instantiate(Resources.Load("SoundManager", typeof(GameObject))) as GameObject).GetComponent<SoundManager>();
		instance.gameObject.name = instance.GetType().Name;
	}

	/// <summary>
	/// Checks for an instance without creating one, unlike Instance.
	/// </summary>
	public static bool isNull
	{
		get
		{
			return instance == null;
		}
	}

	public bool EnableBGM
	{
		set
		{
			AudioSourceInst.mute = !value;
		}
	}

	public bool EnableSFX
	{
		set
		{
			FXSourceInst.mute = FXLoopSourceInst.mute = !value;
		}
		get
		{
			// Reads only the one-shot source; the setter keeps both effect sources in step.
			return !FXSourceInst.mute;
		}
	}

	void Awake ()
	{
		// Kept across scene loads so the single instance survives.
		DontDestroyOnLoad(gameObject);

		FXLoopSourceInst.loop = true;
		FXLoopSourceInst.clip = null;
	}

	void Update ()
	{
		updateHoldingAudioDuplicates();
	}

	public void Init ()
	{
	}

	//asset load
	public static IEnumerator InitAsync ()
	{
		if (instance == null)
		{
			ResourceRequest request = Resources.LoadAsync("SoundManager", typeof(GameObject));
			yield return request;

			// Checked again after the load, since Instance may have made one meanwhile.
			if (instance == null)
			{
				instance = Instantiate(request.asset as GameObject).GetComponent<SoundManager>();
				instance.gameObject.name = instance.GetType().Name;
			}

			yield return 0;
		}
	}
	
	public void PlayBGM (int aID)
	{
		AudioSourceInst.clip = AudioDatas[aID];
		if (!AudioSourceInst.isPlaying)
			AudioSourceInst.Play ();
	}
	
	public void StopBGM ()
	{
		AudioSourceInst.Stop ();
	}
	
	public void SetBGMVolume (float volume)
	{
		AudioSourceInst.volume = volume;
	}
	
	public void PlaySFX (int aID, float volume = 1.0f)
	{
		try
		{
			// Held repeats are dropped silently; an out-of-range ID throws inside the try and is
			// only logged.
			if (checkAudioDuplicate(aID))
			{
				AudioClip audio = AudioDatas[aID];
				if (audio)
					FXSourceInst.PlayOneShot (audio, volume);
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e);
		}
	}
	
	public void PlaySFXLoop (int aID, float volume = 1.0f)
	{
		try
		{
			// The previous looping effect is stopped first.
			StopSFXLoop ();
			
			FXLoopSourceInst.clip = AudioDatas[aID];
			FXLoopSourceInst.volume = volume;
			FXLoopSourceInst.Play ();
		}
		catch (Exception e)
		{
			Debug.LogError(e);
		}
	}
	
	public void StopSFXLoop ()
	{
		FXLoopSourceInst.Stop ();
	}

	bool checkAudioDuplicate(int aID)
	{
		if (holdingAudioID.Contains(aID))
		{
			return false;
		}

		holdingAudioID.Add(aID);
		IEnumerator work = crtHoldingAudioDuplicate(aID);
		holdingAudioDuplicates.Add(work);
		return true;
	}

	IEnumerator crtHoldingAudioDuplicate(int aID)
	{
		// Starts at minus this frame's delta so the first step counts as zero; with 0.02 s frames
		// the sum runs 0, 0.02 … 0.10 and the ID is released on the sixth step. Unscaled time
		// keeps the hold running when the time scale is zero.
		float time = -Time.unscaledDeltaTime;
		while (kHoldingPeriod > (time += Time.unscaledDeltaTime))
		{
			yield return 0;
		}

		holdingAudioID.Remove(aID);
	}

	void updateHoldingAudioDuplicates()
	{
		// Finished iterators are collected first and removed afterwards, so the list is not
		// changed while it is walked.
		lazyRemoveUpdateHoldingAudioDuplicates.Clear();
		for (int max = holdingAudioDuplicates.Count, i = 0; max > i; ++i)
		{
			if (null == holdingAudioDuplicates[i] || false == holdingAudioDuplicates[i].MoveNext())
			{
				lazyRemoveUpdateHoldingAudioDuplicates.Add(holdingAudioDuplicates[i]);
			}
		}

		for (int max = lazyRemoveUpdateHoldingAudioDuplicates.Count, i = 0; max > i; ++i)
		{
			holdingAudioDuplicates.Remove(lazyRemoveUpdateHoldingAudioDuplicates[i]);
		}
	}

	internal void PlaySFX3D(Vector3 position,int aID)
	{
		// Uses a pooled audio object, so neither the shared effect sources nor the duplicate hold
		// apply.
		GameObject go = PrefabPreloader.preload_pooler["audio"].FastSpawn(position,Quaternion.identity);
		go.GetComponent<AudioPoolObject>().Spawn(position,AudioDatas[aID]);
	}
}
