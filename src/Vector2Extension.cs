/*
 * Adds a scalar to both components of a Vector2; for example, (0.2, -0.5).Add(0.5) gives (0.7, 0).
 */
using UnityEngine;

public static class Vector2Extension
{
    public static Vector2 Add(this Vector2 vector, float value)
    {
        return new Vector2(value, value) + vector;
    }
}
