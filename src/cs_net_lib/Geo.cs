using System;
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace cs_net_lib
{
    /// <summary>
    /// Plane geometry on the X and Y of points; Z is not read.
    /// </summary>
    public static class Geo
    {
        /// <summary>
        /// The pieces of the segment that lie inside the polygon, in order from Point1; an empty
        /// list when none. With borderCounts a piece along the polygon's border counts as inside.
        /// showLines asks for the pieces to be drawn; nothing here draws.
        /// </summary>
        public static List<LineSegment> CutLineByPolygon2D(LineSegment segment, Polygon polygon, bool borderCounts, bool showLines)
        {
            List<LineSegment> result = new List<LineSegment>();
            Point a = segment.Point1;
            Point b = segment.Point2;
            List<double> cuts = new List<double> { 0, 1 };
            for (int i = 0; i < polygon.Points.Count; i++)
            {
                Point c = polygon.Points[i] as Point;
                Point d = polygon.Points[(i + 1) % polygon.Points.Count] as Point;
                double denominator = Cross(b.X - a.X, b.Y - a.Y, d.X - c.X, d.Y - c.Y);
                if (Math.Abs(denominator) < 1e-12)
                {
                    continue;
                }
                double t = Cross(c.X - a.X, c.Y - a.Y, d.X - c.X, d.Y - c.Y) / denominator;
                double u = Cross(c.X - a.X, c.Y - a.Y, b.X - a.X, b.Y - a.Y) / denominator;
                if (t > 0 && t < 1 && u >= 0 && u <= 1)
                {
                    cuts.Add(t);
                }
            }
            cuts.Sort();
            LineSegment open = null;
            for (int i = 0; i + 1 < cuts.Count; i++)
            {
                Point start = At(a, b, cuts[i]);
                Point end = At(a, b, cuts[i + 1]);
                if (Compare.ZR(Distance.PointToPoint(start, end)) || !IsPointInsidePolygon2D(polygon, At(a, b, (cuts[i] + cuts[i + 1]) / 2), borderCounts))
                {
                    open = null;
                    continue;
                }
                if (open != null)
                {
                    open.Point2 = end;
                }
                else
                {
                    open = new LineSegment(start, end);
                    result.Add(open);
                }
            }
            return result;
        }

        /// <summary>
        /// Whether the point lies inside the polygon; a point on its border counts as inside only
        /// with borderCounts.
        /// </summary>
        public static bool IsPointInsidePolygon2D(Polygon polygon, Point point, bool borderCounts)
        {
            bool inside = false;
            int count = polygon.Points.Count;
            for (int i = 0; i < count; i++)
            {
                Point c = polygon.Points[i] as Point;
                Point d = polygon.Points[(i + 1) % count] as Point;
                if (Compare.ZR(Distance.PointToLineSegment(new Point(point.X, point.Y), new LineSegment(new Point(c.X, c.Y), new Point(d.X, d.Y)))))
                {
                    return borderCounts;
                }
                if ((c.Y > point.Y) != (d.Y > point.Y) && point.X < (d.X - c.X) * (point.Y - c.Y) / (d.Y - c.Y) + c.X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>
        /// The vector in the plane of v and w that is perpendicular to v.
        /// </summary>
        public static Vector GetNormalVectorInPlane(Vector v, Vector w)
        {
            double factor = (v.X * w.X + v.Y * w.Y + v.Z * w.Z) / (v.X * v.X + v.Y * v.Y + v.Z * v.Z);
            return new Vector(w.X - v.X * factor, w.Y - v.Y * factor, w.Z - v.Z * factor);
        }

        private static double Cross(double x1, double y1, double x2, double y2)
        {
            return x1 * y2 - y1 * x2;
        }

        private static Point At(Point a, Point b, double t)
        {
            return new Point(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t);
        }
    }
}
