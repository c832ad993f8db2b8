/*
 * Holds the settings and scanned input for creating cut parts. CreatingCutData keeps one part
 * type's naming, numbering, profile and material. Its protected constructor sets defaults that the
 * public constructor keeps for every empty argument. ScanBeam sorts a beam's boolean operations
 * into cut planes, fittings and boolean parts. UDA stores an attribute's name, type code and text
 * value. Its WriteUDA first checks that the attribute applies to the given part type, then
 * converts the text and writes it to a model object. A Data instance groups three CreatingCutData
 * slots, nineteen UDA slots and the list of scanned beams.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace MibeTec
{
    public class Data
    {
        public class CreatingCutData
        {
            public string name;
            public string classValue;
            public string profile;
            public string material;
            public double length;
            public string prefix;
            public int startNumber;
            public string prefixA;
            public int startNumberA;
            public string comment;
            public string idUDA;
            public string lengthUDA;
            public string widthUDA;
            public string heightUDA;
            public string UDA1Name;
            public int UDA1Type;
            public string filter;
            public int chamferDimensions;

            /// <summary>
            /// The public constructor chains here through this(). Every field it leaves untouched
            /// keeps these values.
            /// </summary>
            protected CreatingCutData ()
            {
                name = "";
                classValue = "0";
                profile = "PL";
                material = "MATERIAL";
                prefix = "";
                startNumber = 1;
                prefixA = "";
                startNumberA = 1;
                length = cs_net_lib.Constants.DEF;
                comment = "";
                idUDA = "guid";
                heightUDA = "height";
                widthUDA = "width";
                lengthUDA = "length";
                UDA1Name = "height";
                UDA1Type = 0;
                filter = "";
                chamferDimensions = 0;
            }

            public CreatingCutData (string inputName, string inputClass, string inputProfile, string inputMaterial,
                                    double inputLength,
                                    string inputPrefix, int inputStartnumber,
                                    string inputPrefixA, int inputStartnumberA,
                                    string inputComment,
                                    string inputFilter, int inputChamferDimensions, TypeData typeData) : this()
            {
                // An empty name picks a built-in name by typeData. For example, Notch gives
                // notchNameStr. Any value other than Chamfer or Notch gets the narrowing name. A
                // null argument is not equal to string.Empty, so it replaces the default.
                if (inputName != string.Empty)
                    name = inputName;
                else
                    switch (typeData)
                    {
                        case TypeData.Chamfer:
                            name = Data.chamferNameStr;
                            break;
                        case TypeData.Notch:
                            name = Data.notchNameStr;
                            break;
                        default:
                            name = Data.narrowingNameStr;
                            break;
                    }
                if (inputClass != string.Empty)
                    classValue = inputClass;
                if (inputProfile != string.Empty)
                    profile = inputProfile;
                if (inputMaterial != string.Empty)
                    material = inputMaterial;
                if (inputPrefix != string.Empty)
                    prefix = inputPrefix;
                if (inputPrefixA != string.Empty)
                    prefixA = inputPrefixA;
                // These four values are copied without any check. An explicit length always
                // replaces the default from the protected constructor.
                startNumber = inputStartnumber;
                startNumberA = inputStartnumberA;
                if (inputComment != string.Empty)
                    comment = inputComment;
                length = inputLength;
                filter = inputFilter;
                // Only a positive count is taken. Zero or a negative input leaves
                // chamferDimensions at 0.
                if (inputChamferDimensions > 0)
                    chamferDimensions = inputChamferDimensions;
            }
            public enum TypeData
            {
                Chamfer = 0,
                Notch = 1,
                Narrowing = 2
            }
        }

        /// <summary>
        /// Wraps one beam and, at construction, splits its booleans into three lists by their exact
        /// runtime type.
        /// </summary>
        public class ScanBeam
        {
            public Tekla.Structures.Model.Beam beam;
            /// <summary>
            /// These are untyped lists. cuts holds CutPlane objects and fittings holds Fitting
            /// objects, so readers must cast.
            /// </summary>
            public System.Collections.ArrayList cuts = new System.Collections.ArrayList();
            public System.Collections.ArrayList fittings = new System.Collections.ArrayList();
            public List<Tekla.Structures.Model.BooleanPart> booleanParts = new List<Tekla.Structures.Model.BooleanPart>();

            public ScanBeam (Tekla.Structures.Model.Beam inputBeam)
            {
                beam = inputBeam;
                Tekla.Structures.Model.ModelObjectEnumerator booleans = inputBeam.GetBooleans();
                while (booleans.MoveNext())
                {
                    try
                    {
                        object item = booleans.Current;
                        // The GetType() equality test matches exact types only. A subclass, or any
                        // other boolean kind, lands in no list. If reading an item throws, only
                        // that item is skipped and the scan goes on.
                        if (item.GetType() == typeof(Tekla.Structures.Model.CutPlane))
                            cuts.Add(item);
                        else if (item.GetType() == typeof(Tekla.Structures.Model.Fitting))
                            fittings.Add(item);
                        else if (item.GetType() == typeof(Tekla.Structures.Model.BooleanPart))
                            booleanParts.Add(item as Tekla.Structures.Model.BooleanPart);
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
        }

        public class UDA
        {
            public string name;
            public int udaType;
            public string value;
            private Constants.extraUDATypes _extraUDAType;
            /// <summary>
            /// The setter is protected, so outside code fixes the scope only through the
            /// constructor.
            /// </summary>
            public Constants.extraUDATypes extraUDAType
            {
                get
                {
                    return _extraUDAType;
                }
                protected set
                {
                    _extraUDAType = value;
                }
            }

            /// <summary>
            /// An empty inputName falls back to defaultName. The type code and value are stored as
            /// given and only interpreted in WriteUDA.
            /// </summary>
            public UDA(string inputName, int inputUdaType, string inputValue, string defaultName, Constants.extraUDATypes inputExtraUDAType)
            {
                if (inputName != string.Empty)
                    name = inputName;
                else
                    name = defaultName;
                udaType = inputUdaType;
                value = inputValue;
                extraUDAType = inputExtraUDAType;
            }

            public void WriteUDA(Tekla.Structures.Model.ModelObject modelObject, Constants.partTypes partType)
            {
                // ALL skips the filter. Otherwise the part type must appear in the scope, or the
                // method returns without writing. For example, CHAMFER_NOTCH writes on a NOTCH
                // part but returns on a NARROWING part. An unlisted part type always returns.
                switch (this.extraUDAType)
                {
                    case Constants.extraUDATypes.ALL:
                        break;
                    default:
                        switch (partType)
                        {
                            case Constants.partTypes.CHAMFER:
                                if (extraUDAType != Constants.extraUDATypes.CHAMFER &&
                                    extraUDAType != Constants.extraUDATypes.CHAMFER_NOTCH &&
                                    extraUDAType != Constants.extraUDATypes.CHAMFER_NARROWING)
                                    return;
                                break;
                            case Constants.partTypes.NARROWING:
                                if (extraUDAType != Constants.extraUDATypes.NARROWING &&
                                    extraUDAType != Constants.extraUDATypes.CHAMFER_NARROWING &&
                                    extraUDAType != Constants.extraUDATypes.NOTCH_NARROWING)
                                    return;
                                break;
                            case Constants.partTypes.NOTCH:
                                if (extraUDAType != Constants.extraUDATypes.NOTCH &&
                                    extraUDAType != Constants.extraUDATypes.CHAMFER_NOTCH &&
                                    extraUDAType != Constants.extraUDATypes.NOTCH_NARROWING)
                                    return;
                                break;
                            default:
                                return;
                        }
                        break;
                }
                if (udaType == Constants.intType)
                {
                    int tInt = 0;
                    // int.Parse uses the current culture. Text that fails, such as "12.5" or null,
                    // writes 0 instead of throwing.
                    try
                    {
                        tInt = int.Parse(value);
                    }
                    catch
                    {
                        tInt = 0;
                    }
                    modelObject.SetUserProperty(name, tInt);
                }
                else if (udaType == Constants.doubleType)
                {
                    double tDouble = 0;
                    try
                    {
                        // Commas become dots before an invariant-culture parse, so "2,5" gives
                        // 2.5. "1,234.5" becomes "1.234.5", which fails and writes 0. A null value
                        // throws inside the try and also writes 0.
                        tDouble = Double.Parse(value.Replace(',', '.'),
                            System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        tDouble = 0;
                    }
                    modelObject.SetUserProperty(name, tDouble);
                }
                else
                    modelObject.SetUserProperty(name, value);
            }
        }

        /// <summary>
        /// There is one CreatingCutData slot per part type. Together with the UDA slots, all start
        /// null here and are filled outside this class.
        /// </summary>
        public CreatingCutData chamfer = null, notch = null, narrowing = null;
        public UDA udaID = null, udaHeight = null, udaWidth = null, udaLength = null,
            uda1 = null, uda2 = null, uda3 = null, uda4 = null, uda5 = null, uda6 = null,
            uda7 = null, uda8 = null, uda9 = null, uda10 = null, uda11 = null, uda12 = null,
            uda13 = null, uda14 = null, uda15 = null;
        public static readonly string chamferNameStr = "CIN_Chamfer", notchNameStr = "CIN_Niche", narrowingNameStr = "CIN_Narrowing";
        public List<ScanBeam> inputParts = new List<ScanBeam>();

        /// <summary>
        /// This field is static, so its value is shared by every Data instance rather than held per
        /// instance.
        /// </summary>
        public static int addPartBy = 0;

        public Data ()
        {
        }
    }
}
