/*
 * Stores blocked words as an asset and reports whether text contains any of them.
 */
using UnityEngine;
using System;

public class BlockWordObject : ScriptableObject
{
    public string[] dataArray; //[ModuleCount]

    public bool Find(string sPattern)
    {
        foreach(var item in dataArray)
        {
            // Case-sensitive substring match; returns at the first word found.
            if(sPattern.Contains(item))
            {
                Debug.Log("Matched : " + item);
                return true;
            }
        }

        return false;
    }
}
