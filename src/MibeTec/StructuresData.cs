/*
 * Holds the plugin's input values; each public field is filled from the dialog attribute named in
 * its StructuresField attribute. The fields fall into three groups of part settings with c, n and
 * Nar keys, a few single settings, and fifteen numbered sets of four fields each. The attribute
 * string, not the field name, is the binding key, so it must match the attribute name in the
 * dialog definition exactly, including case.
 */
using System.Windows.Forms;
using cs_net_lib;
using Tekla.Structures;
using Tekla.Structures.Dialog;
using Tekla.Structures.Dialog.UIControls;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Plugins;

namespace MibeTec {
    /// <summary>
    /// Plain data holder with no logic; only field types and attribute strings matter to the
    /// binding.
    /// </summary>
    public class StructuresData {
        /// <summary>
        /// First group: name, class, profile, material, a length, prefixes, start numbers, a
        /// comment and a filter, keyed with a lowercase c except ChamferLength and CFilter.
        /// </summary>
        [StructuresField("cName")]
        public string cName;
        [StructuresField("cClass")]
        public string cClass;
        [StructuresField("cProfile")]
        public string cProfile;
        [StructuresField("cMaterial")]
        public string cMaterial;
        /// <summary>
        /// The only double in this group; its key has no c prefix, unlike the rest of the group.
        /// </summary>
        [StructuresField("ChamferLength")]
        public double chamferLength;
        [StructuresField("cPrefix")]
        public string cPrefix;
        /// <summary>
        /// Start numbers are ints, so the dialog value must be a whole number.
        /// </summary>
        [StructuresField("cStartNumber")]
        public int cStartNumber;
        [StructuresField("cAPrefix")]
        public string cAPrefix;
        [StructuresField("cAStartNumber")]
        public int cAStartNumber;
        [StructuresField("cComment")]
        public string cComment;
        /// <summary>
        /// Key CFilter differs in case from the field name cFilter. Renaming the field is harmless,
        /// but changing the string breaks the binding.
        /// </summary>
        [StructuresField("CFilter")]
        public string cFilter;

        /// <summary>
        /// Second group mirrors the first field for field, keyed with a lowercase n, with
        /// NotchLength and NFilter as the capitalised exceptions.
        /// </summary>
        [StructuresField("nName")]
        public string nName;
        [StructuresField("nClass")]
        public string nClass;
        [StructuresField("nProfile")]
        public string nProfile;
        [StructuresField("nMaterial")]
        public string nMaterial;
        [StructuresField("NotchLength")]
        public double notchLength;
        [StructuresField("nPrefix")]
        public string nPrefix;
        [StructuresField("nStartNumber")]
        public int nStartNumber;
        [StructuresField("nAPrefix")]
        public string nAPrefix;
        [StructuresField("nAStartNumber")]
        public int nAStartNumber;
        [StructuresField("nComment")]
        public string nComment;
        [StructuresField("NFilter")]
        public string nFilter;

        /// <summary>
        /// Third group has the same layout with Nar keys throughout, but its start-number keys end
        /// in StartNum rather than StartNumber.
        /// </summary>
        [StructuresField("NarName")]
        public string narName;
        [StructuresField("NarClass")]
        public string narClass;
        [StructuresField("NarProfile")]
        public string narProfile;
        [StructuresField("NarMaterial")]
        public string narMaterial;
        [StructuresField("NarLength")]
        public double narLength;
        [StructuresField("NarPrefix")]
        public string narPrefix;
        [StructuresField("NarStartNum")]
        public int narStartNum;
        [StructuresField("NarAPrefix")]
        public string narAPrefix;
        [StructuresField("NarAStartNum")]
        public int narAStartNum;
        [StructuresField("NarComment")]
        public string narComment;
        [StructuresField("NarFilter")]
        public string narFilter;

        /// <summary>
        /// A single int setting, outside the three groups.
        /// </summary>
        [StructuresField("PartAdd")]
        public int partAdd;

        /// <summary>
        /// Four string settings keyed with a UDA suffix, followed by the int chamfDimens.
        /// </summary>
        [StructuresField("IdUDA")]
        public string idUDA;
        [StructuresField("HeightUDA")]
        public string heightUDA;
        [StructuresField("WidthUDA")]
        public string widthUDA;
        [StructuresField("LengthUDA")]
        public string lengthUDA;
        [StructuresField("ChamfDimens")]
        public int chamfDimens;

