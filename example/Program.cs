using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using cs_net_lib;
using MibeTec;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Plugins;

/// <summary>
/// Plays the host's part: loads a small model file into the stand-in model, shows the plug-in's
/// dialog, then picks each beam, runs the plug-in with the dialog's values and prints the parts it
/// made. "--message TEXT" shows the library's message dialog instead.
/// </summary>
static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length == 2 && args[0] == "--message")
        {
            var dialog = new MessageBoxDialog { MessageText = args[1] };
            dialog.ShowDialog();
            Console.WriteLine("CheckShow: " + dialog.CheckShow);
            return 0;
        }
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: Example.exe MODELFILE | --message TEXT");
            return 2;
        }
        List<Beam> beams = Load(File.ReadAllLines(args[0]), Console.Error);
        Application.Run(new CSInvestigatingcutsandnichesm034Form());
        foreach (Beam beam in beams)
        {
            int before = AllObjects().Max(o => o.Identifier.ID) + 1;
            new ModelObjectSelector().Select(new ArrayList { beam });
            Console.WriteLine("beam {0} {1}: run {2}", beam.Identifier.ID, beam.Name, PluginHost.Run(typeof(MibeTecPlugin)) ? "done" : "failed");
            Print(before, Console.Out);
        }
        return 0;
    }

    /// <summary>
    /// One object a line: "beam NAME x1 y1 z1 x2 y2 z2 PROFILE [ROTATION]", then on the last beam
    /// "cut|fitting ox oy oz ax ay az bx by bz" (origin, AxisX, AxisY) or
    /// "boolean x1 y1 z1 x2 y2 z2 PROFILE" (the operative part). '#' starts a comment.
    /// </summary>
    public static List<Beam> Load(string[] lines, TextWriter errors)
    {
        var beams = new List<Beam>();
        for (int i = 0; i < lines.Length; i++)
        {
            string[] w = lines[i].Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
                continue;
            try
            {
                if (w[0] == "beam")
                {
                    var beam = new Beam { Name = w[1], StartPoint = P(w, 2), EndPoint = P(w, 5) };
                    beam.Profile.ProfileString = w[8];
                    if (w.Length > 9)
                        beam.Position.Rotation = (Position.RotationEnum)Enum.Parse(typeof(Position.RotationEnum), w[9], true);
                    beam.Insert();
                    beams.Add(beam);
                }
                else if (w[0] == "cut" || w[0] == "fitting")
                {
                    PlaneBoolean cut = w[0] == "cut" ? (PlaneBoolean)new CutPlane() : new Fitting();
                    cut.Father = beams.Last();
                    cut.Plane = new Plane { Origin = P(w, 1), AxisX = new Vector(P(w, 4)), AxisY = new Vector(P(w, 7)) };
                    cut.Insert();
                }
                else if (w[0] == "boolean")
                {
                    var operative = new Beam { StartPoint = P(w, 1), EndPoint = P(w, 4) };
                    operative.Profile.ProfileString = w[7];
                    new BooleanPart { Father = beams.Last(), OperativePart = operative }.Insert();
                }
                else
                    throw new FormatException();
            }
            catch (Exception)
            {
                errors.WriteLine("line {0}: cannot read \"{1}\"", i + 1, lines[i]);
            }
        }
        return beams;
    }

    static Point P(string[] w, int at)
    {
        Func<int, double> d = k => double.Parse(w[at + k], CultureInfo.InvariantCulture);
        return new Point(d(0), d(1), d(2));
    }

    static List<ModelObject> AllObjects()
    {
        var objects = new List<ModelObject>();
        var all = new Model().GetAllObjects();
        while (all.MoveNext())
            objects.Add(all.Current);
        return objects;
    }

    /// <summary>
    /// Every part made from the identifier "from" on: name, profile, points, how it is joined and
    /// its user attributes.
    /// </summary>
    public static void Print(int from, TextWriter output)
    {
        List<ModelObject> objects = AllObjects();
        foreach (Beam part in objects.OfType<Beam>().Where(b => b.Identifier.ID >= from))
        {
            output.WriteLine("  {0} {1} {2} -> {3}", part.Name, part.Profile.ProfileString, part.StartPoint, part.EndPoint);
            output.WriteLine("    joined: " + Joined(part, objects));
            foreach (var attribute in part.GetUserProperties().OrderBy(a => a.Key, StringComparer.Ordinal))
                output.WriteLine("    {0} = {1} ({2})", attribute.Key, Convert.ToString(attribute.Value, CultureInfo.InvariantCulture), attribute.Value.GetType().Name);
        }
    }

    static string Joined(Part part, List<ModelObject> objects)
    {
        foreach (Weld weld in objects.OfType<Weld>().Where(w => w.SecondaryObject.Identifier.ID == part.Identifier.ID))
            return "welded to part " + weld.MainObject.Identifier.ID;
        int own = part.GetAssembly().Identifier.ID;
        foreach (Assembly assembly in objects.OfType<Assembly>())
        {
            if (assembly.GetSecondaries().Cast<ModelObject>().Any(p => p.Identifier.ID == part.Identifier.ID))
                return "in the assembly of part " + assembly.GetMainPart().Identifier.ID;
            if (assembly.GetSubAssemblies().Cast<ModelObject>().Any(a => a.Identifier.ID == own))
                return "sub-assembly of part " + assembly.GetMainPart().Identifier.ID;
        }
        return "not joined";
    }
}
