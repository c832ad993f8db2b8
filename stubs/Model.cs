// Stand-in of the CAD system's model API (the real one cannot be had here): one in-memory model
// shared by every Model, objects kept in global coordinates and read and written through the
// current transformation plane. Only the members that the plug-in, the example and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures
{
    public class Identifier
    {
        public int ID;
        public Identifier() { }
        public Identifier(int id) { ID = id; }
    }
}

namespace Tekla.Structures.Model
{
    internal static class ModelStore
    {
        internal static readonly Dictionary<int, ModelObject> Objects = new Dictionary<int, ModelObject>();
        internal static readonly Dictionary<int, Dictionary<string, object>> Properties = new Dictionary<int, Dictionary<string, object>>();
        internal static int NextId = 1;
        internal static TransformationPlane Current = new TransformationPlane();

        internal static ModelObject Load(int id)
        {
            ModelObject stored;
            if (!Objects.TryGetValue(id, out stored))
                return null;
            ModelObject copy = stored.Copy();
            copy.TransformPoints(Current.TransformationMatrixToLocal);
            copy.Loaded();
            return copy;
        }
    }

    /// <summary>
    /// Model here works over one in-memory store with no running application behind it, unlike the
    /// real API, where a new Model connects to a running Tekla Structures and GetConnectionStatus
    /// reports false without one.
    /// </summary>
    public class Model
    {
        public WorkPlaneHandler GetWorkPlaneHandler() { return new WorkPlaneHandler(); }

        public ModelObject SelectModelObject(Identifier id) { return id == null ? null : ModelStore.Load(id.ID); }

        /// <summary>
        /// Stand-in only: every object of the model, in insertion order.
        /// </summary>
        public ModelObjectEnumerator GetAllObjects()
        {
            return new ModelObjectEnumerator(ModelStore.Objects.Keys.OrderBy(id => id).Select(ModelStore.Load));
        }

        /// <summary>
        /// Stand-in only: empties the model and goes back to the global plane.
        /// </summary>
        public static void Clear()
        {
            ModelStore.Objects.Clear();
            ModelStore.Properties.Clear();
            ModelStore.NextId = 1;
            ModelStore.Current = new TransformationPlane();
        }
    }

    public class WorkPlaneHandler
    {
        public TransformationPlane GetCurrentTransformationPlane() { return ModelStore.Current; }
        public bool SetCurrentTransformationPlane(TransformationPlane plane) { ModelStore.Current = plane; return true; }
    }

    public class TransformationPlane
    {
        public Matrix TransformationMatrixToGlobal { get; private set; }
        public Matrix TransformationMatrixToLocal { get; private set; }

        public TransformationPlane() : this(new CoordinateSystem()) { }

        /// <summary>
        /// The system is given in global coordinates.
        /// </summary>
        public TransformationPlane(CoordinateSystem cs)
        {
            TransformationMatrixToGlobal = MatrixFactory.FromCoordinateSystem(cs);
            TransformationMatrixToLocal = MatrixFactory.ToCoordinateSystem(cs);
        }
    }

    public class ModelObjectEnumerator
    {
        private readonly List<ModelObject> items;
        private int index = -1;
        internal ModelObjectEnumerator(IEnumerable<ModelObject> objects) { items = objects.Where(o => o != null).ToList(); }
        public ModelObject Current { get { return items[index]; } }
        public bool MoveNext() { return ++index < items.Count; }
    }

    public abstract class ModelObject
    {
        public Identifier Identifier = new Identifier();

        internal abstract void Assign(ModelObject source);
        internal virtual void TransformPoints(Matrix m) { }
        internal virtual void Loaded() { }

        internal ModelObject Copy()
        {
            var copy = (ModelObject)Activator.CreateInstance(GetType(), true);
            copy.Assign(this);
            copy.Identifier = new Identifier(Identifier.ID);
            return copy;
        }

        /// <summary>
        /// This object as the model keeps it: the stored copy, or this one in global coordinates
        /// when it was never inserted.
        /// </summary>
        internal ModelObject Global()
        {
            ModelObject stored;
            if (ModelStore.Objects.TryGetValue(Identifier.ID, out stored))
                return stored;
            ModelObject copy = Copy();
            copy.TransformPoints(ModelStore.Current.TransformationMatrixToGlobal);
            return copy;
        }

        internal void Store()
        {
            ModelObject copy = Copy();
            copy.TransformPoints(ModelStore.Current.TransformationMatrixToGlobal);
            ModelStore.Objects[Identifier.ID] = copy;
        }

        public virtual bool Insert()
        {
            Identifier = new Identifier(ModelStore.NextId++);
            Store();
            return true;
        }

        public bool Modify()
        {
            if (!ModelStore.Objects.ContainsKey(Identifier.ID))
                return false;
            Store();
            return true;
        }

