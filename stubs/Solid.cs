// Stand-in of the CAD system's solid API (the real one cannot be had here): a part's solid is its
// profile's rectangle swept along the part, clipped by the part's cut planes and fittings, with the
// faces that its BOOLEAN_CUT operative parts leave on it. Each face is one loop of new points.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Solid;

namespace Tekla.Structures.Model
{
    public class Solid
    {
        public enum SolidCreationTypeEnum { NORMAL, NORMAL_WITHOUT_EDGECHAMFERS }

        private readonly List<List<Point>> faces;
        public Point MinimumPoint { get; private set; }
        public Point MaximumPoint { get; private set; }

        internal Solid(List<List<Point>> globalFaces, Matrix toCurrent)
        {
            faces = globalFaces.Select(face => face.Select(toCurrent.Transform).ToList()).ToList();
            var all = faces.SelectMany(face => face).ToList();
            if (all.Count == 0)
                all.Add(new Point());
            MinimumPoint = new Point(all.Min(p => p.X), all.Min(p => p.Y), all.Min(p => p.Z));
            MaximumPoint = new Point(all.Max(p => p.X), all.Max(p => p.Y), all.Max(p => p.Z));
        }

        public FaceEnumerator GetFaceEnumerator() { return new FaceEnumerator(faces); }
    }

    internal static class SolidBuilder
    {
        /// <summary>
        /// A half-space: what lies on the side Normal points to is outside.
        /// </summary>
        private class Side
        {
            internal Point Origin;
            internal Vector Normal;
            internal double Of(Point p) { return Vector.Dot(p - Origin, Normal); }
        }

        internal static List<List<Point>> Faces(Part part)
        {
            Point centre;
            double size;
            List<Side> sides = Sides(part, out centre, out size);
            List<List<Point>> faces = ConvexFaces(sides, centre, size);
            foreach (ModelObject o in ModelStore.Objects.Values)
            {
                var booleanPart = o as BooleanPart;
                if (booleanPart == null || booleanPart.Type != BooleanPart.BooleanTypeEnum.BOOLEAN_CUT || booleanPart.Father == null ||
                    booleanPart.Father.Identifier.ID != part.Identifier.ID || booleanPart.OperativePart == null)
                    continue;
                ModelObject operative;
                if (!ModelStore.Objects.TryGetValue(booleanPart.OperativePart.Identifier.ID, out operative))
                    continue;
                Point operativeCentre;
                double operativeSize;
                List<Side> operativeSides = Sides((Part)operative, out operativeCentre, out operativeSize);
                foreach (List<Point> face in ConvexFaces(operativeSides, operativeCentre, operativeSize))
                {
                    List<Point> clipped = face;
                    foreach (Side side in sides)
                        clipped = Clip(clipped, side);
                    if (Area(clipped) > 1e-3)
                        faces.Add(clipped);
                }
            }
            return faces;
        }

