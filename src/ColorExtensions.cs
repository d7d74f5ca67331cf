using UnityEngine;

public static class ColorExtensions
{
    public static void SetComponentR(this Color color, float r)
    {
        color.r = r;
    }
    public static void SetComponentG(this Color color, float g)
    {
        color.g = g;
    }
    public static void SetComponentB(this Color color, float b)
    {
        color.b = b;
    }
    public static void SetComponentA(this Color color, float a)
    {
        color.a = a;
    }

}
