using System;
using UnityEngine;

/// <summary>
/// What both scene builders make objects with.
/// </summary>
public static class SceneParts
{
    public static GameObject Node(Transform parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Blank placeholder sprites, named by index.
    /// </summary>
    public static Sprite[] Sprites(int count, Func<int, string> name)
    {
        var sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            sprites[i] = new Sprite { name = name(i) };
        }
        return sprites;
    }
}
