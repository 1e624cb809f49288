// Stand-in for the Math3d geometry helper (global static class from outside the game).
using System;
using UnityEngine;

public static class Math3d
{
    /// <summary>Where two infinite 3D lines meet; false (and zero) when they are parallel or skew.</summary>
    public static bool LineLineIntersection(out Vector3 intersection, Vector3 linePoint1, Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
    {
        intersection = Vector3.zero;
        // p1 + s*v1 = p2 + t*v2; crossing both sides with v2 leaves s*(v1 x v2) = (p2 - p1) x v2.
        Vector3 between = linePoint2 - linePoint1;
        Vector3 normal = Vector3.Cross(lineVec1, lineVec2);
        double normalSqr = normal.sqrMagnitude;
        if (normalSqr <= 1e-12 * lineVec1.sqrMagnitude * lineVec2.sqrMagnitude || normalSqr == 0) return false;
        // The lines' distance along their common normal must be (nearly) zero: otherwise they are skew.
        double distance = Vector3.Dot(between, normal) / Math.Sqrt(normalSqr);
        if (Math.Abs(distance) > 1e-4) return false;
        double s = Vector3.Dot(Vector3.Cross(between, lineVec2), normal) / normalSqr;
        intersection = linePoint1 + lineVec1 * (float)s;
        return true;
    }
}
