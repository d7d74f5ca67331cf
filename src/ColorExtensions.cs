/*
 * Extension methods that overwrite one Color channel in place; the ref receiver is needed because
 * Color is a struct, so otherwise only a copy would change.
 */
using UnityEngine;

public static class ColorExtensions
{
    public static void SetComponentR(ref this Color color, float r)
    {
        color.r = r;
    }
    public static void SetComponentG(ref this Color color, float g)
    {
        color.g = g;
    }
    public static void SetComponentB(ref this Color color, float b)
    {
        color.b = b;
    }
    public static void SetComponentA(ref this Color color, float a)
    {
        color.a = a;
    }

}
