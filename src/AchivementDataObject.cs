/*
 * Holds an array of achievement records as a Unity asset.
 */
using UnityEngine;
using TGDataCommon;

public class AchivementDataObject : ScriptableObject
{
    public AchivementData[] dataArray; //[ModuleCount]
}
