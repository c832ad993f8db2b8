/*
 * Extension that converts an angle in radians to degrees.
 */
using System;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

static class AngleExtensions {
    public static double ToDegrees(this double angle) {
        return angle * 180 / Math.PI;
    }
}
