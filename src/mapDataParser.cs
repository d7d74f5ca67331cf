/*
 * Serializable map description: scene name, width, height, and typed shapes made of points with
 * radii.
 */
using UnityEngine;

[System.Serializable]
public class ShapeVector
{
    public int type;
    public MapVector[] shape;
}

[System.Serializable]
public class MapVector
{
    public float x;
    public float y;
    public float radius;
}

[System.Serializable]
public class MapDataBase
{
    public string sceneName;
    public ShapeVector[] mapdata;

    public float width;
    public float height;
}
