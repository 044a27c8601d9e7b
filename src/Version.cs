/*
 * Static flags read elsewhere; DestroyWithVersion, for example, compares its lite field with
 * Version.lite.
 */
using UnityEngine;

public class Version
{
    public static bool lite = true;
    public static string bundleVersion = "1.1";
}