        public bool Select()
        {
            ModelObject loaded = ModelStore.Load(Identifier.ID);
            if (loaded == null)
                return false;
            Assign(loaded);
            return true;
        }

        public virtual CoordinateSystem GetCoordinateSystem() { return new CoordinateSystem(); }

        internal static CoordinateSystem ToCurrent(CoordinateSystem global)
        {
            Matrix m = ModelStore.Current.TransformationMatrixToLocal;
            return new CoordinateSystem(m.Transform(global.Origin), m.TransformVector(global.AxisX), m.TransformVector(global.AxisY));
        }

        public bool SetUserProperty(string name, string value) { return SetProperty(name, value); }
        public bool SetUserProperty(string name, int value) { return SetProperty(name, value); }
        public bool SetUserProperty(string name, double value) { return SetProperty(name, value); }

        private bool SetProperty(string name, object value)
        {
            if (!ModelStore.Objects.ContainsKey(Identifier.ID))
                return false;
            if (!ModelStore.Properties.ContainsKey(Identifier.ID))
                ModelStore.Properties[Identifier.ID] = new Dictionary<string, object>();
            ModelStore.Properties[Identifier.ID][name] = value;
            return true;
        }

        /// <summary>
        /// Stand-in only: the user attributes written on the object, with their values' types.
        /// </summary>
        public Dictionary<string, object> GetUserProperties()
        {
            Dictionary<string, object> values;
            return ModelStore.Properties.TryGetValue(Identifier.ID, out values) ? new Dictionary<string, object>(values) : new Dictionary<string, object>();
        }
    }

    public class Profile { public string ProfileString = ""; }
    public class Material { public string MaterialString = ""; }
    public class NumberingSeries { public string Prefix = ""; public int StartNumber = 1; }

    public class Position
    {
        public enum PlaneEnum { MIDDLE, LEFT, RIGHT }
        public enum RotationEnum { FRONT, TOP, BACK, BELOW }
        public enum DepthEnum { MIDDLE, FRONT, BEHIND }
        public PlaneEnum Plane = PlaneEnum.MIDDLE;
        public RotationEnum Rotation = RotationEnum.FRONT;
        public DepthEnum Depth = DepthEnum.MIDDLE;
    }

    public abstract class Part : ModelObject
    {
        public Profile Profile = new Profile();
        public Material Material = new Material();
        public string Class = "", Name = "";
        public NumberingSeries PartNumber = new NumberingSeries(), AssemblyNumber = new NumberingSeries();
        public Position Position = new Position();

        internal override void Assign(ModelObject source)
        {
            var part = (Part)source;
            Profile = new Profile { ProfileString = part.Profile.ProfileString };
            Material = new Material { MaterialString = part.Material.MaterialString };
            Class = part.Class;
            Name = part.Name;
            PartNumber = new NumberingSeries { Prefix = part.PartNumber.Prefix, StartNumber = part.PartNumber.StartNumber };
            AssemblyNumber = new NumberingSeries { Prefix = part.AssemblyNumber.Prefix, StartNumber = part.AssemblyNumber.StartNumber };
            Position = new Position { Plane = part.Position.Plane, Rotation = part.Position.Rotation, Depth = part.Position.Depth };
        }

        /// <summary>
        /// Each part is inserted as the main part of an assembly of its own.
        /// </summary>
        public override bool Insert()
        {
            base.Insert();
            var assembly = new Assembly { MainPartId = Identifier.ID };
            assembly.Insert();
            return true;
        }

        public Assembly GetAssembly()
        {
            foreach (ModelObject o in ModelStore.Objects.Values)
            {
                var assembly = o as Assembly;
                if (assembly != null && assembly.MainPartId == Identifier.ID)
                    return (Assembly)ModelStore.Load(assembly.Identifier.ID);
            }
            return null;
        }

        public ModelObjectEnumerator GetBooleans()
        {
            return new ModelObjectEnumerator(ModelStore.Objects.Values.OfType<Boolean>()
                .Where(b => b.Father != null && b.Father.Identifier.ID == Identifier.ID && Identifier.ID != 0)
                .Select(b => ModelStore.Load(b.Identifier.ID)));
        }

        public Solid GetSolid() { return GetSolid(Solid.SolidCreationTypeEnum.NORMAL); }

        /// <summary>
        /// This stub ignores the creation type and builds the same solid for every value, unlike
        /// the real API, where RAW gives the part's solid without its cuts and fittings and NORMAL
        /// gives it with them.
        /// </summary>
        public Solid GetSolid(Solid.SolidCreationTypeEnum type)
        {
            return new Solid(SolidBuilder.Faces((Part)Global()), ModelStore.Current.TransformationMatrixToLocal);
        }
    }

    public class Beam : Part
    {
        public Point StartPoint = new Point(), EndPoint = new Point();

