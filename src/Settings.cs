/*
 * Loads the plugin's settings from a StructuresData instance into public fields, then replaces
 * unset or out-of-range values with fallbacks before anything reads them. The constructor keeps
 * the plugin, creates a Model handle and runs the copy-and-normalize pass, so the fields are ready
 * once construction returns. SelectInputObject is called separately afterwards to resolve the
 * first plugin input into SelectedObject. IsValid starts true and can only be cleared, by that
 * call, when no object can be resolved. Filter names are checked against the property files found
 * in the standard property directories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Plugins;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Dialog.UIControls;
using MibeTec;
using T3D = Tekla.Structures.Geometry3d;


/// <summary>
/// Fields form three groups of eleven part settings each (component, notch, narrow notch), a few
/// general options, and fifteen UDA slots that each carry a name, a type, a value and a part
/// selector.
/// </summary>
class Settings
{
    Model model;
    bool found = true;
    /// <summary>
    /// Input list from the most recent SelectInputObject call, kept as passed, including null.
    /// </summary>
    List<PluginBase.InputDefinition> inputs;
    MibeTecPlugin plugin;
    ModelObject selObj;
    public string ComponentName;
    public string ComponentClass;
    public string ComponentProfile;
    public string ComponentMaterial;
    public double ChamferLength;
    public string ComponentPrefix;
    public int ComponentStartNumber;
    public string ComponentAssemblyPrefix;
    public int ComponentAssemblyStartNumber;
    public string ComponentComment;
    public string ComponentFilter;
    public string NotchName;
    public string NotchClass;
    public string NotchProfile;
    public string NotchMaterial;
    public double NotchLength;
    public string NotchPrefix;
    public int NotchStartNumber;
    public string NotchAssemblyPrefix;
    public int NotchAssemblyStartNumber;
    public string NotchComment;
    public string NotchFilter;
    public string NarrowNotchName;
    public string NarrowNotchClass;
    public string NarrowNotchProfile;
    public string NarrowNotchMaterial;
    public double NarrowNotchLength;
    public string NarrowNotchPrefix;
    public int NarrowNotchStartNumber;
    public string NarrowNotchAssemblyPrefix;
    public int NarrowNotchAssemblyStartNumber;
    public string NarrowNotchComment;
    public string NarrowNotchFilter;
    public int PartAddMode;
    public string IdAttribute;
    public string HeightAttribute;
    public string WidthAttribute;
    public string LengthAttribute;
    public int ChamferDimensionMode;
    public string Uda1Name;
    public int Uda1Type;
    public string Uda1Value;
    public int Uda1Part;
    public string Uda2Name;
    public int Uda2Type;
    public string Uda2Value;
    public int Uda2Part;
    public string Uda3Name;
    public int Uda3Type;
    public string Uda3Value;
    public int Uda3Part;
    public string Uda4Name;
    public int Uda4Type;
    public string Uda4Value;
    public int Uda4Part;
    public string Uda5Name;
    public int Uda5Type;
    public string Uda5Value;
    public int Uda5Part;
    public string Uda6Name;
    public int Uda6Type;
    public string Uda6Value;
    public int Uda6Part;
    public string Uda7Name;
    public int Uda7Type;
    public string Uda7Value;
    public int Uda7Part;
    public string Uda8Name;
    public int Uda8Type;
    public string Uda8Value;
    public int Uda8Part;
    public string Uda9Name;
    public int Uda9Type;
    public string Uda9Value;
    public int Uda9Part;
    public string Uda10Name;
    public int Uda10Type;
    public string Uda10Value;
    public int Uda10Part;
    public string Uda11Name;
    public int Uda11Type;
    public string Uda11Value;
    public int Uda11Part;
    public string Uda12Name;
    public int Uda12Type;
    public string Uda12Value;
    public int Uda12Part;
    public string Uda13Name;
    public int Uda13Type;
    public string Uda13Value;
    public int Uda13Part;
    public string Uda14Name;
    public int Uda14Type;
    public string Uda14Value;
    public int Uda14Part;
    public string Uda15Name;
    public int Uda15Type;
    public string Uda15Value;
    public int Uda15Part;
    public Model Model
    {
        get { return this.model; }
        protected set { this.model = value; }
    }
    /// <summary>
    /// Backed by found, which is true after construction; nothing shown sets it back to true, so
    /// one failed selection leaves this false for the rest of the instance's life.
    /// </summary>
    public bool IsValid
    {
        get { return this.found; }
        protected set { this.found = value; }
    }
    public ModelObject SelectedObject
    {
        get { return this.selObj; }
        protected set { this.selObj = value; }
    }
    /// <summary>
    /// The plugin is stored before GetDefaultPropertiesForUi runs because that method and
    /// CheckValidValue call plugin.IsDefaultValue; with the order reversed they would dereference a
    /// null plugin.
    /// </summary>
    public Settings(MibeTecPlugin plugin, StructuresData structuresData)
    {
        found = true;
        this.plugin = plugin;
        model = new Model();
        GetDefaultPropertiesForUi(structuresData);
    }

    /// <summary>
    /// Resolves only inputs[0] to a model object and records success in IsValid; further inputs are
    /// ignored.
    /// </summary>
    public void SelectInputObject(List<PluginBase.InputDefinition> inputs)
    {
        try
        {
            this.inputs = inputs;
            if (inputs != null && inputs.Count != 0)
            {
                // If the input is not an Identifier, the as-cast passes null to SelectModelObject,
                // and the outcome then shows up either as a null SelectedObject or as an exception
                // caught below.
                SelectedObject = model.SelectModelObject(inputs[0].GetInput() as Identifier);
            }
            else
            {
                found = false;
            }
            // Covers both failure paths: an empty or null input list leaves SelectedObject at its
            // earlier value (null on a fresh instance), and a lookup that finds nothing returns
            // null.
            if (SelectedObject == null)
            {
                found = false;
            }
        }
        catch
        {
            // Any exception from the lookup is swallowed and reported only through IsValid.
            found = false;
        }
    }

    /// <summary>
    /// Runs in two passes: first a straight copy of every StructuresData field, then normalization.
    /// The second pass must come after the first because each check reads the value just copied.
    /// </summary>
    private void GetDefaultPropertiesForUi(StructuresData structuresData)
    {
        ComponentName = structuresData.cName;
        ComponentClass = structuresData.cClass;
        ComponentProfile = structuresData.cProfile;
        ComponentMaterial = structuresData.cMaterial;
        ChamferLength = structuresData.chamferLength;
        ComponentPrefix = structuresData.cPrefix;
        ComponentStartNumber = structuresData.cStartNumber;
        ComponentAssemblyPrefix = structuresData.cAPrefix;
        ComponentAssemblyStartNumber = structuresData.cAStartNumber;
        ComponentComment = structuresData.cComment;
        ComponentFilter = structuresData.cFilter;
        NotchName = structuresData.nName;
        NotchClass = structuresData.nClass;
        NotchProfile = structuresData.nProfile;
        NotchMaterial = structuresData.nMaterial;
        NotchLength = structuresData.notchLength;
        NotchPrefix = structuresData.nPrefix;
        NotchStartNumber = structuresData.nStartNumber;
        NotchAssemblyPrefix = structuresData.nAPrefix;
        NotchAssemblyStartNumber = structuresData.nAStartNumber;
        NotchComment = structuresData.nComment;
        NotchFilter = structuresData.nFilter;
        NarrowNotchName = structuresData.narName;
        NarrowNotchClass = structuresData.narClass;
        NarrowNotchProfile = structuresData.narProfile;
        NarrowNotchMaterial = structuresData.narMaterial;
        NarrowNotchLength = structuresData.narLength;
        NarrowNotchPrefix = structuresData.narPrefix;
        NarrowNotchStartNumber = structuresData.narStartNum;
        NarrowNotchAssemblyPrefix = structuresData.narAPrefix;
        NarrowNotchAssemblyStartNumber = structuresData.narAStartNum;
        NarrowNotchComment = structuresData.narComment;
        NarrowNotchFilter = structuresData.narFilter;
        PartAddMode = structuresData.partAdd;
        IdAttribute = structuresData.idUDA;
        HeightAttribute = structuresData.heightUDA;
        WidthAttribute = structuresData.widthUDA;
        LengthAttribute = structuresData.lengthUDA;
        ChamferDimensionMode = structuresData.chamfDimens;
        Uda1Name = structuresData.UDA1Name;
        Uda1Type = structuresData.UDA1Type;
        Uda1Value = structuresData.UDA1Value;
        Uda1Part = structuresData.UDA1Part;
        Uda2Name = structuresData.UDA2Name;
        Uda2Type = structuresData.UDA2Type;
        Uda2Value = structuresData.UDA2Value;
        Uda2Part = structuresData.UDA2Part;
        Uda3Name = structuresData.UDA3Name;
        Uda3Type = structuresData.UDA3Type;
        Uda3Value = structuresData.UDA3Value;
        Uda3Part = structuresData.UDA3Part;
        Uda4Name = structuresData.UDA4Name;
        Uda4Type = structuresData.UDA4Type;
        Uda4Value = structuresData.UDA4Value;
        Uda4Part = structuresData.UDA4Part;
        Uda5Name = structuresData.UDA5Name;
        Uda5Type = structuresData.UDA5Type;
        Uda5Value = structuresData.UDA5Value;
        Uda5Part = structuresData.UDA5Part;
        Uda6Name = structuresData.UDA6Name;
        Uda6Type = structuresData.UDA6Type;
        Uda6Value = structuresData.UDA6Value;
        Uda6Part = structuresData.UDA6Part;
        Uda7Name = structuresData.UDA7Name;
        Uda7Type = structuresData.UDA7Type;
        Uda7Value = structuresData.UDA7Value;
        Uda7Part = structuresData.UDA7Part;
        Uda8Name = structuresData.UDA8Name;
        Uda8Type = structuresData.UDA8Type;
        Uda8Value = structuresData.UDA8Value;
        Uda8Part = structuresData.UDA8Part;
        Uda9Name = structuresData.UDA9Name;
        Uda9Type = structuresData.UDA9Type;
        Uda9Value = structuresData.UDA9Value;
        Uda9Part = structuresData.UDA9Part;
        Uda10Name = structuresData.UDA10Name;
        Uda10Type = structuresData.UDA10Type;
        Uda10Value = structuresData.UDA10Value;
        Uda10Part = structuresData.UDA10Part;
        Uda11Name = structuresData.UDA11Name;
        Uda11Type = structuresData.UDA11Type;
        Uda11Value = structuresData.UDA11Value;
        Uda11Part = structuresData.UDA11Part;
        Uda12Name = structuresData.UDA12Name;
        Uda12Type = structuresData.UDA12Type;
        Uda12Value = structuresData.UDA12Value;
        Uda12Part = structuresData.UDA12Part;
        Uda13Name = structuresData.UDA13Name;
        Uda13Type = structuresData.UDA13Type;
        Uda13Value = structuresData.UDA13Value;
        Uda13Part = structuresData.UDA13Part;
        Uda14Name = structuresData.UDA14Name;
        Uda14Type = structuresData.UDA14Type;
        Uda14Value = structuresData.UDA14Value;
        Uda14Part = structuresData.UDA14Part;
        Uda15Name = structuresData.UDA15Name;
        Uda15Type = structuresData.UDA15Type;
        Uda15Value = structuresData.UDA15Value;
        Uda15Part = structuresData.UDA15Part;
        // Lengths that IsDefaultValue reports as unset fall back to 10; any other value, including
        // zero or a negative value, is kept as is.
        if (plugin.IsDefaultValue(ChamferLength)) { ChamferLength = 10; };
        if (plugin.IsDefaultValue(NotchLength)) { NotchLength = 10; };
        if (plugin.IsDefaultValue(NarrowNotchLength)) { NarrowNotchLength = 10; };
        // Mode fields are clamped to their valid option range, 0 to 3 here and 0 to 2 for
        // ChamferDimensionMode; anything outside becomes option 0.
        PartAddMode = CheckValidValue(PartAddMode, 3);
        // Attribute names that are still unset take fixed names from L.
        if (plugin.IsDefaultValue(IdAttribute)) { IdAttribute = L.M908538_5_10_0_0; };
        if (plugin.IsDefaultValue(HeightAttribute)) { HeightAttribute = L.M358911; };
        if (plugin.IsDefaultValue(WidthAttribute)) { WidthAttribute = L.M190222; };
        if (plugin.IsDefaultValue(LengthAttribute)) { LengthAttribute = L.M541923; };
        ChamferDimensionMode = CheckValidValue(ChamferDimensionMode, 2);
        // Each UDA type must lie in 0..3. For example, a stored 5 becomes 0 and a stored 2 stays
        // 2.
        Uda1Type = CheckValidValue(Uda1Type, 3);
        Uda2Type = CheckValidValue(Uda2Type, 3);
        Uda3Type = CheckValidValue(Uda3Type, 3);
        Uda4Type = CheckValidValue(Uda4Type, 3);
        Uda5Type = CheckValidValue(Uda5Type, 3);
        Uda6Type = CheckValidValue(Uda6Type, 3);
        Uda7Type = CheckValidValue(Uda7Type, 3);
        Uda8Type = CheckValidValue(Uda8Type, 3);
        Uda9Type = CheckValidValue(Uda9Type, 3);
        Uda10Type = CheckValidValue(Uda10Type, 3);
        Uda11Type = CheckValidValue(Uda11Type, 3);
        Uda12Type = CheckValidValue(Uda12Type, 3);
        Uda13Type = CheckValidValue(Uda13Type, 3);
        Uda14Type = CheckValidValue(Uda14Type, 3);
        Uda15Type = CheckValidValue(Uda15Type, 3);
        // Each UDA part selector must lie in 0..7, with the same fallback to 0.
        Uda1Part = CheckValidValue(Uda1Part, 7);
        Uda2Part = CheckValidValue(Uda2Part, 7);
        Uda3Part = CheckValidValue(Uda3Part, 7);
        Uda4Part = CheckValidValue(Uda4Part, 7);
        Uda5Part = CheckValidValue(Uda5Part, 7);
        Uda6Part = CheckValidValue(Uda6Part, 7);
        Uda7Part = CheckValidValue(Uda7Part, 7);
        Uda8Part = CheckValidValue(Uda8Part, 7);
        Uda9Part = CheckValidValue(Uda9Part, 7);
        Uda10Part = CheckValidValue(Uda10Part, 7);
        Uda11Part = CheckValidValue(Uda11Part, 7);
        Uda12Part = CheckValidValue(Uda12Part, 7);
        Uda13Part = CheckValidValue(Uda13Part, 7);
        Uda14Part = CheckValidValue(Uda14Part, 7);
        Uda15Part = CheckValidValue(Uda15Part, 7);
        if (plugin.IsDefaultValue(Uda1Part)) { Uda1Part = 0; }
        if (plugin.IsDefaultValue(Uda2Part)) { Uda2Part = 0; }
        if (plugin.IsDefaultValue(Uda3Part)) { Uda3Part = 0; }
        if (plugin.IsDefaultValue(Uda4Part)) { Uda4Part = 0; }
        if (plugin.IsDefaultValue(Uda5Part)) { Uda5Part = 0; }
        if (plugin.IsDefaultValue(Uda6Part)) { Uda6Part = 0; }
        if (plugin.IsDefaultValue(Uda7Part)) { Uda7Part = 0; }
        if (plugin.IsDefaultValue(Uda8Part)) { Uda8Part = 0; }
        if (plugin.IsDefaultValue(Uda9Part)) { Uda9Part = 0; }
        if (plugin.IsDefaultValue(Uda10Part)) { Uda10Part = 0; }
        if (plugin.IsDefaultValue(Uda11Part)) { Uda11Part = 0; }
        if (plugin.IsDefaultValue(Uda12Part)) { Uda12Part = 0; }
        if (plugin.IsDefaultValue(Uda13Part)) { Uda13Part = 0; }
        if (plugin.IsDefaultValue(Uda14Part)) { Uda14Part = 0; }
        if (plugin.IsDefaultValue(Uda15Part)) { Uda15Part = 0; }
        // Filter names that do not match an existing property file are replaced by the fallback
        // name from CorrectFilterName.
        NarrowNotchFilter = CorrectFilterName(NarrowNotchFilter);
        NotchFilter = CorrectFilterName(NotchFilter);
        ComponentFilter = CorrectFilterName(ComponentFilter);
    }
    /// <summary>
    /// Returns 0 for an unset value or for one outside 0..maxValue, otherwise val itself. With
    /// maxValue 3: -1 gives 0, 4 gives 0 and 3 gives 3. A value that IsDefaultValue flags is mapped
    /// to 0 even if it lies inside the range.
    /// </summary>
    int CheckValidValue(int val, int maxValue)
    {
        if (plugin.IsDefaultValue(val))
            return 0;
        if (val < 0 || val > maxValue)
            return 0;
        return val;
    }
    /// <summary>
    /// Returns the file at position index in the property file list. When index is 0 or less, or not
    /// below the list count, it returns an empty string, so index 0 always yields an empty string.
    /// </summary>
    string FilterFileAt(int index)
    {
        string FileName = "";
        if (index > 0)
        {
            // The list is built again on every call from the standard property directories, with
            // L.M908538_2 as the file selector, so it reflects the files present at that moment.
            List<string> FileList = EnvironmentFiles.GetMultiDirectoryFileList(EnvironmentFiles.GetStandardPropertyFileDirectories(), L.M908538_2);
            if (index < FileList.Count)
                FileName = FileList[index];
        }
        return FileName;
    }
    /// <summary>
    /// Keeps Filter only if it exactly equals an entry in the property file list (List.Contains
    /// uses string equality); otherwise, including for null or a name with different casing, it
    /// returns L.M908538_3.
    /// </summary>
    string CorrectFilterName(string Filter)
    {
        string strName = L.M908538_3;
        List<string> FileList = EnvironmentFiles.GetMultiDirectoryFileList(EnvironmentFiles.GetStandardPropertyFileDirectories(), L.M908538_2);
        if (FileList.Contains(Filter))
        {
            strName = Filter;
        }
        return strName;
    }
}
