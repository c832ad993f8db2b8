// Stand-in of the CAD system's geometry API (the real one cannot be had here): plain vector math
// with only the members that the plug-in, the example and the tests call.
using System;

namespace Tekla.Structures.Geometry3d
{
    public class Point
    {
        internal const double Tolerance = 0.001;
        public double X, Y, Z;

        public Point() { }
        public Point(double x, double y, double z = 0) { X = x; Y = y; Z = z; }
        public Point(Point p) : this(p.X, p.Y, p.Z) { }

        public static Point operator -(Point a, Point b) { return new Point(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Point operator +(Point a, Point b) { return new Point(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }

        public static bool operator ==(Point a, Point b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            return Math.Abs(a.X - b.X) < Tolerance && Math.Abs(a.Y - b.Y) < Tolerance && Math.Abs(a.Z - b.Z) < Tolerance;
        }

        public static bool operator !=(Point a, Point b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj as Point; }
        public override int GetHashCode() { return 0; }
        public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", X, Y, Z); }
    }

    public class Vector : Point
    {
        public Vector() { }
        public Vector(double x, double y, double z) : base(x, y, z) { }
        public Vector(Point p) : base(p) { }

        public double GetLength() { return Math.Sqrt(X * X + Y * Y + Z * Z); }

        public Vector GetNormal()
        {
            double length = GetLength();
            return length == 0 ? new Vector(this) : new Vector(X / length, Y / length, Z / length);
        }

        /// <summary>
        /// The angle in radians, 0 to pi.
        /// </summary>
        public double GetAngleBetween(Vector other)
        {
            double cos = Dot(this, other) / (GetLength() * other.GetLength());
            return Math.Acos(Math.Max(-1, Math.Min(1, cos)));
        }

        public static double Dot(Point a, Point b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
        public static Vector Cross(Point a, Point b) { return new Vector(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X); }
        public static Vector operator *(Vector a, double f) { return new Vector(a.X * f, a.Y * f, a.Z * f); }
    }

    public class LineSegment
    {
        public Point Point1, Point2;
        public LineSegment(Point p1, Point p2) { Point1 = p1; Point2 = p2; }
        public double Length() { return Distance.PointToPoint(Point1, Point2); }
    }

    public class Line
    {
        public Point Origin;
        public Vector Direction;
        public Line(Point p1, Point p2) { Origin = new Point(p1); Direction = new Vector(p2 - p1); }
    }

    public class GeometricPlane
    {
        public Point Origin;
        public Vector Normal;
        public GeometricPlane(Point origin, Vector axisX, Vector axisY) { Origin = new Point(origin); Normal = Vector.Cross(axisX, axisY).GetNormal(); }
    }

    public class CoordinateSystem
    {
        public Point Origin = new Point();
        public Vector AxisX = new Vector(1, 0, 0), AxisY = new Vector(0, 1, 0);
        public CoordinateSystem() { }
        public CoordinateSystem(Point origin, Vector axisX, Vector axisY) { Origin = origin; AxisX = axisX; AxisY = axisY; }
    }

    /// <summary>
    /// An affine transformation: p' = R p + T, R given by its rows.
    /// </summary>
    public class Matrix
    {
        internal readonly double[,] R = new double[3, 3];
        internal readonly double[] T = new double[3];

        public Point Transform(Point p)
        {
            double[] v = { p.X, p.Y, p.Z }, r = new double[3];
            for (int i = 0; i < 3; i++)
                r[i] = R[i, 0] * v[0] + R[i, 1] * v[1] + R[i, 2] * v[2] + T[i];
            return new Point(r[0], r[1], r[2]);
        }

        internal Vector TransformVector(Point v) { return new Vector(Transform(v) - Transform(new Point())); }
    }

    public static class MatrixFactory
    {
        /// <summary>
        /// Orthonormal axes of a system: X along AxisX, Z along AxisX x AxisY, Y = Z x X.
        /// </summary>
        internal static Vector[] Axes(CoordinateSystem cs)
        {
            Vector x = new Vector(cs.AxisX).GetNormal();
            Vector z = Vector.Cross(cs.AxisX, cs.AxisY).GetNormal();
            return new[] { x, Vector.Cross(z, x), z };
        }

        /// <summary>
        /// From the coordinates the system is given in into the system's own.
        /// </summary>
        public static Matrix ToCoordinateSystem(CoordinateSystem cs)
        {
            Vector[] axes = Axes(cs);
            var m = new Matrix();
            for (int i = 0; i < 3; i++)
            {
                m.R[i, 0] = axes[i].X; m.R[i, 1] = axes[i].Y; m.R[i, 2] = axes[i].Z;
                m.T[i] = -Vector.Dot(axes[i], cs.Origin);
            }
            return m;
        }

        /// <summary>
        /// From the system's own coordinates into those it is given in.
        /// </summary>
        public static Matrix FromCoordinateSystem(CoordinateSystem cs)
        {
            Vector[] axes = Axes(cs);
            var m = new Matrix();
            for (int i = 0; i < 3; i++)
            {
                m.R[0, i] = axes[i].X; m.R[1, i] = axes[i].Y; m.R[2, i] = axes[i].Z;
            }
            m.T[0] = cs.Origin.X; m.T[1] = cs.Origin.Y; m.T[2] = cs.Origin.Z;
            return m;
        }
    }

    public static class Distance
    {
        public static double PointToPoint(Point a, Point b) { return new Vector(a - b).GetLength(); }

        public static double PointToLineSegment(Point p, LineSegment segment)
        {
            Vector d = new Vector(segment.Point2 - segment.Point1);
            double length2 = Vector.Dot(d, d);
            double t = length2 == 0 ? 0 : Math.Max(0, Math.Min(1, Vector.Dot(p - segment.Point1, d) / length2));
            return PointToPoint(p, segment.Point1 + d * t);
        }
    }

    public static class Projection
    {
        public static Point PointToLine(Point p, Line line)
        {
            double length2 = Vector.Dot(line.Direction, line.Direction);
            return line.Origin + line.Direction * (Vector.Dot(p - line.Origin, line.Direction) / length2);
        }
    }

    public static class Intersection
    {
        /// <summary>
        /// Null when the line is parallel to the plane.
        /// </summary>
        public static Point LineToPlane(Line line, GeometricPlane plane)
        {
            double denominator = Vector.Dot(line.Direction.GetNormal(), plane.Normal);
            if (Math.Abs(denominator) < 1e-9)
                return null;
            double t = Vector.Dot(plane.Origin - line.Origin, plane.Normal) / Vector.Dot(line.Direction, plane.Normal);
            return line.Origin + line.Direction * t;
        }

        /// <summary>
        /// The shortest segment between two lines, null when they are parallel.
        /// </summary>
        public static LineSegment LineToLine(Line line1, Line line2)
        {
            Vector d1 = line1.Direction, d2 = line2.Direction;
            Point w = line1.Origin - line2.Origin;
            double a = Vector.Dot(d1, d1), b = Vector.Dot(d1, d2), c = Vector.Dot(d2, d2), d = Vector.Dot(d1, w), e = Vector.Dot(d2, w);
            double denominator = a * c - b * b;
            if (Math.Abs(denominator) < 1e-9 * a * c)
                return null;
            double s = (b * e - c * d) / denominator, t = (a * e - b * d) / denominator;
            return new LineSegment(line1.Origin + d1 * s, line2.Origin + d2 * t);
        }
    }

    public static class Parallel
    {
        public static bool PlaneToPlane(GeometricPlane plane1, GeometricPlane plane2)
        {
            return Vector.Cross(plane1.Normal, plane2.Normal).GetLength() < 1e-6;
        }
    }
}
