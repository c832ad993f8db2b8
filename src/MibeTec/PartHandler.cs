/*
 * Scans each input beam in the open model and inserts marker beams for its cuts. It inserts
 * chamfers for cuts skewed to the beam's reference axes, narrowings for axis-aligned cuts that run
 * along the beam, and notches where a boolean cut leaves two beam faces meeting along a shared
 * edge. HandleParts drives the loop: for each beam it stacks coordinate systems on one shared
 * SetPlane and registers the beam's face outlines and reference points with it. Every later Begin
 * must be matched by an End before the next beam starts. Most geometric tests are made in the
 * current local plane, often by checking that vertices have zero Z. Each marker is attached to the
 * beam according to Data.addPartBy, and the ID and size values the insert steps store in data just
 * before WriteCutProperties are written as its user attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.Operations;
using Tekla.Structures.Solid;
using cs_net_lib;
using Point = Tekla.Structures.Geometry3d.Point;
using Vector = Tekla.Structures.Geometry3d.Vector;
using Boolean = Tekla.Structures.Model.Boolean;

namespace MibeTec
{
    /// <summary>
    /// One instance holds a single Model connection and one SetPlane for all beams, so its methods
    /// depend on the plane stack that HandleParts sets up rather than working on their own.
    /// </summary>
    public class PartHandler
    {
        private Model model;
        /// <summary>
        /// Shared settings and output buffer: the insert methods store ID and size values here for
        /// WriteCutProperties to read back, and zero or negative lengths are replaced by defaults
        /// that stay in it for later parts.
        /// </summary>
        private Data data;
        /// <summary>
        /// The one plane stack used by every method except CutRunsAlongBeam, which builds its own.
        /// </summary>
        private SetPlane setPlane;
        public PartHandler(Data inputData)
        {
            // new Model() attaches to the model currently open in Tekla Structures; setPlane is
            // built on that same instance.
            model = new Model();
            data = inputData;
            setPlane = new SetPlane(model);
        }

        public void HandleParts()
        {
            // The user's current work plane is saved and restored after all beams are processed;
            // scanning starts from the global plane so each beam's coordinate system is taken from
            // a known base.
            var currentTransformationPlane = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();
            TransformationPlane beamTransformationPlane = new TransformationPlane();
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(beamTransformationPlane);
            foreach (var currentScannedBeam in data.inputParts)
            {
                // The beam's own coordinate system is the base plane for its scan; the final End
                // in the loop closes it.
                setPlane.Begin(currentScannedBeam.beam.GetCoordinateSystem());
                var needRotation = false;
                // For FRONT or BACK rotation a second plane built from the default X and Z points
                // is stacked on the beam plane, and needRotation makes sure it gets its own End
                // before the beam plane is closed.
                if (currentScannedBeam.beam.Position.Rotation == Position.RotationEnum.FRONT ||
                    currentScannedBeam.beam.Position.Rotation == Position.RotationEnum.BACK)
                {
                    needRotation = true;
                    setPlane.Begin(new CoordinateSystem(new Point(),
                        new Vector(Constants.defaultXPoint),
                        new Vector(Constants.defaultZPoint)));
                }
                // The origin and default X/Y points are registered with setPlane together with
                // every face outline, and later steps read them after further Begin calls, using
                // them as the beam's origin and axis points in whichever plane is current.
                Point mainPointOfBeam = new Point {X = 0, Y = 0, Z = 0};
                Point XPointOfBeam = new Point(Constants.defaultXPoint);
                Point YPointOfBeam = new Point(Constants.defaultYPoint);
                setPlane.AddPoints(new[] { mainPointOfBeam, XPointOfBeam, YPointOfBeam });
                // Outer loops of the beam's faces, built from the solid without edge chamfers; the
                // same list feeds both the cut handling and the boolean handling.
                var polygons = ScanPolygons(currentScannedBeam.beam
                    .GetSolid(Solid.SolidCreationTypeEnum.NORMAL_WITHOUT_EDGECHAMFERS).GetFaceEnumerator());
                foreach (var polygon in polygons)
                {
                    setPlane.AddArrayList(polygon.Points);
                }
                
                
                // Plane cuts and fittings are handled before boolean parts, and both read the same
                // registered points and face list.
                HandleCuts(mainPointOfBeam, XPointOfBeam, YPointOfBeam, currentScannedBeam.beam, polygons, currentScannedBeam.cuts, currentScannedBeam.fittings);
                HandleBooleans(mainPointOfBeam, XPointOfBeam, YPointOfBeam, currentScannedBeam.beam, currentScannedBeam.booleanParts, polygons);
                if (needRotation)
                {
                    setPlane.End();
                }
                
                setPlane.End();
            }
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(currentTransformationPlane);
        }

        private void HandleBooleans(Point mainPointOfBeam, Point XPointOfBeam, Point YPointOfBeam, Beam currentBeam, 
            List<BooleanPart> booleanParts, List<Polygon> polygons)
        {
            // Only BOOLEAN_CUT parts are processed; a null list or other boolean types insert
            // nothing.
            if (booleanParts!=null)
            {
                foreach (var currentBooleanPart in booleanParts)
                {
                    if (currentBooleanPart.Type == BooleanPart.BooleanTypeEnum.BOOLEAN_CUT)
                    {
                        // udaID is set to the beam's ID right before each part, so
                        // WriteCutProperties later writes the ID of the beam the marker belongs
                        // to.
                        data.udaID.value = currentBeam.Identifier.ID.ToString();
                        HandleBooleanPart(currentBooleanPart, mainPointOfBeam, XPointOfBeam, YPointOfBeam,currentBeam,polygons);
                    }
                }
            }
        }

        private void HandleBooleanPart(BooleanPart currentBooleanPart, Point mainPointOfBeam, Point XPointOfBeam, Point YPointOfBeam,
            Beam currentBeam, List<Polygon> polygons)
        {
            // Beam faces lying inside a face of the operative part are the faces the cut produced;
            // their count decides between a single cut plane and a notch.
            var operativePart = currentBooleanPart.OperativePart;
            var chamferPolygons = FilterCutsAfterChamfer(operativePart, polygons);
            if (chamferPolygons == null)
            {
                return;
            }

            // With one such face, a plane through its vertex 1 spanned toward vertices 0 and 2 is
            // passed to HandleCutPart, which then chooses between chamfer and narrowing.
            if (chamferPolygons.Count == 1)
            {
                Plane cutPlane = new Plane();
                cutPlane.Origin = chamferPolygons[0].Points[1] as Point;
                cutPlane.AxisX = new Vector((chamferPolygons[0].Points[0] as Point) - (chamferPolygons[0].Points[1] as Point));
                cutPlane.AxisY = new Vector((chamferPolygons[0].Points[2] as Point) - (chamferPolygons[0].Points[1] as Point));
                HandleCutPart(null, mainPointOfBeam, XPointOfBeam, YPointOfBeam, currentBeam, polygons, cutPlane);
                return;
            }

            if (chamferPolygons.Count > 1)
            {
                // The full face list is kept for PolygonEdgeDistance, because SortPolygons may
                // shrink chamferPolygons to two faces.
                List<Polygon> allChamferPolygons = new List<Polygon>();
                allChamferPolygons.AddRange(chamferPolygons);
                SortPolygons(chamferPolygons);
                if (chamferPolygons.Count > 1)
                {
                    // Vertices of the first face that also occur in the second; with two or more,
                    // the first two span their shared edge, which becomes the notch axis.
                    List<Point> commonPoints = new List<Point>();
                    foreach (Point point in chamferPolygons[0].Points)
                    {
                        if (chamferPolygons[1].Points.Contains(point))
                        {
                            commonPoints.Add(point);
                        }
                    }

                    if (commonPoints.Count > 1)
                    {
                        Point firstPoint = commonPoints[0];
                        Point secondPoint = commonPoints[1];
                        // If the configured notch filter is one of the form's known filters the
                        // beam must match it; a filter name not in that list lets the notch be
                        // inserted without any check.
                        if (CSInvestigatingcutsandnichesm034Form.filters.Contains(data.notch.filter))
                        {
                            if (Operation.ObjectMatchesToFilter(currentBeam,data.notch.filter))
                            {
                                InsertNotch(currentBeam, operativePart, firstPoint, secondPoint, chamferPolygons[0],
                                    chamferPolygons[1], allChamferPolygons, mainPointOfBeam, XPointOfBeam);
                            }
                        }
                        else
                        {
                            InsertNotch(currentBeam, operativePart, firstPoint, secondPoint, chamferPolygons[0],
                                chamferPolygons[1], allChamferPolygons, mainPointOfBeam, XPointOfBeam);
                        }
                    }
                }
            }
        }
        
                /// <summary>
                /// Only lists of three or more faces are changed. A face qualifies when it shares
                /// at least one vertex with every other face, and as soon as two qualify the list
                /// is replaced by those two in their original order. Example: three faces meeting
                /// at one corner make faces 0 and 1 qualify, so the list becomes [0, 1]. If fewer
                /// than two qualify, the list is left as it was.
                /// </summary>
                private void SortPolygons(List<Polygon> polygons)
        {
            if (polygons.Count > 2)
            {
                List<Polygon> sortedPolygons = new List<Polygon>();
                for (int i = 0; i < polygons.Count; i++)
                {
                    {
                        bool samePlane = true;
                        for (int secondI = 0; secondI < polygons.Count; secondI++)
                        {
                            if (i != secondI)
                            {
                                bool samePointInPlanes = false;
                                foreach (Point point in polygons[i].Points)
                                {
                                    if (polygons[secondI].Points.Contains(point))
                                    {
                                        samePointInPlanes = true;
                                        break;
                                    }
                                }
                                samePlane = samePlane && samePointInPlanes;
                            }
                        }

                        if (samePlane)
                        {
                            sortedPolygons.Add(polygons[i]);
                        }
                        if (sortedPolygons.Count > 1)
                        {
                            polygons.Clear();
                            polygons.AddRange(sortedPolygons);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Plane through vertex 1, spanned by the edges from it to vertices 0 and 2; returns null
        /// when the polygon has fewer than three vertices.
        /// </summary>
        public static GeometricPlane GetPlaneFromPolygon(Polygon inputPolygon)
        {
            GeometricPlane polygonPlane = null;
            if (inputPolygon.Points.Count > 2)
            {
                var point1 = inputPolygon.Points[1] as Point;
                var vector1 = new Vector((inputPolygon.Points[0] as Point) - (inputPolygon.Points[1] as Point));
                var vector2 = new Vector((inputPolygon.Points[2] as Point) - (inputPolygon.Points[1] as Point));
                polygonPlane = new GeometricPlane(point1, vector1, vector2);
            }
            return polygonPlane;
        }
        
        /// <summary>
        /// Returns the beam faces in cuts whose vertices all lie on some face of currentPart. For
        /// each part face it begins a plane with origin at vertex 1, X toward vertex 0 and Y toward
        /// vertex 2. It keeps a beam face when every vertex has zero local Z and falls inside the
        /// part face's 2D outline. A beam face lying on several part faces is added once per face.
        /// </summary>
        private List<Polygon> FilterCutsAfterChamfer(Part currentPart, List<Polygon> cuts)
        {
            List<Polygon> resultCuts = new List<Polygon>();
            foreach (Polygon polygon in ScanPolygons(currentPart.GetSolid().GetFaceEnumerator()))
            {
                Point point1 = polygon.Points[1] as Point;
                Point point2 = polygon.Points[0] as Point;
                Point point3 = polygon.Points[2] as Point;
                // The part face is registered before Begin, so its own vertices are read in its
                // local plane when the 2D outline is built below.
                setPlane.AddArrayList(polygon.Points);
                setPlane.Begin(new CoordinateSystem(point1, new Vector(point2-point1), new Vector(point3-point1)));
                foreach (Polygon cut in cuts)
                {
                    Polygon resultCut = new Polygon();
                    bool onPlane = true;
                    foreach (Point cornerPoint in polygon.Points)
                    {
                        // Z is dropped so the part face becomes a 2D outline in its own XY plane.
                        resultCut.Points.Add(new Point(cornerPoint.X,cornerPoint.Y));
                    }

                    foreach (Point cornerPoint in cut.Points)
                    {
                        Point localPoint = new Point(cornerPoint.X,cornerPoint.Y);
                        // A single vertex outside the outline or off the plane rejects the whole
                        // beam face.
                        if (!Geo.IsPointInsidePolygon2D(resultCut, localPoint, true) || Compare.NZ(cornerPoint.Z))
                        {
                            onPlane = false;
                            break;
                        }
                    }

                    if (onPlane)
                    {
                        resultCuts.Add(cut);
                    }
                }
                // Closes the per-face plane, so the stack is back at the beam level before the
                // next part face.
                setPlane.End();
            }

            return resultCuts;
        }
        
        /// <summary>
        /// Only the first loop of each face is read, so holes are ignored, and faces with fewer
        /// than three vertices are dropped.
        /// </summary>
        private static List<Polygon> ScanPolygons(FaceEnumerator faceEnumerator)
        {
            List<Polygon> result = new List<Polygon>();
            while (faceEnumerator.MoveNext())
            {
                LoopEnumerator loopEnumerator = faceEnumerator.Current.GetLoopEnumerator();
                if (loopEnumerator.MoveNext())
                {
                    VertexEnumerator vertexEnumerator = loopEnumerator.Current.GetVertexEnumerator();
                    Polygon currentPolygon = new Polygon();
                    while (vertexEnumerator.MoveNext())
                    {
                        currentPolygon.Points.Add(vertexEnumerator.Current);
                    }
                    if (currentPolygon.Points.Count>2)
                    {
                        result.Add(currentPolygon);  
                    }
                }
            }
            return result;
        }

        
        
        /// <summary>
        /// Walks each list of plane cuts or fittings passed in, skipping null lists; every element
        /// is cast to Boolean. A cut whose plane is parallel to the plane through pMainPoint
        /// spanned by the default Z and Y directions is skipped, so only cuts slanted to that plane
        /// reach HandleCutPart.
        /// </summary>
        private void HandleCuts(
            Point pMainPoint,Point pXPoint,Point pYPoint,
            Beam beam,List<Polygon> polygons, params ArrayList[] cutLists)
        {
            if (cutLists == null)
            {
                return;
            }
            foreach (var cuts in cutLists)
            {
                if (cuts!=null)
                {
                    foreach (Boolean cut in cuts)
                    {
                    
                        var cutCoordinateSystem = cut.GetCoordinateSystem();
                        if (!Parallel.PlaneToPlane(new GeometricPlane(cutCoordinateSystem.Origin,cutCoordinateSystem.AxisX,cutCoordinateSystem.AxisY),new GeometricPlane(pMainPoint,new Vector(Constants.defaultZPoint),new Vector(Constants.defaultYPoint))))
                        {
                            data.udaID.value = beam.Identifier.ID.ToString();
                            HandleCutPart(cut,pMainPoint, pXPoint, pYPoint, beam, polygons,null);  
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Begins a plane on the cut, or on the given plane when cut is null, and returns without
        /// opening anything when neither is given. The beam solid is then read in that plane, and a
        /// face whose every vertex has zero Z is the cut face; if several do, the last one wins. A
        /// chamfer follows when the beam's reference points are not axis-aligned in this plane, a
        /// narrowing when they are and the face runs along the beam.
        /// </summary>
        private void HandleCutPart(Boolean cut, Point mainPoint, Point XPoint, Point YPoint, Beam beam, List<Polygon> cuts,Plane plane=null)
        {
            bool planeIsSet = false;
            if (cut != null)
            {
                setPlane.Begin(cut.GetCoordinateSystem());
                planeIsSet = true;
            }
            else if (plane != null)
            {
                setPlane.Begin(new CoordinateSystem(plane.Origin, plane.AxisX, plane.AxisY));
                planeIsSet = true;
            }

            if (!planeIsSet)
            {
                return;
            }

            Polygon cutPolygon = null;
            FaceEnumerator faceEnumerator = beam.GetSolid().GetFaceEnumerator();
            while (faceEnumerator.MoveNext())
            {
                LoopEnumerator loopEnumerator = faceEnumerator.Current.GetLoopEnumerator();
                bool onCutPlane = true;
                Polygon facePolygon = new Polygon();
                // All loops of a face are read; a nonzero Z breaks only the vertex loop, but
                // onCutPlane stays false, so the face is rejected anyway.
                while (loopEnumerator.MoveNext())
                {
                    VertexEnumerator vertexEnumerator = loopEnumerator.Current.GetVertexEnumerator();
                    while (vertexEnumerator.MoveNext())
                    {
                        Point vertex = new Point(vertexEnumerator.Current);
                        if (Compare.NZ(vertex.Z))
                        {
                            onCutPlane = false;
                            break;
                        }
                        facePolygon.Points.Add(vertex);
                    }
                }

                if (onCutPlane)
                {
                    cutPolygon = facePolygon;
                }
            }

            if (cutPolygon != null)
            {
                // The cut face is registered with setPlane like the beam faces, so the insert
                // methods read it through the same plane stack.
                setPlane.AddPolygons(new Polygon[] { cutPolygon });
                // A face whose loops held no vertices arrives here as an empty polygon and inserts
                // nothing.
                if (cutPolygon.Points.Count > 0)
                {
                    if (!IsAxisAligned(XPoint, YPoint, mainPoint))
                    {
                        // Same filter rule as for notches: an unknown chamfer filter name inserts
                        // unconditionally, a known one requires the beam to match.
                        if (!CSInvestigatingcutsandnichesm034Form.filters.Contains(data.chamfer.filter) ||
                            Operation.ObjectMatchesToFilter(beam, data.chamfer.filter))
                        {
                            InsertChamfer(beam, cutPolygon.Points, mainPoint, XPoint);
                        }
                    }
                    else if (CutRunsAlongBeam(cutPolygon.Points, beam))
                    {
                        if (!CSInvestigatingcutsandnichesm034Form.filters.Contains(data.narrowing.filter) ||
                            Operation.ObjectMatchesToFilter(beam, data.narrowing.filter))
                        {
                            InsertNarrowing(beam, cutPolygon.Points, mainPoint, XPoint);
                        }
                    }
                }
            }

            // Closes the cut plane; this point is reached only when the plane above was begun.
            setPlane.End();
        }
        
        /// <summary>
        /// Uses a separate SetPlane on the beam's coordinate system, so the shared stack is not
        /// touched. If the first three points share the same local X, the face is square to the
        /// beam's X axis and the result is false. Any other case, including fewer than three
        /// points, counts as running along the beam. Example: X values 500, 500, 500 give false;
        /// 500, 500, 800 give true.
        /// </summary>
        private bool CutRunsAlongBeam(ArrayList points, Beam beam)
        {
            bool result = true;
            if (points.Count > 2)
            {
                SetPlane beamPlane = new SetPlane(model);
                beamPlane.AddArrayList(points);
                beamPlane.Begin(beam.GetCoordinateSystem());
                Point point1 = points[0] as Point;
                Point point2 = points[1] as Point;
                Point point3 = points[2] as Point;
                if (Compare.EQ(point1.X, point2.X) && Compare.EQ(point1.X, point3.X))
                {
                    result = false;
                }
                beamPlane.End();
            }
            return result;
        }

        /// <summary>
        /// Intersects the beam solid with the plane at Z = 1, spanned by three points at that
        /// height, and falls back to Z = -1 if that gives nothing. The first intersection loop is
        /// flattened to Z = 0, and an empty polygon is returned when neither plane meets the solid.
        /// </summary>
        private Polygon GetChamferPolygon(Beam currentBeam, List<Polygon> cuts)
        {
            Solid currentBeamSolid = currentBeam.GetSolid();
            double delta = 1;
            var intersections = Intersect.IntersectAllFaces(currentBeamSolid, new Point(0, 0, delta), new Point(100, 0, delta), new Point(0, 100, delta));
            Polygon currentChamferPolygon = new Polygon();
            if (intersections == null || intersections.Count == 0)
            {
                delta = -1;
                intersections = Intersect.IntersectAllFaces(currentBeamSolid, new Point(0, 0, delta), new Point(100, 0, delta), new Point(0, 100, delta));
            }

            if (intersections != null && intersections.Count > 0)
            {
                foreach (Point point in intersections[0] as ArrayList)
                {
                    currentChamferPolygon.Points.Add(new Point(point.X, point.Y, 0));
                }
            }
            return currentChamferPolygon;
        }

        /// <summary>
        /// Places a narrowing marker at the centre of the cut face and runs it
        /// data.narrowing.length away from the beam along local Z. The face's rounded width and
        /// height go into udaWidth and udaHeight, and udaLength gets the text from TextLookup.asu.
        /// </summary>
        private void InsertNarrowing(Beam currentBeam, ArrayList cutPoints, Point mainPoint, Point XPoint)
        {
            Point startPoint = null;
            if (cutPoints != null && cutPoints.Count > 2)
            {
                Point point1 = new Point(cutPoints[0] as Point);
                Point point2 = new Point(cutPoints[1] as Point);
                Point point3 = new Point(cutPoints[2] as Point);
                Line diagonal = new Line(point1, point3);
                ScanedPolygon scanedPolygon = new ScanedPolygon(new Polygon {Points = cutPoints}, setPlane, false, false);
                data.udaLength.value = TextLookup.asu(17083);
                data.udaWidth.value = ((int)Math.Round(scanedPolygon.width)).ToString();
                data.udaHeight.value = ((int)Math.Round(scanedPolygon.height)).ToString();
                // The start point is the ScanedPolygon plane point when it has one. For a triangle
                // it is the crossing of the altitudes from vertices 2 and 3, its orthocentre.
                // Otherwise it is the crossing of diagonals 1–3 and 2–4, for example (50, 25) for
                // the rectangle (0,0), (100,0), (100,50), (0,50).
                if (scanedPolygon.planePoint != null)
                {
                    startPoint = new Point(scanedPolygon.planePoint);
                }
                else if (cutPoints.Count == 3)
                {
                    Line firstEdge = new Line(point1, point2);
                    Point projection2 = Projection.PointToLine(point2, diagonal);
                    Point projection3 = Projection.PointToLine(point3, firstEdge);
                    startPoint = Intersection.LineToLine(new Line(point2, projection2), new Line(point3, projection3)).Point1;
                }
                else
                {
                    Point point4 = new Point(cutPoints[3] as Point);
                    Line secondDiagonal = new Line(point2, point4);
                    startPoint = new Point(Intersection.LineToLine(diagonal, secondDiagonal).Point1);
                }
            }
            else
            {
                // With fewer than three cut points the start is where the line through the main
                // and X reference points crosses the local XY plane through the origin. If there
                // is no crossing the result is null and nothing is inserted.
                startPoint = Intersection.LineToPlane(new Line(mainPoint, XPoint),
                    new GeometricPlane(new Point(), new Vector(Constants.defaultXPoint), new Vector(Constants.defaultYPoint)));
            }

            if (startPoint == null)
            {
                return;
            }

            // A zero or negative length is replaced by the default and written back into data, so
            // later narrowings also use it.
            if (Compare.LE(data.narrowing.length, 0))
            {
                data.narrowing.length = Constants.narrowingLength;
            }

            Point endPoint;
            // If the beam solid lies wholly at or below Z = 0 the marker runs toward +Z, otherwise
            // toward -Z. Example: solid Z from -300 to 0, start Z 0 and length 50 give end Z 50.
            if (Compare.LE(currentBeam.GetSolid().MinimumPoint.Z, 0) && Compare.LE(currentBeam.GetSolid().MaximumPoint.Z, 0))
            {
                endPoint = new Point(startPoint.X, startPoint.Y, startPoint.Z + data.narrowing.length);
            }
            else
            {
                endPoint = new Point(startPoint.X, startPoint.Y, startPoint.Z - data.narrowing.length);
            }

            Beam newNarrowing = new Beam();
            newNarrowing.StartPoint = new Point(startPoint);
            newNarrowing.EndPoint = new Point(endPoint);
            newNarrowing.Profile.ProfileString = data.narrowing.profile;
            newNarrowing.Material.MaterialString = data.narrowing.material;
            newNarrowing.Class = data.narrowing.classValue;
            newNarrowing.Name = data.narrowing.name;
            newNarrowing.PartNumber.Prefix = data.narrowing.prefix;
            newNarrowing.PartNumber.StartNumber = data.narrowing.startNumber;
            newNarrowing.AssemblyNumber.Prefix = data.narrowing.prefixA;
            newNarrowing.AssemblyNumber.StartNumber = data.narrowing.startNumberA;
            // Joining and attribute writing happen only after a successful insert.
            if (newNarrowing.Insert())
            {
                JoinToBeam(currentBeam, newNarrowing);
                WriteCutProperties(newNarrowing, data.narrowing.comment, Constants.partTypes.NARROWING);
            }
        }

        /// <summary>
        /// Uses the same start-point and direction rules as InsertNarrowing; it differs in the
        /// udaLength value, the default length and the MIDDLE positioning.
        /// </summary>
        private void InsertChamfer(Beam currentBeam, ArrayList cutPoints, Point mainPoint, Point XPoint)
        {
            Point startPoint = null;
            if (cutPoints != null && cutPoints.Count > 2)
            {
                Point point1 = new Point(cutPoints[0] as Point);
                Point point2 = new Point(cutPoints[1] as Point);
                Point point3 = new Point(cutPoints[2] as Point);
                Line diagonal = new Line(point1, point3);
                Polygon cutPolygon = new Polygon();
                cutPolygon.Points = cutPoints;
                ScanedPolygon scanedPolygon = new ScanedPolygon(cutPolygon, setPlane, false, false);
                // Maps coordinates of the current plane into the beam's own coordinate system, so
                // the X difference below is measured along the beam.
                Matrix toBeamSystem = MatrixFactory.ToCoordinateSystem(currentBeam.GetCoordinateSystem());
                Point localPlanePoint = toBeamSystem.Transform(new Point(scanedPolygon.planePoint));
                Point localFirstPoint = toBeamSystem.Transform(new Point(cutPolygon.Points[0] as Point));
                // When chamferDimensions is 0, udaLength is twice the local X distance between the
                // plane point and the first cut point, truncated to an integer: plane point X 1250
                // and first point X 1200 give 100.
                if (data.chamfer.chamferDimensions == 0)
                {
                    data.udaLength.value = ((int)(Math.Abs(localPlanePoint.X - localFirstPoint.X) * 2)).ToString();
                }
                else
                {
                    data.udaLength.value = TextLookup.asu(17083);
                }
                data.udaWidth.value = ((int)Math.Round(scanedPolygon.width)).ToString();
                data.udaHeight.value = ((int)Math.Round(scanedPolygon.height)).ToString();
                if (scanedPolygon.planePoint != null)
                {
                    startPoint = scanedPolygon.planePoint;
                }
                else if (cutPoints.Count == 3)
                {
                    Line firstEdge = new Line(point1, point2);
                    Point projection2 = Projection.PointToLine(point2, diagonal);
                    Point projection3 = Projection.PointToLine(point3, firstEdge);
                    startPoint = Intersection.LineToLine(new Line(point2, projection2), new Line(point3, projection3)).Point1;
                }
                else
                {
                    Point point4 = new Point(cutPoints[3] as Point);
                    Line secondDiagonal = new Line(point2, point4);
                    startPoint = new Point(Intersection.LineToLine(diagonal, secondDiagonal).Point1);
                }
            }
            else
            {
                startPoint = Intersection.LineToPlane(new Line(mainPoint, XPoint),
                    new GeometricPlane(new Point(), new Vector(Constants.defaultXPoint), new Vector(Constants.defaultYPoint)));
            }

            if (startPoint == null)
            {
                return;
            }

            if (Compare.LE(data.chamfer.length, 0))
            {
                // A zero or negative chamfer length falls back to the notch default length and is
                // stored back into data.
                data.chamfer.length = Constants.notchLength;
            }

            Point endPoint;
            if (Compare.LE(currentBeam.GetSolid().MinimumPoint.Z, 0) && Compare.LE(currentBeam.GetSolid().MaximumPoint.Z, 0))
            {
                endPoint = new Point(startPoint.X, startPoint.Y, startPoint.Z + data.chamfer.length);
            }
            else
            {
                endPoint = new Point(startPoint.X, startPoint.Y, startPoint.Z - data.chamfer.length);
            }

            Beam newChamfer = new Beam();
            newChamfer.StartPoint = new Point(startPoint);
            newChamfer.EndPoint = new Point(endPoint);
            newChamfer.Profile.ProfileString = data.chamfer.profile;
            newChamfer.Material.MaterialString = data.chamfer.material;
            newChamfer.Class = data.chamfer.classValue;
            newChamfer.Name = data.chamfer.name;
            newChamfer.PartNumber.Prefix = data.chamfer.prefix;
            newChamfer.PartNumber.StartNumber = data.chamfer.startNumber;
            newChamfer.AssemblyNumber.Prefix = data.chamfer.prefixA;
            newChamfer.AssemblyNumber.StartNumber = data.chamfer.startNumberA;
            // MIDDLE plane and depth centre the profile on the start–end line.
            newChamfer.Position.Plane = Position.PlaneEnum.MIDDLE;
            newChamfer.Position.Depth = Position.DepthEnum.MIDDLE;
            if (newChamfer.Insert())
            {
                JoinToBeam(currentBeam, newChamfer);
                WriteCutProperties(newChamfer, data.chamfer.comment, Constants.partTypes.CHAMFER);
            }
        }

        /// <summary>
        /// Lays a notch marker along the shared edge of two cut faces and flips its Plane and Depth
        /// settings until its solid sits on the expected side. It then joins the marker to the beam
        /// and records the sizes measured by PolygonEdgeDistance.
        /// </summary>
        private void InsertNotch(
            Beam currentBeam,
            Part operativePart,
            Point firstPoint,
            Point secondPoint,
            Polygon firstPolygon,
            Polygon secondPolygon,
            List<Polygon> allPolygons,
            Point mainPoint,
            Point XPoint)
        {
            Beam newNotch = new Beam();
            newNotch.StartPoint = new Point(firstPoint);
            newNotch.EndPoint = new Point(secondPoint);
            // With a positive notch length the marker is resized to that length, centred on the
            // shared edge. Its points are registered and a plane with X along the edge is begun,
            // so both points lie on that X axis while their X values are moved. Example: an edge
            // from X 0 to 300 with length 100 gives 100 to 200.
            if (data.notch.length > 0)
            {
                var notchDirection = new Vector(secondPoint - firstPoint);
                var normalDirection = Geo.GetNormalVectorInPlane(notchDirection, new Vector(100, 100, 100));
                setPlane.AddPoints(new[] { newNotch.StartPoint, newNotch.EndPoint });
                setPlane.Begin(new CoordinateSystem(firstPoint, notchDirection, normalDirection));
                double middleX = (firstPoint.X + secondPoint.X) / 2;
                newNotch.StartPoint.X = middleX - data.notch.length / 2;
                newNotch.EndPoint.X = middleX + data.notch.length / 2;
                setPlane.End();
            }

            newNotch.Profile.ProfileString = data.notch.profile;
            newNotch.Material.MaterialString = data.notch.material;
            newNotch.Class = data.notch.classValue;
            newNotch.Name = data.notch.name;
            newNotch.PartNumber.Prefix = data.notch.prefix;
            newNotch.PartNumber.StartNumber = data.notch.startNumber;
            // Starts at BEHIND and RIGHT; the checks below may flip either setting.
            newNotch.Position.Depth = Position.DepthEnum.BEHIND;
            newNotch.Position.Plane = Position.PlaneEnum.RIGHT;
            newNotch.AssemblyNumber.Prefix = data.notch.prefixA;
            newNotch.AssemblyNumber.StartNumber = data.notch.startNumberA;
            if (!newNotch.Insert())
            {
                return;
            }

            // The face with the larger Y spread over any single edge, wrapping from last vertex to
            // first, becomes the outer face; a tie makes the second face outer.
            double firstPolygonHeight = 0;
            for (int i = 0; i < firstPolygon.Points.Count; i++)
            {
                double edgeHeight = Math.Abs((firstPolygon.Points[i] as Point).Y - (firstPolygon.Points[(i + 1) % firstPolygon.Points.Count] as Point).Y);
                if (edgeHeight > firstPolygonHeight)
                {
                    firstPolygonHeight = edgeHeight;
                }
            }

            double secondPolygonHeight = 0;
            for (int i = 0; i < secondPolygon.Points.Count; i++)
            {
                double edgeHeight = Math.Abs((secondPolygon.Points[i] as Point).Y - (secondPolygon.Points[(i + 1) % secondPolygon.Points.Count] as Point).Y);
                if (edgeHeight > secondPolygonHeight)
                {
                    secondPolygonHeight = edgeHeight;
                }
            }

            Polygon outerPolygon;
            Polygon innerPolygon;
            if (firstPolygonHeight > secondPolygonHeight)
            {
                outerPolygon = firstPolygon;
                innerPolygon = secondPolygon;
            }
            else
            {
                outerPolygon = secondPolygon;
                innerPolygon = firstPolygon;
            }

                        
            // Of firstPoint's two neighbours on the outer face, the one farther from it in Y gives
            // the Y direction of the plane begun below, so the outer face lies in that plane's XY
            // plane.
            var indexOfInsidePoint = outerPolygon.Points.IndexOf(firstPoint);
            var innerPointUp = outerPolygon.Points[(indexOfInsidePoint + 1) % outerPolygon.Points.Count] as Point;
            var innerPointDown = outerPolygon.Points[(indexOfInsidePoint>0)?indexOfInsidePoint-1:outerPolygon.Points.Count-1] as Point;
            Point rotationPoint;
            if (Compare.GT(Math.Abs(innerPointUp.Y - firstPoint.Y), Math.Abs(innerPointDown.Y - firstPoint.Y)))
            {
                rotationPoint = innerPointUp;
            }
            else
            {
                rotationPoint = innerPointDown;
            }
                        
            setPlane.Begin(new CoordinateSystem(firstPoint, new Vector(secondPoint - firstPoint),new Vector(rotationPoint - firstPoint)));
            bool needModify = false;
            bool needInverting = false;
            
            // Any inner-face vertex below this plane sets needInverting, which reverses the side
            // from which the depth check is made.
            foreach (Point cutVertex in innerPolygon.Points)
            {
                if (Compare.LT(cutVertex.Z, 0))
                {
                    needInverting = true;
                    break;
                }
            }

            // Select reloads the inserted notch from the model before its solid is measured.
            newNotch.Select();
            
            
            // A notch solid lying wholly at or below local Y = 0 flips Plane between LEFT and
            // RIGHT.
            if (Compare.LE(newNotch.GetSolid().MinimumPoint.Y, 0) && Compare.LE(newNotch.GetSolid().MaximumPoint.Y,0))
            {
                if (newNotch.Position.Plane == Position.PlaneEnum.LEFT)
                {
                    newNotch.Position.Plane = Position.PlaneEnum.RIGHT;
                }
                else
                {
                    newNotch.Position.Plane = Position.PlaneEnum.LEFT;
                }

                needModify = true;
            }

            if (needModify)
            {
                newNotch.Modify();
                needModify = false;
            }

            if (needInverting)
            {
                // Extra plane at firstPoint with axes (100,0,0) and (0,-100,0); since X×Y then
                // points along -Z, the Z test below is made from the other side. It is closed
                // before the main plane.
                setPlane.Begin(new CoordinateSystem(firstPoint, new Vector(100, 0, 0), new Vector(0, -100, 0)));
            }

            
            // Reloaded again so a changed Plane setting shows in the solid; a solid wholly at or
            // below local Z = 0 flips Depth between BEHIND and FRONT.
            newNotch.Select();
            if (Compare.LE(newNotch.GetSolid().MinimumPoint.Z, 0) && Compare.LE(newNotch.GetSolid().MaximumPoint.Z,0))
            {
                if (newNotch.Position.Depth == Position.DepthEnum.BEHIND)
                {
                    newNotch.Position.Depth = Position.DepthEnum.FRONT;
                }
                else
                {
                    newNotch.Position.Depth = Position.DepthEnum.BEHIND;
                }

                needModify = true;
            }

            // needModify was reset after the first Modify, so this call runs only when Depth was
            // flipped.
            if (needModify)
            {
                newNotch.Modify();
            }

            if (needInverting)
            {
                setPlane.End();
            }

            // Closes the notch-edge plane; the beam plane, and the rotation plane from HandleParts
            // if any, stay open.
            setPlane.End();
            JoinToBeam(currentBeam, newNotch);
            
            // After joining, the faces are reassigned for measuring: if the first face's vertices
            // do not all share one Y it becomes the outer face, otherwise the height-based choice
            // stands.
            var firstPointY = (firstPolygon.Points[0] as Point).Y;

            foreach (Point cutVertex in firstPolygon.Points)
            {
                if (Compare.NE(cutVertex.Y, firstPointY))
                {
                    outerPolygon = firstPolygon;
                    innerPolygon = secondPolygon;
                    break;
                }
            }

            var innerPlaneFromPolygon = GetPlaneFromPolygon(innerPolygon);
            var outerPlaneFromPolygon = GetPlaneFromPolygon(outerPolygon);
            var line1 = new Line(mainPoint, XPoint);
            var intersectionPointFromInnerPlane = Intersection.LineToPlane(line1, innerPlaneFromPolygon);
            
            // The faces are swapped only when the line through the main and X reference points
            // misses the outer face's plane but crosses the inner one; when both planes are
            // crossed, nothing changes.
            if (Intersection.LineToPlane(line1, outerPlaneFromPolygon) == null && intersectionPointFromInnerPlane!=null)
            {
                var intersectionSwap = innerPolygon;
                innerPolygon = outerPolygon;
                outerPolygon = intersectionSwap;
            }
            
            PolygonEdgeDistance edgeDistance = new PolygonEdgeDistance(innerPolygon, outerPolygon, firstPoint, secondPoint, allPolygons);
            
            // PolygonEdgeDistance results are rounded and stored as length, height and width
            // before WriteCutProperties writes them.
            data.udaLength.value = ((int)Math.Round(edgeDistance.FirstPolygonMinDistance)).ToString();
            data.udaHeight.value = ((int)Math.Round(edgeDistance.SecondPolygonMinDistance)).ToString();
            data.udaWidth.value = ((int)Math.Round(edgeDistance.MinSpanLength)).ToString();
            WriteCutProperties(newNotch,data.notch.comment,Constants.partTypes.NOTCH);
        }

        /// <summary>
        /// Data.addPartBy selects how the marker is attached. Value 2 welds it to the beam as the
        /// secondary object, and 1 adds the marker part to the beam's assembly. Any other value
        /// adds the marker's own assembly to the beam's assembly as a sub-assembly.
        /// </summary>
        private void JoinToBeam(Beam currentBeam, Beam marker)
        {
            if (Data.addPartBy == 2)
            {
                //--add weld--------
              var plateWeld = new Weld {MainObject = currentBeam, SecondaryObject = marker};
                plateWeld.Insert();
            }
            else if(Data.addPartBy == 1)
            {
                var currentAssembly = currentBeam.GetAssembly();
                currentAssembly.Add(marker);
                currentAssembly.Modify();
            }
            else
            {
                Assembly currentAssembly = currentBeam.GetAssembly();
                currentAssembly.Add(marker.GetAssembly());
                currentAssembly.Modify();
            }
        }

        /// <summary>
        /// Averages the nonzero edge extents of a closed outline along one axis, wrapping from the
        /// last vertex to the first. WIDTH counts X change only on edges with no Z change, HEIGHT
        /// counts Y change, and any other type counts Z change. Example: for the rectangle (0,0),
        /// (100,0), (100,50), (0,50), HEIGHT is (50 + 50) / 2 = 50. With no qualifying edge the
        /// result is 0 / 0, which is NaN.
        /// </summary>
        private double GetDimension(ArrayList polygon, Constants.dimensionTypes whichDimension)
        {
            double dimension=0;
            { double lengthSum = 0;
                int dimensionCounter = 0;
                for (int i = 0; i < polygon.Count; i++)
                {
                    double edgeLength = 0;
                    if (whichDimension == Constants.dimensionTypes.WIDTH)
                    {
                        if (Compare.ZR(
                                Math.Abs(((Point) polygon[i]).Z - ((Point) polygon[(i + 1) % polygon.Count]).Z)))
                            edgeLength = Math.Abs(((Point) polygon[i]).X - ((Point) polygon[(i + 1) % polygon.Count]).X);
                    }
                    else if (whichDimension == Constants.dimensionTypes.HEIGHT)
                    {
                        edgeLength = Math.Abs(((Point) polygon[i]).Y - ((Point) polygon[(i + 1) % polygon.Count]).Y);
                    }
                    else
                    {
                        edgeLength = Math.Abs(((Point) polygon[i]).Z - ((Point) polygon[(i + 1) % polygon.Count]).Z);
                    }

                    if (Compare.GT(edgeLength, 0))
                    {
                        dimensionCounter++;
                        lengthSum += edgeLength;
                    }
                }

                dimension = lengthSum / dimensionCounter;
            }

            return dimension;
        }
        
        /// <summary>
        /// Writes the comment under the attribute name from TextLookup.asu, then the internal
        /// marker attribute, then the ID, height, width and length values followed by uda1 to
        /// uda15, each through WriteUDA with the part type. The ID and size values are read from
        /// data, not computed here, so callers must set them first.
        /// </summary>
        private void WriteCutProperties(Beam result,string comment,Constants.partTypes partType)
        {
            result.SetUserProperty(TextLookup.asu(17081),comment);
            result.SetUserProperty(Constants.internalUDAName,Constants.internalUDAValue);
            data.udaID.WriteUDA(result,partType);
            data.udaHeight.WriteUDA(result, partType);
            data.udaWidth.WriteUDA(result,partType);
            data.udaLength.WriteUDA(result,partType);
            data.uda1.WriteUDA(result, partType);
            data.uda2.WriteUDA(result, partType);
            data.uda3.WriteUDA(result,partType);
            data.uda4.WriteUDA(result,partType);
            data.uda5.WriteUDA(result,partType);
            data.uda6.WriteUDA(result,partType);
            data.uda7.WriteUDA(result,partType);
            data.uda8.WriteUDA(result,partType);
            data.uda9.WriteUDA(result,partType);
            data.uda10.WriteUDA(result, partType);
            data.uda11.WriteUDA(result,partType);
            data.uda12.WriteUDA(result, partType);
            data.uda13.WriteUDA(result, partType);
            data.uda14.WriteUDA(result, partType);
            data.uda15.WriteUDA(result,partType);
        }
        
        /// <summary>
        /// Copies a Plane's origin and axes into a GeometricPlane.
        /// </summary>
        private GeometricPlane GetPlane(Plane plane)
        {
            return new GeometricPlane(plane.Origin, plane.AxisX, plane.AxisY);
        }

        /// <summary>
        /// True only when both the vector from c to a and the vector from c to b make a multiple of
        /// 90 degrees with each default axis. HandleCutPart calls it with the beam's reference
        /// points, so a cut plane that turns them away from these angles leads to a chamfer instead
        /// of a narrowing.
        /// </summary>
        private bool IsAxisAligned(Point a, Point b, Point c)
        {
            var isXVector = IsParallel(new Vector(a - c), new Vector(Constants.defaultXPoint));
            var isYVector = IsParallel(new Vector(a - c), new Vector(Constants.defaultYPoint));
            var isZVector = IsParallel(new Vector(a - c), new Vector(Constants.defaultZPoint));
            var isXVector1 = IsParallel(new Vector(b - c), new Vector(Constants.defaultXPoint));
            var isYVector1 = IsParallel(new Vector(b - c), new Vector(Constants.defaultYPoint));
            var isZVector1 = IsParallel(new Vector(b - c), new Vector(Constants.defaultZPoint));
            return isXVector && isYVector && isZVector && isXVector1 && isYVector1 && isZVector1;
        }
        /// <summary>
        /// Despite the name this is also true for perpendicular vectors, because any angle that is
        /// a multiple of 90 degrees is accepted.
        /// </summary>
        private bool IsParallel(Vector first, Vector second)
        {
            var angleInDegrees = AngleExtensions.ToDegrees(first.GetAngleBetween(second));
            return IsMultipleOf90Degrees(angleInDegrees);
        }

        /// <summary>
        /// Each test uses Compare's tolerance, so angles that are only nearly 0, 90 or 180 degrees
        /// also pass.
        /// </summary>
        private bool IsMultipleOf90Degrees(double angle)
        {
            if (Compare.ZR(angle)) return true;
            if (Compare.EQ(angle, 90)) return true;
            if (Compare.EQ(angle, 180)) return true;
            if (Compare.EQ(angle, 270)) return true;
            return Compare.EQ(angle, 360);
        }
    }
}
