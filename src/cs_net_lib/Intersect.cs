/*
 * Finds where a plane crosses a solid and joins those crossings into loops. Each face gives at
 * most one straight piece, found by testing the signed side of its vertices. Pieces are then
 * chained end to end into point loops, and every piece is used in at most one loop.
 */
using System.Collections;
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Solid;

namespace cs_net_lib
{
    public static class Intersect
    {
        /// <summary>
        /// Where the plane through the three points cuts the solid's faces: a list of loops, each
        /// an ArrayList of points; empty when the plane misses the solid.
        /// </summary>
        public static ArrayList IntersectAllFaces(Tekla.Structures.Model.Solid solid, Point p1, Point p2, Point p3)
        {
            // The plane's normal comes from the two edge vectors that leave p1.
            GeometricPlane plane = new GeometricPlane(p1, new Vector(p2 - p1), new Vector(p3 - p1));
            List<Point[]> pieces = new List<Point[]>();
            FaceEnumerator faces = solid.GetFaceEnumerator();
            while (faces.MoveNext())
            {
                LoopEnumerator loops = faces.Current.GetLoopEnumerator();
                // Only the first loop of each face is read. A face with no loop is skipped.
                if (!loops.MoveNext())
                {
                    continue;
                }
                List<Point> vertices = new List<Point>();
                VertexEnumerator vertexEnumerator = loops.Current.GetVertexEnumerator();
                while (vertexEnumerator.MoveNext())
                {
                    vertices.Add(vertexEnumerator.Current);
                }
                List<Point> crossings = new List<Point>();
                for (int i = 0; i < vertices.Count; i++)
                {
                    Point a = vertices[i];
                    Point b = vertices[(i + 1) % vertices.Count];
                    double da = Side(plane, a);
                    double db = Side(plane, b);
                    // A vertex that lies on the plane is taken as a crossing itself. An edge that
                    // ends on the plane is not interpolated, because its end vertex is counted
                    // when the walk reaches it as the next start.
                    if (Compare.ZR(da))
                    {
                        crossings.Add(new Point(a));
                    }
                    else if (!Compare.ZR(db) && (da < 0) != (db < 0))
                    {
                        // Example: with da = 2 and db = -1, the crossing lies 2/3 of the way from
                        // a to b.
                        crossings.Add(new Point(a.X + (b.X - a.X) * da / (da - db), a.Y + (b.Y - a.Y) * da / (da - db), a.Z + (b.Z - a.Z) * da / (da - db)));
                    }
                }
                // A face gives a piece only when it is crossed at exactly two different points. A
                // face touched at one vertex, or crossed at more than two points, adds nothing.
                if (crossings.Count == 2 && crossings[0] != crossings[1])
                {
                    pieces.Add(crossings.ToArray());
                }
            }
            ArrayList loopsFound = new ArrayList();
            while (pieces.Count > 0)
            {
                // Each loop starts from the first remaining piece. The loop repeatedly takes a
                // piece that shares its last point and appends that piece's other end, until no
                // piece attaches.
                ArrayList loop = new ArrayList { pieces[0][0], pieces[0][1] };
                pieces.RemoveAt(0);
                bool joined = true;
                while (joined)
                {
                    joined = false;
                    Point last = loop[loop.Count - 1] as Point;
                    for (int i = 0; i < pieces.Count; i++)
                    {
                        if (pieces[i][0] == last || pieces[i][1] == last)
                        {
                            Point next = pieces[i][0] == last ? pieces[i][1] : pieces[i][0];
                            pieces.RemoveAt(i);
                            // A piece that leads back to the loop's first point closes the loop.
                            // That piece is removed but its point is not added again, and the
                            // chaining stops.
                            if (next != (Point)loop[0])
                            {
                                loop.Add(next);
                                joined = true;
                            }
                            break;
                        }
                    }
                }
                loopsFound.Add(loop);
            }
            return loopsFound;
        }

        /// <summary>
        /// The dot product of the point's offset from the plane origin with the normal. Its sign
        /// tells which side the point is on, and zero means the point lies on the plane.
        /// </summary>
        private static double Side(GeometricPlane plane, Point point)
        {
            return (point.X - plane.Origin.X) * plane.Normal.X + (point.Y - plane.Origin.Y) * plane.Normal.Y + (point.Z - plane.Origin.Z) * plane.Normal.Z;
        }
    }
}
