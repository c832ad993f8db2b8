/*
 * Turns one picked part and the dialog's stored values into a single run of the part handler. The
 * host first calls DefineInput, which asks the user for one part, and then Run with that input.
 * Run builds Settings from the plug-in and the stored data and lets it choose the input object. If
 * Settings reports the input as invalid, Run returns false and makes no changes. Otherwise Run
 * copies the settings into a fresh Data object (three cut descriptions, four measurement
 * attributes, fifteen user attributes, the add mode and the beam to scan) and hands that object to
 * PartHandler.
 */
using System.Collections.Generic;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Plugins;

namespace MibeTec
{
    /// <summary>
    /// The plug-in the host loads: it picks one beam, reads the dialog's values through Settings
    /// and places a marker part for each chamfer, niche and narrowing found on the beam.
    /// </summary>
    [Plugin("CSInvestigatingcutsandnichesm034")]
    [PluginUserInterface("MibeTec.CSInvestigatingcutsandnichesm034Form")]
    public class MibeTecPlugin : PluginBase
    {
        /// <summary>
        /// The values stored for the dialog. They are kept from construction and read only by the
        /// Settings object that each Run builds.
        /// </summary>
        private StructuresData data;

        public MibeTecPlugin(StructuresData data)
        {
            this.data = data;
        }

        public override List<InputDefinition> DefineInput()
        {
            List<InputDefinition> inputs = new List<InputDefinition>();
            try
            {
                // The user picks exactly one part in the model. Its identifier becomes the only
                // entry in the input list.
                ModelObject part = new Picker().PickObject(Picker.PickObjectEnum.PICK_ONE_PART);
                inputs.Add(new InputDefinition(part.Identifier));
            }
            catch
            {
                // An interrupted pick leaves the input empty, and Run then makes nothing.
            }
            return inputs;
        }

