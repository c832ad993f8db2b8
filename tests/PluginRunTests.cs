/*
 * Runs the plug-in on beams built by Host and checks the parts it makes, their user attributes and
 * how they join the beam. Settings go into PluginFormBase.CurrentValues before Run, because the
 * host fills the plug-in's data from that table when it creates the plug-in. Unless a test says
 * otherwise, each beam runs along global X from 0 to 1000 with a PL200*100 section whose height
 * lies along Z.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MibeTec;
using Tekla.Structures;
using Tekla.Structures.Dialog;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;
using Xunit;

/// <summary>
/// The plug-in created and run as the host does, on beams of the stand-in.
/// </summary>
public class PluginRunTests : Host
{
    static double Length(Beam part)
    {
        return Distance.PointToPoint(part.StartPoint, part.EndPoint);
    }

    [Fact]
    public void ObliqueCutPlaneGivesOneChamferWithMeasuredSizes()
    {
        PluginFormBase.CurrentValues["cClass"] = "7";
        PluginFormBase.CurrentValues["cProfile"] = "D20";
        PluginFormBase.CurrentValues["cComment"] = "note";
        // The plane through (900, 0, 0) with normal (1, 0, −1) removes the corner where x − z >
        // 900. Across the 200-high section it spans x from 800 to 1000, so the cut face is 200·√2
        // ≈ 283 long and 100 wide. Its middle, (900, 0, 0), is where the chamfer starts.
        Beam beam = ObliqueCut(Beam(0));

        Beam chamfer = Assert.Single(Run(beam));

        Assert.Equal("CIN_Chamfer", chamfer.Name);
        Assert.Equal("7", chamfer.Class);
        Assert.Equal("D20", chamfer.Profile.ProfileString);
        Assert.Equal(beam.Identifier.ID.ToString(), Attribute(chamfer, "M908538_5_10_0_0"));
        Assert.Equal("200", Attribute(chamfer, "M541923"));
        Assert.Equal("283", Attribute(chamfer, "M190222"));
        Assert.Equal("100", Attribute(chamfer, "M358911"));
        Assert.Equal("note", Attribute(chamfer, "asu17081"));
        Assert.Equal("1", Attribute(chamfer, Constants.internalUDAName));
        Assert.Equal(new Point(900, 0, 0), chamfer.StartPoint);
    }

    [Fact]
    public void LengthwiseCutGivesOneNarrowing()
    {
        Beam beam = Beam(0);
        // The plane z = 50 runs along the whole beam, so the cut face is 1000 by 100, and a
        // narrowing rather than a chamfer is expected.
        Cut(beam, new CutPlane(), new Point(0, 0, 50), new Vector(1, 0, 0), new Vector(0, 1, 0));

        Beam narrowing = Assert.Single(Run(beam));

        Assert.Equal("CIN_Narrowing", narrowing.Name);
        Assert.Equal("asu17083", Attribute(narrowing, "M541923"));
        Assert.Equal("1000", Attribute(narrowing, "M190222"));
        Assert.Equal("100", Attribute(narrowing, "M358911"));
    }

    [Fact]
    public void BoxNotchGivesOneNicheSizedFromTheNotch()
    {
        Beam beam = Beam(0);
        // The operative beam runs from x = 850 past the beam's end at 1000, so the notch is 150
        // long. Its 120-high section, centred on z = 100, reaches down to z = 40, which is 60
        // below the beam's top face. Its 300 width spans the beam's full 100.
        Box(beam, new Point(850, 0, 100), new Point(1100, 0, 100), "120*300");

        Beam niche = Assert.Single(Run(beam));

        Assert.Equal("CIN_Niche", niche.Name);
        Assert.Equal("150", Attribute(niche, "M541923"));
        Assert.Equal("60", Attribute(niche, "M358911"));
        Assert.Equal("100", Attribute(niche, "M190222"));
        Assert.Equal(10, Length(niche), 3);
    }

    [Fact]
    public void BooleanLeavingOneFaceIsHandledLikeACutPlane()
    {
        Beam beam = Beam(0);
        var axis = new Vector(1, 0, -1).GetNormal();
        // Only the operative's start face falls inside the beam, and it lies in the same plane as
        // the oblique cut. The 1000 by 1000 section covers the rest of the removed corner, so the
        // part made is the same chamfer.
        Box(beam, new Point(900, 0, 0), new Point(900, 0, 0) + axis * 500, "1000*1000");

        Beam chamfer = Assert.Single(Run(beam));

        Assert.Equal("CIN_Chamfer", chamfer.Name);
        Assert.Equal("200", Attribute(chamfer, "M541923"));
    }

    [Fact]
    public void FittingIsHandledLikeACutPlaneAndAStraightCutGivesNothing()
    {
        Beam fitted = Beam(0);
        Cut(fitted, new Fitting(), new Point(900, 0, 0), new Vector(1, 0, 1), new Vector(0, -1, 0));
        Beam straight = Beam(1000);
        // This cut's normal is (−1, 0, 0), square to the beam's axis, and no part is expected from
        // it.
        Cut(straight, new CutPlane(), new Point(900, 1000, 0), new Vector(0, 0, 1), new Vector(0, 1, 0));

        Assert.Equal("CIN_Chamfer", Assert.Single(Run(fitted)).Name);
        Assert.Empty(Run(straight));
    }

    [Fact]
    public void FilteredKindIsMadeOnlyOnMatchingBeams()
    {
        // The filter requires both the name A and the PL200*100 profile, so beam b, named BEAM,
        // must get nothing.
        File.WriteAllText(Path.Combine(folder, "onlyA." + L.M908538_2), "NAME A\nPROFILE PL200*100\n");
        PluginFormBase.CurrentValues["CFilter"] = "onlyA";
        // Showing the form once is part of this setup; Host empties the form's static filters list
        // before each test.
        using (var form = new CSInvestigatingcutsandnichesm034Form())
            form.Show();
        Beam a = Beam(0);
        a.Name = "A";
        // The stub matches filters against the part read back from the model, so the new name
        // counts only after Modify.
        a.Modify();
        ObliqueCut(a);
        Beam b = ObliqueCut(Beam(1000));

        Assert.Single(Run(a));
        Assert.Empty(Run(b));
    }

    [Fact]
    public void UdasAreWrittenWithTheirTypeToTheKindsTheirSelectorNames()
    {
        var values = PluginFormBase.CurrentValues;
        // Settings arrive as text: 2,5 and 2.5 are both expected back as the number 2.5, and 7 as
        // an integer. The chamfer is expected to get the UDAs whose Part selector is 0, 4 or 5,
        // but not the one with 3. The unset fifth UDA is expected as an empty value.
        values["UDA1Type"] = "1"; values["UDA1Value"] = "2,5"; values["UDA1Part"] = "0";
        values["UDA2Name"] = "count"; values["UDA2Type"] = "2"; values["UDA2Value"] = "7"; values["UDA2Part"] = "5";
        values["UDA3Name"] = "text"; values["UDA3Type"] = "0"; values["UDA3Value"] = "abc"; values["UDA3Part"] = "3";
        values["UDA4Type"] = "1"; values["UDA4Value"] = "2.5"; values["UDA4Part"] = "4";
        Beam beam = ObliqueCut(Beam(0));

        Beam chamfer = Assert.Single(Run(beam));

        Assert.Equal(2.5, Attribute(chamfer, Constants.uda1DefaultName));
        Assert.Equal(7, Attribute(chamfer, "count"));
        Assert.Null(Attribute(chamfer, "text"));
        Assert.Equal(2.5, Attribute(chamfer, Constants.uda4DefaultName));
        Assert.Equal("", Attribute(chamfer, Constants.uda5DefaultName));
    }

    [Fact]
    public void PartAddJoinsByWeldAssemblyOrSubAssembly()
    {
        var made = new List<Beam>();
        var beams = new List<Beam>();
        // Mode 0 is expected to place the made part's assembly under the beam's assembly as a
        // sub-assembly. Mode 1 is expected to add the part as a secondary of the beam's assembly,
        // and mode 2 to weld it to the beam. Exactly one weld in the model shows that modes 0 and
        // 1 weld nothing.
        for (int mode = 0; mode < 3; mode++)
        {
            PluginFormBase.CurrentValues["PartAdd"] = mode.ToString();
            beams.Add(ObliqueCut(Beam(mode * 1000)));
            made.Add(Assert.Single(Run(beams[mode])));
        }

        Assembly sub = beams[0].GetAssembly();
        Assert.Equal(made[0].GetAssembly().Identifier.ID, ((Assembly)Assert.Single(sub.GetSubAssemblies())).Identifier.ID);
        Assert.Equal(made[1].Identifier.ID, ((ModelObject)Assert.Single(beams[1].GetAssembly().GetSecondaries())).Identifier.ID);
        Weld weld = Assert.Single(AllObjects().OfType<Weld>());
        Assert.Equal(beams[2].Identifier.ID, weld.MainObject.Identifier.ID);
        Assert.Equal(made[2].Identifier.ID, weld.SecondaryObject.Identifier.ID);
    }

    [Fact]
    public void UnsetOrOutOfRangeSettingsTakeTheirDefaults()
    {
        // An empty length falls back to 10 and PartAdd 9 to the sub-assembly mode. A filter name
        // with no file means no filtering, and the unset profile becomes PL.
        PluginFormBase.CurrentValues["ChamferLength"] = "";
        PluginFormBase.CurrentValues["PartAdd"] = "9";
        PluginFormBase.CurrentValues["CFilter"] = "nosuch";
        Beam beam = ObliqueCut(Beam(0));

        Beam chamfer = Assert.Single(Run(beam));

        Assert.Equal(10, Length(chamfer), 3);
        Assert.Single(beam.GetAssembly().GetSubAssemblies());
        Assert.Equal("PL", chamfer.Profile.ProfileString);
    }

    [Fact]
    public void NoPickOrAnUnselectableObjectMakesNothing()
    {
        Beam beam = ObliqueCut(Beam(0));
        int count = AllObjects().Count;
        List<Beam> made;

        // With nothing selected, the stub's pick throws and Run returns false. An identifier
        // missing from the model must also give false, and neither run may add an object.
        Assert.False(Run(null, out made));
        var plugin = new MibeTecPlugin((StructuresData)PluginHost.CreateData(typeof(StructuresData)));
        Assert.False(plugin.Run(new List<PluginBase.InputDefinition> { new PluginBase.InputDefinition(new Identifier(999)) }));
        Assert.Equal(count, AllObjects().Count);
    }

    [Fact]
    public void RotatedBeamsAreScannedInTheirTurnedSystem()
    {
        PluginFormBase.CurrentValues["nProfile"] = "20*20";
        Beam front = Beam(0);
        Box(front, new Point(850, 0, 100), new Point(1100, 0, 100), "120*300");
        // TOP puts the 200 height along local Y, so the oblique cut crosses only the 100 along Z,
        // and the two sizes swap compared with the FRONT beam.
        Beam top = ObliqueCut(Beam(1000, "PL200*100", Position.RotationEnum.TOP));

        Solid niche = Assert.Single(Run(front)).GetSolid();
        Beam topChamfer = Assert.Single(Run(top));

        Assert.Equal(new Point(850, -5, 20), niche.MinimumPoint);
        Assert.Equal(new Point(870, 5, 40), niche.MaximumPoint);
        Assert.Equal("100", Attribute(topChamfer, "M541923"));
        Assert.Equal("200", Attribute(topChamfer, "M358911"));
    }
}