        internal override void Assign(ModelObject source)
        {
            base.Assign(source);
            StartPoint = new Point(((Beam)source).StartPoint);
            EndPoint = new Point(((Beam)source).EndPoint);
        }

        internal override void TransformPoints(Matrix m)
        {
            StartPoint = m.Transform(StartPoint);
            EndPoint = m.Transform(EndPoint);
        }

        /// <summary>
        /// Origin at StartPoint, AxisX towards EndPoint, AxisY = global Z x AxisX (global Y for a
        /// vertical part).
        /// </summary>
        internal CoordinateSystem GlobalSystem()
        {
            var x = new Vector(EndPoint - StartPoint).GetNormal();
            Vector y = Vector.Cross(new Vector(0, 0, 1), x);
            if (y.GetLength() < 1e-9)
                y = new Vector(0, 1, 0);
            return new CoordinateSystem(new Point(StartPoint), x, y.GetNormal());
        }

        public override CoordinateSystem GetCoordinateSystem() { return ToCurrent(((Beam)Global()).GlobalSystem()); }
    }

    public class Plane
    {
        public Point Origin = new Point();
        public Vector AxisX = new Vector(1, 0, 0), AxisY = new Vector(0, 1, 0);
    }

    public abstract class Boolean : ModelObject
    {
        public ModelObject Father;

        internal override void Assign(ModelObject source) { Father = ((Boolean)source).Father; }
    }

    /// <summary>
    /// A cut plane or fitting: removes from its father what lies on the side that
    /// Plane.AxisX x Plane.AxisY points to.
    /// </summary>
    public abstract class PlaneBoolean : Boolean
    {
        public Plane Plane = new Plane();

        internal override void Assign(ModelObject source)
        {
            base.Assign(source);
            Plane p = ((PlaneBoolean)source).Plane;
            Plane = new Plane { Origin = new Point(p.Origin), AxisX = new Vector(p.AxisX), AxisY = new Vector(p.AxisY) };
        }

        internal override void TransformPoints(Matrix m)
        {
            Plane = new Plane { Origin = m.Transform(Plane.Origin), AxisX = m.TransformVector(Plane.AxisX), AxisY = m.TransformVector(Plane.AxisY) };
        }

        public override CoordinateSystem GetCoordinateSystem()
        {
            Plane p = ((PlaneBoolean)Global()).Plane;
            return ToCurrent(new CoordinateSystem(p.Origin, p.AxisX, p.AxisY));
        }
    }

    public class CutPlane : PlaneBoolean { }

    public class Fitting : PlaneBoolean { }

    public class BooleanPart : Boolean
    {
        public enum BooleanTypeEnum { BOOLEAN_ADD, BOOLEAN_CUT }
        public BooleanTypeEnum Type = BooleanTypeEnum.BOOLEAN_CUT;
        public Part OperativePart;

        internal override void Assign(ModelObject source)
        {
            base.Assign(source);
            Type = ((BooleanPart)source).Type;
            OperativePart = ((BooleanPart)source).OperativePart;
        }

        internal override void Loaded()
        {
            if (OperativePart != null)
                OperativePart = (Part)ModelStore.Load(OperativePart.Identifier.ID);
        }

        /// <summary>
        /// An operative part that is not in the model yet is inserted with it.
        /// </summary>
        public override bool Insert()
        {
            if (OperativePart != null && !ModelStore.Objects.ContainsKey(OperativePart.Identifier.ID))
                OperativePart.Insert();
            return base.Insert();
        }
    }

    public class Polygon
    {
        public ArrayList Points = new ArrayList();
    }

    public class Assembly : ModelObject
    {
        internal int MainPartId;
        internal List<int> Secondaries = new List<int>(), SubAssemblies = new List<int>();

        internal override void Assign(ModelObject source)
        {
            var assembly = (Assembly)source;
            MainPartId = assembly.MainPartId;
            Secondaries = new List<int>(assembly.Secondaries);
            SubAssemblies = new List<int>(assembly.SubAssemblies);
        }

        public bool Add(ModelObject part) { Secondaries.Add(part.Identifier.ID); return true; }
        public bool Add(Assembly assembly) { SubAssemblies.Add(assembly.Identifier.ID); return true; }
        public ModelObject GetMainPart() { return ModelStore.Load(MainPartId); }
        public ArrayList GetSecondaries() { return new ArrayList(Secondaries.Select(ModelStore.Load).ToList()); }
        public ArrayList GetSubAssemblies() { return new ArrayList(SubAssemblies.Select(ModelStore.Load).ToList()); }
    }

    public class Weld : ModelObject
    {
        public ModelObject MainObject, SecondaryObject;

        internal override void Assign(ModelObject source)
        {
            MainObject = ((Weld)source).MainObject;
            SecondaryObject = ((Weld)source).SecondaryObject;
        }
    }
}
