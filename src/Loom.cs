using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions queued from any thread on the main thread, in this component's next Update.
/// </summary>
public class Loom : MonoBehaviour
{
	static readonly List<Action> queued = new List<Action>();

	public static void QueueOnMainThread(Action action)
	{
		lock (queued) {
			queued.Add(action);
		}
	}

	void Awake()
	{
		// Actions left by a scene before this one have nothing to run on.
		lock (queued) {
			queued.Clear();
		}
	}

	void Update()
	{
		Action[] actions;
		lock (queued) {
			actions = queued.ToArray();
			queued.Clear();
		}
		foreach (Action action in actions) {
			action();
		}
	}
}
