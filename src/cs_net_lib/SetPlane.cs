using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace cs_net_lib
{
    /// <summary>
    /// Moves the model's current transformation plane and keeps registered points in step with it.
    /// Points are registered by reference; each Begin moves them in place into the new plane, and
    /// each End moves them back into the plane that was current at its Begin. Begin works from the
    /// model's current plane, so two SetPlane objects nest.
    /// </summary>
    public class SetPlane
    {
        private readonly Model model;
        private readonly List<Point> points = new List<Point>();
        private readonly HashSet<Point> registered = new HashSet<Point>(new ReferenceComparer());
        private readonly Stack<TransformationPlane> previousPlanes = new Stack<TransformationPlane>();

        public SetPlane(Model model)
        {
            this.model = model;
        }

        public void AddPoints(Point[] newPoints)
        {
            foreach (Point point in newPoints)
            {
                if (point != null && registered.Add(point))
                {
                    points.Add(point);
                }
            }
        }

        public void AddArrayList(ArrayList newPoints)
        {
            List<Point> list = new List<Point>();
            foreach (object point in newPoints)
            {
                list.Add(point as Point);
            }
            AddPoints(list.ToArray());
        }

        public void AddPolygons(Polygon[] polygons)
        {
            foreach (Polygon polygon in polygons)
            {
                AddArrayList(polygon.Points);
            }
        }

        /// <summary>
        /// The system is given in the current plane, and read before any point moves, since its
        /// origin may itself be a registered point.
        /// </summary>
        public void Begin(CoordinateSystem cs)
        {
            WorkPlaneHandler handler = model.GetWorkPlaneHandler();
            TransformationPlane current = handler.GetCurrentTransformationPlane();
            Matrix toGlobal = current.TransformationMatrixToGlobal;
            Point origin = toGlobal.Transform(cs.Origin);
            Vector axisX = new Vector(toGlobal.Transform(cs.Origin + cs.AxisX) - origin);
            Vector axisY = new Vector(toGlobal.Transform(cs.Origin + cs.AxisY) - origin);
            TransformationPlane next = new TransformationPlane(new CoordinateSystem(origin, axisX, axisY));
            previousPlanes.Push(current);
            handler.SetCurrentTransformationPlane(next);
            MovePoints(current, next);
        }

        public void End()
        {
            WorkPlaneHandler handler = model.GetWorkPlaneHandler();
            TransformationPlane current = handler.GetCurrentTransformationPlane();
            TransformationPlane previous = previousPlanes.Pop();
            handler.SetCurrentTransformationPlane(previous);
            MovePoints(current, previous);
        }

        private void MovePoints(TransformationPlane from, TransformationPlane to)
        {
            foreach (Point point in points)
            {
                Point moved = to.TransformationMatrixToLocal.Transform(from.TransformationMatrixToGlobal.Transform(point));
                point.X = moved.X;
                point.Y = moved.Y;
                point.Z = moved.Z;
            }
        }

        private class ReferenceComparer : IEqualityComparer<Point>
        {
            public bool Equals(Point a, Point b)
            {
                return ReferenceEquals(a, b);
            }

            public int GetHashCode(Point point)
            {
                return RuntimeHelpers.GetHashCode(point);
            }
        }
    }
}
