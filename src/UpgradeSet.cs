/*
 * Serializable grouping of renderers, fire points, and local position and scale arrays; each fire
 * point pairs an int with a Transform.
 */
using System;
using UnityEngine;

[System.Serializable]
public class UpgradeSet
{
    public Renderer[] models;
    public FirePointSet[] points;
    public Vector3[] modelsLocalPos;
    public Vector3[] modelsLocalScale;
}
[System.Serializable]
public class FirePointSet
{
    public int ftype;
    public Transform trans;
}
