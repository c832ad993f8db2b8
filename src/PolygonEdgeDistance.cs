/*
 * Measures two polygons against the segment from p1 to p2. From each polygon it takes the vertices
 * other than p1 and p2, then measures the first two of them against that segment. Each polygon's
 * result is the larger of those two perpendicular distances, and MinSpanLength is the larger of
 * the segment length and the gap between the small polygon's two points.
 */
using System.Collections.Generic;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;
using Point2D = cs_net_lib.Point2D;
using cs_net_lib;

class PolygonEdgeDistance {
    private double _firstPolygonMinDistance;
    private double _secondPolygonMinDistance;
    private double _minSpanLength;
    public double FirstPolygonMinDistance {
        get {
            return _firstPolygonMinDistance;
        }
        protected set {
            _firstPolygonMinDistance = value;
        }
    }
    public double SecondPolygonMinDistance {
        get {
            return _secondPolygonMinDistance;
        }
        protected set {
            _secondPolygonMinDistance = value;
        }
    }
    public double MinSpanLength {
        get {
            return _minSpanLength;
        }
        protected set {
            _minSpanLength = value;
        }
    }
    /// <summary>
    /// Each polygon needs at least two vertices besides p1 and p2, or indexing [1] throws. Example:
    /// small outline (0,0), (1000,0), (1000,300), (0,300) with p1 (0,0) and p2 (1000,0) leaves
    /// (1000,300) and (0,300). That gives MinSpanLength 1000 and SecondPolygonMinDistance 300.
    /// </summary>
    public PolygonEdgeDistance(Tekla.Structures.Model.Polygon bigPolygon, Tekla.Structures.Model.Polygon smallPolygon, Tekla.Structures.Geometry3d.Point p1, Tekla.Structures.Geometry3d.Point p2, List<Tekla.Structures.Model.Polygon> rayMedianPolygons) {
        List<Tekla.Structures.Geometry3d.Point> bigResults = scanPolygon(bigPolygon, p1, p2);
        List<Tekla.Structures.Geometry3d.Point> smallResults = scanPolygon(smallPolygon, p1, p2);
        Tekla.Structures.Geometry3d.LineSegment investLine = new Tekla.Structures.Geometry3d.LineSegment(p1, p2);
        double distance = Tekla.Structures.Geometry3d.Distance.PointToPoint(smallResults[0], smallResults[1]);
        MinSpanLength = getMax(distance, investLine.Length());
        double bigFirstDistance = Tekla.Structures.Geometry3d.Distance.PointToLineSegment(bigResults[0], investLine);
        double bigSecondDistance = Tekla.Structures.Geometry3d.Distance.PointToLineSegment(bigResults[1], investLine);
        FirstPolygonMinDistance = getMax(bigFirstDistance, bigSecondDistance);
        double smallFirstDistance = Tekla.Structures.Geometry3d.Distance.PointToLineSegment(smallResults[0], investLine);
        double smallSecondDistance = Tekla.Structures.Geometry3d.Distance.PointToLineSegment(smallResults[1], investLine);
        SecondPolygonMinDistance = getMax(smallFirstDistance, smallSecondDistance);
    }
    /// <summary>
    /// Tolerant comparison: when a and b are equal within Compare's tolerance, b is returned.
    /// </summary>
    private double getMax(double a, double b) {
        if (Compare.GT(a, b)) {
            return a;
        } else {
            return b;
        }
    }
    /// <summary>
    /// Keeps vertex order, so results[0] and [1] are the first two vertices that differ from p1 and
    /// p2 by the Point != operator.
    /// </summary>
    private List<Tekla.Structures.Geometry3d.Point> scanPolygon(Tekla.Structures.Model.Polygon polygon, Tekla.Structures.Geometry3d.Point p1, Tekla.Structures.Geometry3d.Point p2) {
        List<Tekla.Structures.Geometry3d.Point> results = new List<Tekla.Structures.Geometry3d.Point>();
        foreach (Tekla.Structures.Geometry3d.Point point in polygon.Points) {
            if (point != p1 && point != p2) {
                results.Add(point);
            }
        }
        return results;
    }
}