        /// <summary>
        /// The part's box (height along local Z for FRONT and BACK, along local Y for TOP and
        /// BELOW; LEFT and RIGHT, FRONT and BEHIND put the section on the +/- side of the line)
        /// and its cut planes and fittings.
        /// </summary>
        private static List<Side> Sides(Part part, out Point centre, out double size)
        {
            var beam = (Beam)part;
            CoordinateSystem cs = beam.GlobalSystem();
            Vector[] axes = MatrixFactory.Axes(cs);
            double length = Distance.PointToPoint(beam.StartPoint, beam.EndPoint);
            // Sizes come only from the first two numbers in the profile string. PL200*100 gives
            // height 200 and width 100, HEA200 a 200 by 200 box and D20 a 20 by 20 box, whereas
            // Tekla Structures builds the catalog cross-section, such as flanges or a round bar. A
            // string with no digits gives a box of zero height and width.
            double[] numbers = Regex.Matches(part.Profile.ProfileString ?? "", @"\d+(\.\d+)?")
                .Cast<Match>().Select(m => double.Parse(m.Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            double height = numbers.Length > 0 ? numbers[0] : 0, width = numbers.Length > 1 ? numbers[1] : height;
            bool heightAlongZ = part.Position.Rotation == Position.RotationEnum.FRONT || part.Position.Rotation == Position.RotationEnum.BACK;
            double ySize = heightAlongZ ? width : height, zSize = heightAlongZ ? height : width;
            double y0 = part.Position.Plane == Position.PlaneEnum.LEFT ? 0 : part.Position.Plane == Position.PlaneEnum.RIGHT ? -ySize : -ySize / 2;
            double z0 = part.Position.Depth == Position.DepthEnum.FRONT ? 0 : part.Position.Depth == Position.DepthEnum.BEHIND ? -zSize : -zSize / 2;
            Point o = cs.Origin;
            var sides = new List<Side>
            {
                new Side { Origin = o, Normal = axes[0] * -1 },
                new Side { Origin = o + axes[0] * length, Normal = axes[0] },
                new Side { Origin = o + axes[1] * y0, Normal = axes[1] * -1 },
                new Side { Origin = o + axes[1] * (y0 + ySize), Normal = axes[1] },
                new Side { Origin = o + axes[2] * z0, Normal = axes[2] * -1 },
                new Side { Origin = o + axes[2] * (z0 + zSize), Normal = axes[2] },
            };
            foreach (ModelObject b in ModelStore.Objects.Values)
            {
                var cut = b as PlaneBoolean;
                if (cut != null && cut.Father != null && cut.Father.Identifier.ID == part.Identifier.ID)
                    sides.Add(new Side { Origin = cut.Plane.Origin, Normal = Vector.Cross(cut.Plane.AxisX, cut.Plane.AxisY).GetNormal() });
            }
            centre = o + axes[0] * (length / 2) + axes[1] * (y0 + ySize / 2) + axes[2] * (z0 + zSize / 2);
            size = length + ySize + zSize + 1;
            return sides;
        }

        /// <summary>
        /// Each side's plane, as a large square round the centre, clipped by every other side.
        /// </summary>
        private static List<List<Point>> ConvexFaces(List<Side> sides, Point centre, double size)
        {
            var faces = new List<List<Point>>();
            for (int i = 0; i < sides.Count; i++)
            {
                Vector n = sides[i].Normal;
                Vector u = Vector.Cross(n, Math.Abs(n.X) < 0.9 ? new Vector(1, 0, 0) : new Vector(0, 1, 0)).GetNormal();
                Vector v = Vector.Cross(n, u);
                Point c = centre - n * sides[i].Of(centre);
                var face = new List<Point> { c - u * size - v * size, c + u * size - v * size, c + u * size + v * size, c - u * size + v * size };
                for (int j = 0; j < sides.Count && face.Count > 2; j++)
                    if (j != i)
                        face = Clip(face, sides[j]);
                if (Area(face) > 1e-3)
                    faces.Add(face);
            }
            return faces;
        }

        private static List<Point> Clip(List<Point> face, Side side)
        {
            var result = new List<Point>();
            for (int i = 0; i < face.Count; i++)
            {
                Point a = face[i], b = face[(i + 1) % face.Count];
                double da = side.Of(a), db = side.Of(b);
                if (da <= Point.Tolerance)
                    result.Add(a);
                if ((da < -Point.Tolerance && db > Point.Tolerance) || (da > Point.Tolerance && db < -Point.Tolerance))
                    result.Add(a + new Vector(b - a) * (da / (da - db)));
            }
            var cleaned = new List<Point>();
            foreach (Point p in result)
                if (cleaned.Count == 0 || cleaned[cleaned.Count - 1] != p)
                    cleaned.Add(p);
            while (cleaned.Count > 1 && cleaned[0] == cleaned[cleaned.Count - 1])
                cleaned.RemoveAt(cleaned.Count - 1);
            return cleaned;
        }

        private static double Area(List<Point> face)
        {
            var sum = new Vector();
            for (int i = 1; i + 1 < face.Count; i++)
                sum = new Vector(sum + Vector.Cross(face[i] - face[0], face[i + 1] - face[0]));
            return sum.GetLength() / 2;
        }
    }
}

namespace Tekla.Structures.Solid
{
    public class FaceEnumerator
    {
        private readonly List<List<Point>> faces;
        private int index = -1;
        internal FaceEnumerator(List<List<Point>> faces) { this.faces = faces; }
        public Face Current { get; private set; }
        public bool MoveNext()
        {
            if (++index >= faces.Count)
                return false;
            Current = new Face(faces[index]);
            return true;
        }
    }

    public class Face
    {
        private readonly List<Point> points;
        internal Face(List<Point> points) { this.points = points; }
        public LoopEnumerator GetLoopEnumerator() { return new LoopEnumerator(points); }
    }

    public class LoopEnumerator
    {
        private readonly List<Point> points;
        private bool done;
        internal LoopEnumerator(List<Point> points) { this.points = points; }
        public Loop Current { get; private set; }
        /// <summary>
        /// Gives exactly one loop per face. In Tekla Structures a face with an opening also has
        /// inner loops, which this stub never yields.
        /// </summary>
        public bool MoveNext()
        {
            if (done)
                return false;
            done = true;
            Current = new Loop(points);
            return true;
        }
    }

    public class Loop
    {
        private readonly List<Point> points;
        internal Loop(List<Point> points) { this.points = points; }
        public VertexEnumerator GetVertexEnumerator() { return new VertexEnumerator(points); }
    }

    public class VertexEnumerator
    {
        private readonly List<Point> points;
        private int index = -1;
        internal VertexEnumerator(List<Point> points) { this.points = points; }
        public Point Current { get; private set; }
        public bool MoveNext()
        {
            if (++index >= points.Count)
                return false;
            Current = new Point(points[index]);
            return true;
        }
    }
}
