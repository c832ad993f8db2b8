/*
 * Measures a planar outline given as a model polygon. PlaneFromPolygon picks three consecutive
 * vertices, preferably ones meeting at a right angle, to define a local coordinate system, and
 * ScanedPolygon switches actualPlane into that system before reading the vertices as flat X and Y
 * values. ScanedPolygon then finds a reference point inside the outline and averages the lengths
 * cut by five vertical and five horizontal scan lines to get height and width. It swaps the two
 * depending on how the global X axis lies. The constructor opens actualPlane with Begin and closes
 * it with End around all of this.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Tekla.Structures;
using Tekla.Structures.Dialog;
using Tekla.Structures.Dialog.UIControls;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Plugins;
using cs_net_lib;

namespace MibeTec {
    /// <summary>
    /// Results are computed once in the constructor; the protected setters leave them read-only to
    /// other callers.
    /// </summary>
    public class ScanedPolygon {
        private double _height;
        private double _width;
        private Tekla.Structures.Geometry3d.Point _planePoint;
        public double height {
            get {
                return _height;
            }
            protected set {
                _height = value;
            }
        }
        public double width {
            get {
                return _width;
            }
            protected set {
                _width = value;
            }
        }
        public Tekla.Structures.Geometry3d.Point planePoint {
            get {
                return _planePoint;
            }
            protected set {
                _planePoint = value;
            }
        }
        /// <summary>
        /// Runs the whole measurement. Afterwards planePoint sits on a piece of the outline where a
        /// cut allowed it, and height and width hold averaged section lengths.
        /// </summary>
        public ScanedPolygon(Tekla.Structures.Model.Polygon inputPolygon, cs_net_lib.SetPlane actualPlane, bool forceWidthToXAxis, bool showLines = false) {
            PlaneFromPolygon polygonPlane = new PlaneFromPolygon(inputPolygon);
            planePoint = null;
            Tekla.Structures.Geometry3d.Point zeroPoint = new Tekla.Structures.Geometry3d.Point(0, 0, 0);
            Tekla.Structures.Geometry3d.Point xAxisPoint = new Tekla.Structures.Geometry3d.Point(Constants.defaultXPoint);
            // The origin and a point on the default X axis are registered with actualPlane before
            // Begin; their difference is used as an axis direction at the end of the constructor.
            actualPlane.AddPoints(new Tekla.Structures.Geometry3d.Point[] {
                zeroPoint,
                xAxisPoint
            });
            // Begin uses the coordinate system built from the polygon's chosen corner and edges.
            // The code below reads only X and Y, so it relies on the vertices lying in that
            // system's XY plane.
            actualPlane.Begin(new Tekla.Structures.Geometry3d.CoordinateSystem(polygonPlane.origin, polygonPlane.xVector, polygonPlane.yVector));
            // Bounds start at the opposite extremes so the first vertex always replaces them.
            double maxX = double.MinValue;
            double minX = double.MaxValue;
            double maxY = double.MinValue;
            double minY = double.MaxValue;
            // Z is dropped: flatPolygon holds the vertices as 2D points and is used for every cut
            // below.
            Tekla.Structures.Model.Polygon flatPolygon = new Tekla.Structures.Model.Polygon();
            List<Tekla.Structures.Geometry3d.LineSegment> lines;
            double lengthSum;
            int sectionCount;
            double range;
            Vector globalXAxis;
            double angle;
            for (int i = 0; i < inputPolygon.Points.Count; i++) {
                double x = (inputPolygon.Points[i] as Tekla.Structures.Geometry3d.Point).X;
                double y = (inputPolygon.Points[i] as Tekla.Structures.Geometry3d.Point).Y;
                flatPolygon.Points.Add(new Tekla.Structures.Geometry3d.Point(x, y));
                if (Compare.GT(x, maxX)) {
                    maxX = x;
                }
                if (Compare.LT(x, minX)) {
                    minX = x;
                }
                if (Compare.GT(y, maxY)) {
                    maxY = y;
                }
                if (Compare.LT(y, minY)) {
                    minY = y;
                }
            }
            // Starts from the bounding-box centre; for a 2000 by 600 box with minX and minY at 0
            // this is (1000, 300, 0). On a concave outline it can fall outside, which the next two
            // cuts correct.
            planePoint = new Tekla.Structures.Geometry3d.Point(((maxX - minX) / 2) + minX, ((maxY - minY) / 2) + minY, 0);
            // Horizontal line through the centre, extended 100 past the bounds on each side so
            // both ends lie outside the outline, cut into the pieces inside flatPolygon.
            lines = Geo.CutLineByPolygon2D(new Tekla.Structures.Geometry3d.LineSegment(new Tekla.Structures.Geometry3d.Point(minX - 100, planePoint.Y), new Tekla.Structures.Geometry3d.Point(maxX + 100, planePoint.Y)), flatPolygon, true, false);
            // X moves only when the centre is off the first piece; for a piece from x 0 to 300 the
            // new X is 150, whichever endpoint comes first.
            if (lines != null && lines.Count > 0 && Compare.NZ(Distance.PointToLineSegment(planePoint, lines[0]))) {
                if (Compare.LT(lines[0].Point1.X, lines[0].Point2.X)) {
                    planePoint.X = Math.Abs(lines[0].Point2.X - lines[0].Point1.X) / 2 + lines[0].Point1.X;
                } else {
                    planePoint.X = Math.Abs(lines[0].Point1.X - lines[0].Point2.X) / 2 + lines[0].Point2.X;
                }
            }
            // Same correction vertically, using the possibly updated X so the point ends on the
            // piece chosen above.
            lines = Geo.CutLineByPolygon2D(new Tekla.Structures.Geometry3d.LineSegment(new Tekla.Structures.Geometry3d.Point(planePoint.X, minY - 100), new Tekla.Structures.Geometry3d.Point(planePoint.X, maxY + 100)), flatPolygon, true, false);
            if (lines != null && lines.Count > 0 && Compare.NZ(Distance.PointToLineSegment(planePoint, lines[0]))) {
                if (Compare.LT(lines[0].Point1.Y, lines[0].Point2.Y)) {
                    planePoint.Y = Math.Abs(lines[0].Point2.Y - lines[0].Point1.Y) / 2 + lines[0].Point1.Y;
                } else {
                    planePoint.Y = Math.Abs(lines[0].Point1.Y - lines[0].Point2.Y) / 2 + lines[0].Point2.Y;
                }
            }
            // planePoint is registered with actualPlane only after both corrections, once its
            // local coordinates are final.
            actualPlane.AddPoints(new Tekla.Structures.Geometry3d.Point[] {
                planePoint
            });
            lengthSum = 0;
            sectionCount = 0;
            range = Math.Abs(maxX - minX);
            List<double> heightSteps = new List<double>();
            // Offsets from minX: for a range of 2000 they are polygonScanOffset, 500, 1000, 1500
            // and 2000 minus polygonScanOffset. The end scans are pulled in because lines exactly
            // at minX or maxX would run along the outline's boundary.
            heightSteps.Add(Constants.polygonScanOffset);
            heightSteps.Add(range / 4);
            heightSteps.Add(range / 2);
            heightSteps.Add(range * 0.75);
            heightSteps.Add(range - Constants.polygonScanOffset);
            // Every piece a scan cuts counts on its own, so a line giving pieces of 200 and 300
            // adds 500 to lengthSum and 2 to sectionCount.
            foreach (double step in heightSteps) {
                List<Tekla.Structures.Geometry3d.LineSegment> result = Geo.CutLineByPolygon2D(new Tekla.Structures.Geometry3d.LineSegment(new Tekla.Structures.Geometry3d.Point(minX + step, minY - 100), new Tekla.Structures.Geometry3d.Point(minX + step, maxY + 100)), flatPolygon, true, false);
                if (result != null) {
                    foreach (Tekla.Structures.Geometry3d.LineSegment line in result) {
                        lengthSum = lengthSum + line.Length();
                        sectionCount = sectionCount + 1;
                    }
                }
            }
            // If no line crosses the outline, sectionCount stays 0 and the division gives NaN or
            // infinity rather than an exception.
            height = lengthSum / sectionCount;
            // Totals are reset here, or the width average would include the height sections.
            lengthSum = 0;
            sectionCount = 0;
            // Horizontal scans use the same five offsets, now taken from minY across the Y range.
            range = Math.Abs(maxY - minY);
            List<double> widthSteps = new List<double>();
            widthSteps.Add(Constants.polygonScanOffset);
            widthSteps.Add(range / 4);
            widthSteps.Add(range / 2);
            widthSteps.Add(range * 0.75);
            widthSteps.Add(range - Constants.polygonScanOffset);
            foreach (double step in widthSteps) {
                List<Tekla.Structures.Geometry3d.LineSegment> result = Geo.CutLineByPolygon2D(new Tekla.Structures.Geometry3d.LineSegment(new Tekla.Structures.Geometry3d.Point(minX - 100, minY + step), new Tekla.Structures.Geometry3d.Point(maxX + 100, minY + step)), flatPolygon, true, false);
                if (result != null && result.Count > 0) {
                    foreach (Tekla.Structures.Geometry3d.LineSegment line in result) {
                        lengthSum = lengthSum + line.Length();
                        sectionCount = sectionCount + 1;
                    }
                }
            }
            width = lengthSum / sectionCount;
            globalXAxis = new Vector(xAxisPoint - zeroPoint);
            // Angle in degrees between the default Y direction and the registered X axis, between
            // 0 and 180.
            angle = new Vector(Constants.defaultYPoint).GetAngleBetween(globalXAxis).ToDegrees();
            // Width and height swap when the axis lies within 45 degrees of the Y direction,
            // either way. At 30 or 150 degrees they swap; at 90 they stay.
            if (Compare.LE(angle, 45) || Compare.GE(angle, 135)) {
                double swap = width;
                width = height;
                height = swap;
            }
            // Pairs with Begin above and stays the last step on actualPlane.
            actualPlane.End();
        }
    }
    /// <summary>
    /// Derives a plane and local axes from one corner of a polygon; all four properties stay null
    /// for polygons with fewer than three points.
    /// </summary>
    public class PlaneFromPolygon {
        private Tekla.Structures.Geometry3d.GeometricPlane _plane;
        private Tekla.Structures.Geometry3d.Point _origin;
        private Tekla.Structures.Geometry3d.Vector _xVector;
        private Tekla.Structures.Geometry3d.Vector _yVector;
        public Tekla.Structures.Geometry3d.GeometricPlane plane {
            get {
                return _plane;
            }
            protected set {
                _plane = value;
            }
        }
        public Tekla.Structures.Geometry3d.Point origin {
            get {
                return _origin;
            }
            protected set {
                _origin = value;
            }
        }
        public Tekla.Structures.Geometry3d.Vector xVector {
            get {
                return _xVector;
            }
            protected set {
                _xVector = value;
            }
        }
        public Tekla.Structures.Geometry3d.Vector yVector {
            get {
                return _yVector;
            }
            protected set {
                _yVector = value;
            }
        }
        public PlaneFromPolygon(Tekla.Structures.Model.Polygon inputPolygon) {
            plane = null;
            origin = null;
            xVector = null;
            yVector = null;
            if (inputPolygon.Points.Count > 2) {
                // Starting guess: vertex 1 as origin, with axes towards vertices 0 and 2.
                origin = inputPolygon.Points[1] as Tekla.Structures.Geometry3d.Point;
                xVector = new Tekla.Structures.Geometry3d.Vector((inputPolygon.Points[0] as Tekla.Structures.Geometry3d.Point) - (inputPolygon.Points[1] as Tekla.Structures.Geometry3d.Point));
                yVector = new Tekla.Structures.Geometry3d.Vector((inputPolygon.Points[2] as Tekla.Structures.Geometry3d.Point) - (inputPolygon.Points[1] as Tekla.Structures.Geometry3d.Point));
                // Each pass tests the current axes and, if they are not at 90 degrees within
                // Compare's tolerance, loads the triple starting at vertex i, wrapping with the
                // modulo. The first pass reloads the starting triple, so corners are tried in the
                // order 0-1-2, then 1-2-3, and so on. If none is square, the triple centred on
                // vertex 0 is kept without being tested.
                for (int i = 0; i < inputPolygon.Points.Count; i++) {
                    if (Compare.NE(xVector.GetAngleBetween(yVector).ToDegrees(), 90)) {
                        Tekla.Structures.Geometry3d.Point p1 = inputPolygon.Points[i] as Tekla.Structures.Geometry3d.Point;
                        Tekla.Structures.Geometry3d.Point p2 = inputPolygon.Points[(i + 1) % inputPolygon.Points.Count] as Tekla.Structures.Geometry3d.Point;
                        Tekla.Structures.Geometry3d.Point p3 = inputPolygon.Points[(i + 2) % inputPolygon.Points.Count] as Tekla.Structures.Geometry3d.Point;
                        origin = p2;
                        xVector = new Tekla.Structures.Geometry3d.Vector(p1 - p2);
                        yVector = new Tekla.Structures.Geometry3d.Vector(p3 - p2);
                    } else {
                        break;
                    }
                }
                // The plane passes through the chosen corner and is spanned by the two edge
                // vectors, which are not normalised here.
                plane = new Tekla.Structures.Geometry3d.GeometricPlane(origin, xVector, yVector);
            }
        }
    }
}
