/*
 * Extension helpers that drop one axis of a Vector3 into a Vector2, and format a Vector3 as text.
 */
using UnityEngine;

public static class Extensions
{
    public static Vector2 XY(this Vector3 v) {
        return new Vector2(v.x, v.y);
    }

    public static Vector2 XZ(this Vector3 v) {
        return new Vector2(v.x, v.z);
    }

    public static Vector2 YZ(this Vector3 v) {
        return new Vector2(v.y, v.z);
    }

    /// <summary>
    /// preText is trimmed but postText is not, so (1, 2.5, 3) with "p: " and ";" and the default F2
    /// gives "p:1.00, 2.50, 3.00;".
    /// </summary>
    public static string ToDebugString(this Vector3 v, string preText, string postText, string detail = "F2"){
        return string.Format("{0}{1}, {2}, {3}{4}", preText.Trim(), v.x.ToString(detail), v.y.ToString(detail), v.z.ToString(detail), postText);
    }

}
