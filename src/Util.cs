/*
 * Static helpers grouped in two nested classes: string parsing with numbered-suffix incrementing,
 * and vector angle and bounce maths.
 */
using System;
using System.Globalization;
using UnityEngine;

public class Util
{
    public class StringUtils
    {
        /// <summary>
        /// Expects text like RGBA(1.000, 0.5, 0, 1). The wrapper and spaces are removed and the
        /// four comma-separated parts are parsed with invariant culture, so a decimal point is
        /// needed whatever the device locale.
        /// </summary>
        public static Color StringToColor(string color) {
            color = color.Replace("RGBA(", string.Empty);
            color = color.Replace(")", string.Empty);
            color = color.Replace(" ", string.Empty);
            string[] values = color.Split(',');
            return new Vector4(float.Parse(values[0], CultureInfo.InvariantCulture),
                                      float.Parse(values[1], CultureInfo.InvariantCulture),
                                      float.Parse(values[2], CultureInfo.InvariantCulture),
                                      float.Parse(values[3], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Appends preTex plus 1 when preTex is absent; otherwise it treats everything after the
        /// first occurrence of preTex as a number and increments it. With preTex "_", "Cube"
        /// becomes "Cube_1" and "Cube_1" becomes "Cube_2". A tail that isn't a number logs a
        /// warning and leaves target unchanged.
        /// </summary>
        public static void AddToString(ref string target, string preTex)
        {
            if (target.IndexOf(preTex) == -1) {
                target += preTex + "1";
                return;
            }

            int startOfIndexString = target.IndexOf(preTex) + preTex.Length;
            string indexString = target.Substring(startOfIndexString, target.Length - startOfIndexString);
            int index = 1;
            bool worked = int.TryParse(indexString, out index);
            if (!worked){
                Debug.LogWarning("StringUtils::AddToString() failed !\n" + "target = " + target + ", pretex = " + preTex + ", number in target is: " + indexString + "\n no changes will be made.");
                return;
            }

            target = target.Substring(0, startOfIndexString) + (index+1);
        }

    }

    public class Math
    {
        public static float UnsignedAngleBetweenTwoV3(Vector3 v1, Vector3 v2){
            v1.Normalize();
            v2.Normalize();
            // Clamping keeps Acos defined when rounding pushes the dot product just past ±1; the
            // result is in radians, from 0 to PI.
            return Mathf.Acos(Mathf.Clamp(Vector3.Dot(v1, v2), -1f, 1f));
        }

        public static float GetSignedAngleBetween2DVectors(Vector3 FromVector, Vector3 DestVector, Vector3 Right, bool inRadians = true )
        {
            //inRadians == true to get Radians, false getDegrees
            FromVector.Normalize();
            DestVector.Normalize();
            // Only x and y enter the dot products, although normalisation used all three
            // components.
            var DotDestFrom = Vector2.Dot(FromVector.XY(), DestVector.XY());
            var DotRightFrom = Vector2.Dot(FromVector.XY(), Right.XY());
            DotDestFrom = Mathf.Clamp(DotDestFrom, -1f, 1f);
            var AngleFrom = Mathf.Acos(DotDestFrom);
            var AngleRightFrom = Mathf.Acos(DotRightFrom);
            // The sign is negative when FromVector lies more than 90 degrees from Right.
            if (AngleRightFrom > Mathf.PI * 0.5f)
                AngleFrom *= -1.0f;
            return inRadians? AngleFrom: AngleFrom * Mathf.Rad2Deg;
        }

     public static Vector3 CalculateDeflection(Vector3 CurrentVelocity,float Elasticity,Vector3 CollisionNormal)
        {
            // Example: velocity (2,-4,0) on normal (0,1,0) reflects to (2,4,0), and elasticity 0.5
            // returns (1,2,0).
            Vector3 Reflected = Vector3.Reflect(CurrentVelocity, CollisionNormal);
            return Reflected * Elasticity;
        }

    }

}