        /// <summary>
        /// First of fifteen sets, UDA1 to UDA15, all laid out the same: Name and Value are strings,
        /// Type and Part are ints. Value is held as text whatever Type holds; this class does no
        /// conversion.
        /// </summary>
        [StructuresField("UDA1Name")]
        public string UDA1Name;
        [StructuresField("UDA1Type")]
        public int UDA1Type;
        [StructuresField("UDA1Value")]
        public string UDA1Value;
        [StructuresField("UDA1Part")]
        public int UDA1Part;

        [StructuresField("UDA2Name")]
        public string UDA2Name;
        [StructuresField("UDA2Type")]
        public int UDA2Type;
        [StructuresField("UDA2Value")]
        public string UDA2Value;
        [StructuresField("UDA2Part")]
        public int UDA2Part;

        [StructuresField("UDA3Name")]
        public string UDA3Name;
        [StructuresField("UDA3Type")]
        public int UDA3Type;
        [StructuresField("UDA3Value")]
        public string UDA3Value;
        [StructuresField("UDA3Part")]
        public int UDA3Part;

        [StructuresField("UDA4Name")]
        public string UDA4Name;
        [StructuresField("UDA4Type")]
        public int UDA4Type;
        [StructuresField("UDA4Value")]
        public string UDA4Value;
        [StructuresField("UDA4Part")]
        public int UDA4Part;

        [StructuresField("UDA5Name")]
        public string UDA5Name;
        [StructuresField("UDA5Type")]
        public int UDA5Type;
        [StructuresField("UDA5Value")]
        public string UDA5Value;
        [StructuresField("UDA5Part")]
        public int UDA5Part;

        [StructuresField("UDA6Name")]
        public string UDA6Name;
        [StructuresField("UDA6Type")]
        public int UDA6Type;
        [StructuresField("UDA6Value")]
        public string UDA6Value;
        [StructuresField("UDA6Part")]
        public int UDA6Part;

        [StructuresField("UDA7Name")]
        public string UDA7Name;
        [StructuresField("UDA7Type")]
        public int UDA7Type;
        [StructuresField("UDA7Value")]
        public string UDA7Value;
        [StructuresField("UDA7Part")]
        public int UDA7Part;

        [StructuresField("UDA8Name")]
        public string UDA8Name;
        [StructuresField("UDA8Type")]
        public int UDA8Type;
        [StructuresField("UDA8Value")]
        public string UDA8Value;
        [StructuresField("UDA8Part")]
        public int UDA8Part;

        [StructuresField("UDA9Name")]
        public string UDA9Name;
        [StructuresField("UDA9Type")]
        public int UDA9Type;
        [StructuresField("UDA9Value")]
        public string UDA9Value;
        [StructuresField("UDA9Part")]
        public int UDA9Part;

        [StructuresField("UDA10Name")]
        public string UDA10Name;
        [StructuresField("UDA10Type")]
        public int UDA10Type;
        [StructuresField("UDA10Value")]
        public string UDA10Value;
        [StructuresField("UDA10Part")]
        public int UDA10Part;

        [StructuresField("UDA11Name")]
        public string UDA11Name;
        [StructuresField("UDA11Type")]
        public int UDA11Type;
        [StructuresField("UDA11Value")]
        public string UDA11Value;
        [StructuresField("UDA11Part")]
        public int UDA11Part;

        [StructuresField("UDA12Name")]
        public string UDA12Name;
        [StructuresField("UDA12Type")]
        public int UDA12Type;
        [StructuresField("UDA12Value")]
        public string UDA12Value;
        [StructuresField("UDA12Part")]
        public int UDA12Part;

        [StructuresField("UDA13Name")]
        public string UDA13Name;
        [StructuresField("UDA13Type")]
        public int UDA13Type;
        [StructuresField("UDA13Value")]
        public string UDA13Value;
        [StructuresField("UDA13Part")]
        public int UDA13Part;

        [StructuresField("UDA14Name")]
        public string UDA14Name;
        [StructuresField("UDA14Type")]
        public int UDA14Type;
        [StructuresField("UDA14Value")]
        public string UDA14Value;
        [StructuresField("UDA14Part")]
        public int UDA14Part;

        [StructuresField("UDA15Name")]
        public string UDA15Name;
        [StructuresField("UDA15Type")]
        public int UDA15Type;
        [StructuresField("UDA15Value")]
        public string UDA15Value;
        /// <summary>
        /// Last field of the fifteenth set. Another set would need four more fields whose keys
        /// follow the same pattern and exist in the dialog.
        /// </summary>
        [StructuresField("UDA15Part")]
        public int UDA15Part;
    }
}
