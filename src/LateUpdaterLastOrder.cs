/*
 * Runs callbacks through the instance that last ran Awake. One-shot actions queued by AddAction
 * run in the next LateUpdate, and actions registered with AddActionList run on every FixedUpdate
 * until RemoveAction removes them. The static methods read that instance, so this component must
 * be alive in the scene before they are called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LateUpdaterLastOrder : MonoBehaviour
{
    private static LateUpdaterLastOrder instace;

    private List<Action> actionList = new List<Action>();
    private int actionListCount;
    private Queue<Action> actionQueue = new Queue<Action>(32);
    
    
    private void Awake()
    {
        instace = this;
    }


    private void OnDestroy()
    {
        instace = null;
    }
    
    private void LateUpdate()
    {
        // Actions queued while the queue drains also run in this same pass, because the count is
        // checked again each time.
        while (0 < actionQueue.Count)
        {
            Action action = actionQueue.Dequeue();
            action.Invoke();
        }
    }

    private void FixedUpdate()
    {
        for (int i = 0; i < actionListCount; i++)
        {
            actionList[i].Invoke();
        }
    }
    

    public static void AddAction(Action action)
    {
        instace.actionQueue.Enqueue(action);
    }

    public static void AddActionList(Action action)
    {
        instace.actionListCount++;
        instace.actionList.Add(action);
    }

    public static void RemoveAction(Action action)
    {
        if (instace.actionList.Remove(action))
        {
            instace.actionListCount--;
        }
    }
}
