/*
 * Returns the square root of x squared plus y squared, so 3 and 4 give 5.
 */
using UnityEngine;

public static class Tools
{
    public static float Hypothenuse(float x, float y)
    {
        return Mathf.Sqrt(Mathf.Pow(x, 2f) + Mathf.Pow(y, 2f));
    }
}