        public override bool Run(List<InputDefinition> Input)
        {
            // Settings needs both the plug-in and the stored data. SelectInputObject must run
            // before IsValid is read, because validity depends on the chosen object.
            Settings settings = new Settings(this, data);
            settings.SelectInputObject(Input);
            if (!settings.IsValid)
            {
                return false;
            }

            Data runData = new Data();
            // The arguments always come in the same order: name, class, profile, material, length,
            // prefix, start number, assembly prefix, assembly start number, comment, filter,
            // dimension mode and kind. Only the chamfer takes a dimension mode from the dialog.
            runData.chamfer = new Data.CreatingCutData(settings.ComponentName, settings.ComponentClass, settings.ComponentProfile, settings.ComponentMaterial,
                settings.ChamferLength,
                settings.ComponentPrefix, settings.ComponentStartNumber,
                settings.ComponentAssemblyPrefix, settings.ComponentAssemblyStartNumber,
                settings.ComponentComment,
                settings.ComponentFilter, settings.ChamferDimensionMode, Data.CreatingCutData.TypeData.Chamfer);
            // The notch and the narrowing pass 0 in the dimension-mode slot.
            runData.notch = new Data.CreatingCutData(settings.NotchName, settings.NotchClass, settings.NotchProfile, settings.NotchMaterial,
                settings.NotchLength,
                settings.NotchPrefix, settings.NotchStartNumber,
                settings.NotchAssemblyPrefix, settings.NotchAssemblyStartNumber,
                settings.NotchComment,
                settings.NotchFilter, 0, Data.CreatingCutData.TypeData.Notch);
            runData.narrowing = new Data.CreatingCutData(settings.NarrowNotchName, settings.NarrowNotchClass, settings.NarrowNotchProfile, settings.NarrowNotchMaterial,
                settings.NarrowNotchLength,
                settings.NarrowNotchPrefix, settings.NarrowNotchStartNumber,
                settings.NarrowNotchAssemblyPrefix, settings.NarrowNotchAssemblyStartNumber,
                settings.NarrowNotchComment,
                settings.NarrowNotchFilter, 0, Data.CreatingCutData.TypeData.Narrowing);

            // The four measurement attributes take their names from the dialog but are fixed to
            // the string type with an empty value, and always target every extra type.
            runData.udaID = new Data.UDA(settings.IdAttribute, Constants.stringType, "", Constants.udaIDDefaultName, Constants.extraUDATypes.ALL);
            runData.udaHeight = new Data.UDA(settings.HeightAttribute, Constants.stringType, "", Constants.udaHeightDefaultName, Constants.extraUDATypes.ALL);
            runData.udaWidth = new Data.UDA(settings.WidthAttribute, Constants.stringType, "", Constants.udaWidthDefaultName, Constants.extraUDATypes.ALL);
            runData.udaLength = new Data.UDA(settings.LengthAttribute, Constants.stringType, "", Constants.udaLengthDefaultName, Constants.extraUDATypes.ALL);
            // Each user attribute's part setting is cast to the enum. A C# enum cast accepts any
            // number, so the cast does not check that the stored number names a member.
            runData.uda1 = new Data.UDA(settings.Uda1Name, settings.Uda1Type, settings.Uda1Value, Constants.uda1DefaultName, (Constants.extraUDATypes)settings.Uda1Part);
            runData.uda2 = new Data.UDA(settings.Uda2Name, settings.Uda2Type, settings.Uda2Value, Constants.uda2DefaultName, (Constants.extraUDATypes)settings.Uda2Part);
            runData.uda3 = new Data.UDA(settings.Uda3Name, settings.Uda3Type, settings.Uda3Value, Constants.uda3DefaultName, (Constants.extraUDATypes)settings.Uda3Part);
            runData.uda4 = new Data.UDA(settings.Uda4Name, settings.Uda4Type, settings.Uda4Value, Constants.uda4DefaultName, (Constants.extraUDATypes)settings.Uda4Part);
            runData.uda5 = new Data.UDA(settings.Uda5Name, settings.Uda5Type, settings.Uda5Value, Constants.uda5DefaultName, (Constants.extraUDATypes)settings.Uda5Part);
            runData.uda6 = new Data.UDA(settings.Uda6Name, settings.Uda6Type, settings.Uda6Value, Constants.uda6DefaultName, (Constants.extraUDATypes)settings.Uda6Part);
            runData.uda7 = new Data.UDA(settings.Uda7Name, settings.Uda7Type, settings.Uda7Value, Constants.uda7DefaultName, (Constants.extraUDATypes)settings.Uda7Part);
            runData.uda8 = new Data.UDA(settings.Uda8Name, settings.Uda8Type, settings.Uda8Value, Constants.uda8DefaultName, (Constants.extraUDATypes)settings.Uda8Part);
            runData.uda9 = new Data.UDA(settings.Uda9Name, settings.Uda9Type, settings.Uda9Value, Constants.uda9DefaultName, (Constants.extraUDATypes)settings.Uda9Part);
            runData.uda10 = new Data.UDA(settings.Uda10Name, settings.Uda10Type, settings.Uda10Value, Constants.uda10DefaultName, (Constants.extraUDATypes)settings.Uda10Part);
            runData.uda11 = new Data.UDA(settings.Uda11Name, settings.Uda11Type, settings.Uda11Value, Constants.uda11DefaultName, (Constants.extraUDATypes)settings.Uda11Part);
            runData.uda12 = new Data.UDA(settings.Uda12Name, settings.Uda12Type, settings.Uda12Value, Constants.uda12DefaultName, (Constants.extraUDATypes)settings.Uda12Part);
            runData.uda13 = new Data.UDA(settings.Uda13Name, settings.Uda13Type, settings.Uda13Value, Constants.uda13DefaultName, (Constants.extraUDATypes)settings.Uda13Part);
            runData.uda14 = new Data.UDA(settings.Uda14Name, settings.Uda14Type, settings.Uda14Value, Constants.uda14DefaultName, (Constants.extraUDATypes)settings.Uda14Part);
            runData.uda15 = new Data.UDA(settings.Uda15Name, settings.Uda15Type, settings.Uda15Value, Constants.uda15DefaultName, (Constants.extraUDATypes)settings.Uda15Part);
            // This value is assigned to the Data type, not to runData, so it holds for the whole
            // process until the next Run sets it again.
            Data.addPartBy = settings.PartAddMode;
            // Exactly one beam is scanned per run: the object that Settings selected.
            runData.inputParts.Add(new Data.ScanBeam(settings.SelectedObject as Beam));

            // Run reports true as soon as HandleParts returns, whatever that call produced.
            new PartHandler(runData).HandleParts();
            return true;
        }
    }
}
