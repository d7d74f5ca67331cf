using Lean;
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

/// <summary>
/// Every instance registers itself in the static list on Awake and leaves it on OnDestroy.
/// </summary>
public class TankControl : MonoBehaviour, ControlFunction {

	public static List<TankControl> listTankControls = new List<TankControl>();
	private NavMeshAgent agent;
	public SpriteRenderer sprSelected;
    
    // Use this for initialization
    void Awake () {
		agent = GetComponent<NavMeshAgent>();
		SetSelected(false);
		listTankControls.Add(this);
    }

	void OnDestroy () {
		listTankControls.Remove(this);
	}

	/// <summary>
	/// Selecting one tank deselects all others, so at most one selection sprite is shown.
	/// </summary>
	public void SetSelected(bool isSelected) {
		if (isSelected) {
			sprSelected.enabled = true;
			foreach (TankControl tc in listTankControls)
			{
				if (tc != this){
					tc.SetSelected(false);
				}
			}
		} else {
			sprSelected.enabled = false;
		}
	}
	
	public void SetTarget(Vector3 pos) {
		agent.destination = pos;
	}

    // Use this for initialization
    void Start () {
    }
    
    // Update is called once per frame
    void Update () {
    }
}
