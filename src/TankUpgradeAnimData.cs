/*
 * Asset-menu-creatable curve arrays for translate and scale, plus a serializable record pairing a
 * Transform with a stored local position, a scale and two masks.
 */
using System;
using UnityEngine;

[CreateAssetMenuAttribute]
public class TankUpgradeAnimData : ScriptableObject
{
    public AnimationCurve[] TranslateAnim;
    public AnimationCurve[] ScaleAnim;
}
[System.Serializable]
public class AllUpgradeSetAnim
{
    public Transform modelsTrans;
    public Vector3 modelsLocalPos;
    public Vector3 modelsLocalScale;
    public Vector3 posMultiplyMask = -Vector3.up;
    public Vector3 scaleHoldMask = Vector3.zero;
}
