/*
 * Checks the rules the plug-in's runs and dialog depend on, with each xUnit fact building its own
 * inputs. The facts cover settings read from unset or out-of-range data, attribute writes per cut
 * kind, cut-data defaults, polygon measuring and plane fitting, nested work planes, 2D segment
 * clipping and the dialog's combo fallback. Three static helpers feed most facts: unset data comes
 * from the plug-in host's factory, settings wrap that data together with a plug-in built from the
 * same data, and outlines wrap points into a polygon.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using cs_net_lib;
using Constants = MibeTec.Constants;
using MibeTec;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;
using Xunit;

/// <summary>
/// The rules that the plug-in's runs and the dialog rest on.
/// </summary>
public class RuleTests : Host
{
    /// <summary>
    /// The same data object goes to both the plug-in and the settings, so both read identical
    /// values.
    /// </summary>
    static Settings SettingsFor(StructuresData data)
    {
        return new Settings(new MibeTecPlugin(data), data);
    }

    /// <summary>
    /// Data comes from the plug-in host's factory rather than a constructor; fields the facts leave
    /// untouched then read back as defaults, such as chamfer length 10.
    /// </summary>
    static StructuresData UnsetData()
    {
        return (StructuresData)PluginHost.CreateData(typeof(StructuresData));
    }

    /// <summary>
    /// Points keep the given order, which the plane and distance facts rely on.
    /// </summary>
    static Polygon Outline(params Point[] points)
    {
        return new Polygon { Points = new ArrayList(points) };
    }

    [Fact]
    public void Settings_GiveDefaultsToUnsetValuesAndZeroToOutOfRangeModes()
    {
        StructuresData data = UnsetData();
        data.notchLength = 5;
        data.partAdd = 3;
        // Chamfer dimension 3 and second attribute type -1 read back as 0, while partAdd 3 and
        // UDA1Type 3 are kept.
        data.chamfDimens = 3;
        data.UDA1Type = 3;
        data.UDA2Type = -1;
        // Part 7 is kept but part 8 reads as 0.
        data.UDA1Part = 7;
        data.UDA2Part = 8;
        data.heightUDA = "h";

        Settings settings = SettingsFor(data);

        Assert.Equal(10, settings.ChamferLength);
        Assert.Equal(5, settings.NotchLength);
        Assert.Equal(3, settings.PartAddMode);
        Assert.Equal(0, settings.ChamferDimensionMode);
        // The third type and part are never set here and read 0.
        Assert.Equal(new[] { 3, 0, 0 }, new[] { settings.Uda1Type, settings.Uda2Type, settings.Uda3Type });
        Assert.Equal(new[] { 7, 0, 0 }, new[] { settings.Uda1Part, settings.Uda2Part, settings.Uda3Part });
        // With no identity attribute set, the settings return this stored name.
        Assert.Equal(L.M908538_5_10_0_0, settings.IdAttribute);
        Assert.Equal("h", settings.HeightAttribute);
        Assert.True(settings.IsValid);
    }

    [Fact]
    public void Settings_KeepOnlyFilterNamesOfListedFilesAndSelectTheFirstInput()
    {
        // Writes a filter file named Beams into the base class's folder, so only "Beams" is a
        // listed filter name.
        File.WriteAllText(Path.Combine(folder, "Beams." + L.M908538_2), "NAME A");
        StructuresData data = UnsetData();
        data.cFilter = "Beams";
        // "beams" differs from the file name only in case and is not kept; like the unset narrow
        // notch filter, it reads back as the default name.
        data.nFilter = "beams";
        Beam beam = Beam(0);

        Settings settings = SettingsFor(data);
        settings.SelectInputObject(new List<PluginBase.InputDefinition> { new PluginBase.InputDefinition(beam.Identifier) });

        Assert.Equal("Beams", settings.ComponentFilter);
        Assert.Equal(L.M908538_3, settings.NotchFilter);
        Assert.Equal(L.M908538_3, settings.NarrowNotchFilter);
        Assert.Equal(beam.Identifier.ID, settings.SelectedObject.Identifier.ID);
        // With no input object, the settings are no longer valid.
        settings.SelectInputObject(null);
        Assert.False(settings.IsValid);
    }

    [Fact]
    public void WriteUDA_WritesOnlyToTheKindsItsSelectorNames()
    {
        // Each expected string has one digit per kind, in chamfer, notch, narrowing order.
        var kinds = new[] { Constants.partTypes.CHAMFER, Constants.partTypes.NOTCH, Constants.partTypes.NARROWING };
        var expected = new Dictionary<Constants.extraUDATypes, string>
        {
            { Constants.extraUDATypes.ALL, "111" }, { Constants.extraUDATypes.CHAMFER, "100" },
            { Constants.extraUDATypes.NOTCH, "010" }, { Constants.extraUDATypes.NARROWING, "001" },
            { Constants.extraUDATypes.CHAMFER_NOTCH, "110" }, { Constants.extraUDATypes.CHAMFER_NARROWING, "101" },
            { Constants.extraUDATypes.NOTCH_NARROWING, "011" }, { (Constants.extraUDATypes)7, "000" },
        };
        foreach (var selector in expected)
        {
            string written = "";
            foreach (Constants.partTypes kind in kinds)
            {
                // Each kind gets a fresh part, so one write cannot show up in the next check.
                Beam part = Beam(0);
                new Data.UDA("", Constants.stringType, "v", "name", selector.Key).WriteUDA(part, kind);
                written += Attribute(part, "name") == null ? "0" : "1";
            }
            Assert.Equal(selector.Value, written);
        }
    }

    [Fact]
    public void WriteUDA_ParsesByTypeAndStoresZeroForUnreadableNumbers()
    {
        Beam part = Beam(0);
        // An int that fails to parse stores 0.
        new Data.UDA("i", Constants.intType, "x", "", Constants.extraUDATypes.ALL).WriteUDA(part, Constants.partTypes.NOTCH);
        // "1,25" is read as 1.25, so a comma is accepted as the decimal mark.
        new Data.UDA("d", Constants.doubleType, "1,25", "", Constants.extraUDATypes.ALL).WriteUDA(part, Constants.partTypes.NOTCH);
        new Data.UDA("e", Constants.doubleType, "abc", "", Constants.extraUDATypes.ALL).WriteUDA(part, Constants.partTypes.NOTCH);
        // Type 3 is neither int nor double, and the text is stored unchanged.
        new Data.UDA("t", 3, "12", "", Constants.extraUDATypes.ALL).WriteUDA(part, Constants.partTypes.NOTCH);

        Assert.Equal(0, Attribute(part, "i"));
        Assert.Equal(1.25, Attribute(part, "d"));
        Assert.Equal(0.0, Attribute(part, "e"));
        Assert.Equal("12", Attribute(part, "t"));
    }

    [Fact]
    public void CreatingCutData_EmptyTextsFallBackToTheKindsDefaults()
    {
        // Empty texts take the kind's defaults; the chamfer's -1 dimension mode reads 0, while the
        // notch keeps its 2.
        var chamfer = new Data.CreatingCutData("", "", "", "", 5, "", 3, "", 4, "", "f", -1, Data.CreatingCutData.TypeData.Chamfer);
        var notch = new Data.CreatingCutData("", "", "", "", 5, "", 3, "", 4, "", "f", 2, Data.CreatingCutData.TypeData.Notch);
        // Non-empty texts are kept: name, class, profile and material come first, then prefix,
        // prefixA and comment, with start numbers 3 and 4.
        var narrowing = new Data.CreatingCutData("N", "2", "D20", "S355", 5, "P", 3, "A", 4, "c", "f", 2, Data.CreatingCutData.TypeData.Narrowing);
        // TypeData 9 is no known kind and still gets the narrowing name.
        var other = new Data.CreatingCutData("", "", "", "", 5, "", 3, "", 4, "", "f", 2, (Data.CreatingCutData.TypeData)9);

        Assert.Equal(new[] { "CIN_Chamfer", "0", "PL", "MATERIAL" }, new[] { chamfer.name, chamfer.classValue, chamfer.profile, chamfer.material });
        Assert.Equal(0, chamfer.chamferDimensions);
        Assert.Equal(new[] { 3, 4 }, new[] { chamfer.startNumber, chamfer.startNumberA });
        Assert.Equal("CIN_Niche", notch.name);
        Assert.Equal(2, notch.chamferDimensions);
        Assert.Equal(new[] { "N", "2", "D20", "S355", "P", "A", "c" },
            new[] { narrowing.name, narrowing.classValue, narrowing.profile, narrowing.material, narrowing.prefix, narrowing.prefixA, narrowing.comment });
        Assert.Equal("CIN_Narrowing", other.name);
    }

    [Fact]
    public void ScanedPolygon_MeasuresATiltedRectangleAndSwapsWhenGlobalXLiesAlongLocalY()
    {
        var origin = new Point(100, 50, 20);
        // (0.866, 0, 0.5) is close to a unit vector at 30 degrees from X in the XZ plane, so 400
        // along it gives an edge about 400 long.
        var tilted = new Vector(0.866, 0, 0.5);
        var across = new Vector(0, 1, 0);
        Polygon alongX = Outline(origin + tilted * 400, origin, origin + across * 200, origin + tilted * 400 + across * 200);
        // alongY puts its long side on global Y, so its width and height come back swapped as 200
        // and 400.
        Polygon alongY = Outline(origin + across * 400, origin, origin + tilted * 200, origin + across * 400 + tilted * 200);
        var setPlane = new SetPlane(new Model());
        setPlane.AddPolygons(new[] { alongX, alongY });

        var first = new ScanedPolygon(alongX, setPlane, false);
        var second = new ScanedPolygon(alongY, setPlane, false);

        // The 0.01 tolerance absorbs the error from 0.866 not being exactly unit length.
        Assert.Equal(new[] { 400.0, 200.0 }, new[] { first.width, first.height }, new Tolerance());
        Assert.Equal(new[] { 200.0, 400.0 }, new[] { second.width, second.height }, new Tolerance());
        // The plane point is the rectangle's centre, origin plus half of each edge: (100+173.2,
        // 50+100, 20+100).
        Assert.Equal(origin + tilted * 200 + across * 100, first.planePoint);
    }

    [Fact]
    public void PlaneFromPolygon_TakesTheFirstSquareCornerAndNeedsThreePoints()
    {
        // Both (0,0) and (0,50) are right-angled corners.
        Polygon trapezoid = Outline(new Point(0, 0), new Point(100, 0), new Point(60, 50), new Point(0, 50));

        var plane = new PlaneFromPolygon(trapezoid);

        // The plane is built at (0,50), with x along the edge to (60,50) and y back to (0,0).
        Assert.Equal(new Point(0, 50), plane.origin);
        Assert.Equal(new Point(60, 0), plane.xVector);
        Assert.Equal(new Point(0, -50), plane.yVector);
        // Two points cannot fix a plane, so plane stays null.
        Assert.Null(new PlaneFromPolygon(Outline(new Point(), new Point(1, 0))).plane);
    }

    [Fact]
    public void PolygonEdgeDistance_TakesTheFarthestFreePointsAndTheLongerSpan()
    {
        Point p1 = new Point(0, 0), p2 = new Point(100, 0);
        Polygon big = Outline(new Point(0, 0), new Point(100, 0), new Point(100, 150), new Point(0, 120));
        // Both polygons share the edge p1-p2. Their farthest free points are (100,150) in big, at
        // distance 150, and (100,0,60) in small, at distance 60.
        Polygon small = Outline(new Point(0, 0), new Point(100, 0), new Point(100, 0, 60), new Point(0, 0, 40));

        var distance = new PolygonEdgeDistance(big, small, p1, p2, new List<Polygon>());

        Assert.Equal(150, distance.FirstPolygonMinDistance, 6);
        Assert.Equal(60, distance.SecondPolygonMinDistance, 6);
        // This equals the length of small's free edge from (100,0,60) to (0,0,40), about 102.0.
        Assert.Equal(System.Math.Sqrt(100 * 100 + 20 * 20), distance.MinSpanLength, 6);
    }

    [Fact]
    public void SetPlane_MovesRegisteredPointsInPlaceAndNests()
    {
        var model = new Model();
        var outer = new SetPlane(model);
        var inner = new SetPlane(model);
        Point origin = new Point(10, 0, 0), kept = new Point(10, 20, 0);
        // These points are registered before Begin, so Begin moves them into the plane and End
        // restores them.
        outer.AddPoints(new[] { origin, kept });

        // Local X runs along global Y and local Y along global -X, so kept (10,20,0) becomes
        // (20,0,0).
        outer.Begin(new CoordinateSystem(origin, new Vector(0, 1, 0), new Vector(-1, 0, 0)));
        Point added = new Point(5, 0, 0);
        // A point added while the plane is active counts as local and is converted to global at
        // End: (5,0,0) becomes (10,5,0).
        outer.AddPoints(new[] { added });
        // The inner origin is given in outer local coordinates, so it lands at global (10,0,10);
        // the inner plane moves only its own points, so kept stays (20,0,0).
        inner.Begin(new CoordinateSystem(new Point(0, 0, 10), new Vector(1, 0, 0), new Vector(0, 1, 0)));
        Point innerOrigin = model.GetWorkPlaneHandler().GetCurrentTransformationPlane().TransformationMatrixToGlobal.Transform(new Point());
        Point keptInside = new Point(kept);
        // End runs inner first, the reverse of the Begin order; afterwards the work plane is
        // global again.
        inner.End();
        outer.End();

        Assert.Equal(new Point(20, 0, 0), keptInside);
        Assert.Equal(new Point(10, 0, 10), innerOrigin);
        Assert.Equal(new Point(10, 20, 0), kept);
        Assert.Equal(new Point(10, 5, 0), added);
        Assert.Equal(new Point(0, 0, 0), model.GetWorkPlaneHandler().GetCurrentTransformationPlane().TransformationMatrixToGlobal.Transform(new Point()));
    }

    [Fact]
    public void Geo_CutsASegmentIntoThePiecesInsideAPolygon()
    {
        // A U shape 300 wide and 100 high, with a notch from x 100 to 200 down to y 50.
        Polygon u = Outline(new Point(0, 0), new Point(300, 0), new Point(300, 100), new Point(200, 100), new Point(200, 50), new Point(100, 50), new Point(100, 100), new Point(0, 100));

        // At y 75 the line crosses both arms, giving 0 to 100 and 200 to 300; the pieces outside
        // the shape and inside the notch are dropped.
        var pieces = Geo.CutLineByPolygon2D(new LineSegment(new Point(-50, 75), new Point(350, 75)), u, true, false);

        Assert.Equal(2, pieces.Count);
        Assert.Equal(100, pieces[0].Length(), 6);
        Assert.Equal(new Point(200, 75), pieces[1].Point1);
        Assert.Empty(Geo.CutLineByPolygon2D(new LineSegment(new Point(-50, 200), new Point(350, 200)), u, true, false));
        // (150,50) lies on the notch floor, and the third argument decides whether points on an
        // edge count as inside.
        Assert.True(Geo.IsPointInsidePolygon2D(u, new Point(150, 50), true));
        Assert.False(Geo.IsPointInsidePolygon2D(u, new Point(150, 50), false));
        // (150,75) sits in the notch, outside the shape.
        Assert.False(Geo.IsPointInsidePolygon2D(u, new Point(150, 75), true));
        // The returned vector is perpendicular to the first argument.
        Assert.Equal(0, Vector.Dot(Geo.GetNormalVectorInPlane(new Vector(1, 2, 0), new Vector(100, 100, 100)), new Vector(1, 2, 0)), 9);
    }

    [Fact]
    public void SelectComboItem_FallsBackToNotUsedAndElseKeepsTheSelection()
    {
        // SelectComboItem is private, so it is reached through reflection.
        var select = typeof(CSInvestigatingcutsandnichesm034Form).GetMethod("SelectComboItem", BindingFlags.NonPublic | BindingFlags.Instance);
        using (var form = new CSInvestigatingcutsandnichesm034Form())
        {
            var withNotUsed = new ComboBox();
            withNotUsed.Items.AddRange(new object[] { "a", "NotUsed" });
            var without = new ComboBox();
            without.Items.AddRange(new object[] { "a", "b" });
            without.SelectedIndex = 1;

            // "gone" is in neither list: the first box falls back to its NotUsed item, and the
            // second, which has none, keeps index 1.
            select.Invoke(form, new object[] { withNotUsed, "gone" });
            select.Invoke(form, new object[] { without, "gone" });

            Assert.Equal("NotUsed", withNotUsed.SelectedItem);
            Assert.Equal("b", without.SelectedItem);
        }
    }

    /// <summary>
    /// Compares doubles within 0.01; the constant hash sends every pair through Equals.
    /// </summary>
    class Tolerance : IEqualityComparer<double>
    {
        public bool Equals(double a, double b) { return System.Math.Abs(a - b) < 0.01; }
        public int GetHashCode(double a) { return 0; }
    }
}
