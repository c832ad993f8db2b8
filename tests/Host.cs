using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MibeTec;
using Tekla.Structures.Dialog;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Plugins;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the host: an empty model in a fresh model folder, beams with their cuts, and runs of the
/// plug-in through the stand-in's host class.
/// </summary>
public abstract class Host : IDisposable
{
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "mibetec-" + Guid.NewGuid().ToString("N"));
    private readonly string previousFolder = Environment.CurrentDirectory;

    protected Host()
    {
        Directory.CreateDirectory(Path.Combine(folder, "attributes"));
        Environment.CurrentDirectory = folder;
        Model.Clear();
        PluginFormBase.CurrentValues.Clear();
        CSInvestigatingcutsandnichesm034Form.filters = new List<string>();
    }

    public void Dispose()
    {
        Environment.CurrentDirectory = previousFolder;
        Directory.Delete(folder, true);
    }

    protected static Beam Beam(double y, string profile = "PL200*100", Position.RotationEnum rotation = Position.RotationEnum.FRONT)
    {
        var beam = new Beam { StartPoint = new Point(0, y, 0), EndPoint = new Point(1000, y, 0), Name = "BEAM" };
        beam.Profile.ProfileString = profile;
        beam.Position.Rotation = rotation;
        beam.Insert();
        return beam;
    }

    protected static void Cut(Beam beam, PlaneBoolean cut, Point origin, Vector axisX, Vector axisY)
    {
        cut.Father = beam;
        cut.Plane = new Plane { Origin = origin, AxisX = axisX, AxisY = axisY };
        cut.Insert();
    }

    /// <summary>
    /// The oblique end cut: a plane through x = 900 turned 45 degrees about the global Y axis.
    /// </summary>
    protected static Beam ObliqueCut(Beam beam)
    {
        Cut(beam, new CutPlane(), new Point(900, beam.StartPoint.Y, 0), new Vector(1, 0, 1), new Vector(0, -1, 0));
        return beam;
    }

    protected static void Box(Beam beam, Point start, Point end, string profile)
    {
        var operative = new Beam { StartPoint = start, EndPoint = end };
        operative.Profile.ProfileString = profile;
        new BooleanPart { Father = beam, OperativePart = operative }.Insert();
    }

    /// <summary>
    /// Picks the beam (or nothing), runs the plug-in with the current values and returns the run's
    /// result with the parts it made.
    /// </summary>
    protected static bool Run(ModelObject picked, out List<Beam> made)
    {
        new ModelObjectSelector().Select(picked == null ? new ArrayList() : new ArrayList { picked });
        int before = AllObjects().Count;
        bool result = PluginHost.Run(typeof(MibeTecPlugin));
        made = AllObjects().Skip(before).OfType<Beam>().ToList();
        return result;
    }

    protected static List<Beam> Run(ModelObject picked)
    {
        List<Beam> made;
        Assert.True(Run(picked, out made));
        return made;
    }

    protected static List<ModelObject> AllObjects()
    {
        var result = new List<ModelObject>();
        var all = new Model().GetAllObjects();
        while (all.MoveNext())
            result.Add(all.Current);
        return result;
    }

    protected static object Attribute(ModelObject part, string name)
    {
        object value;
        return part.GetUserProperties().TryGetValue(name, out value) ? value : null;
    }
}
