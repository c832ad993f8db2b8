/*
 * Holds the plug-in's shared fixed values. The integer type codes decide how Data.UDA.WriteUDA
 * converts a value before writing it. There are default attribute names and a marker name and
 * value pair. Three enums classify part types, dimensions, and which part types an extra attribute
 * belongs to. Fixed lengths, a scan offset and three axis points are also kept here, along with a
 * helper that reports the assembly version.
 */
namespace MibeTec
{
    public static class Constants {
        /// <summary>
        /// WriteUDA parses a value as int for code 2 and as double for code 1. It writes any other
        /// code, including 0, as the raw string.
        /// </summary>
        public static readonly int  stringType = 0,
                                    doubleType = 1,
                                    intType    = 2;

        /// <summary>
        /// These are default attribute names, kept as plain strings so they can be passed as the
        /// fallback name when a UDA is built with an empty name.
        /// </summary>
        public static readonly string   uda1DefaultName  = "cutInputs_1",  
                                        uda2DefaultName  = "cutInputs_2",  
                                        uda3DefaultName  = "cutInputs_3",  
                                        uda4DefaultName  = "cutInputs_4",  
                                        uda5DefaultName  = "cutInputs_5",  
                                        uda6DefaultName  = "cutInputs_6",  
                                        uda7DefaultName  = "chamberHeight",  
                                        uda8DefaultName  = "chamberAngle",  
                                        uda9DefaultName  = "chamberMaterial",  
                                        uda10DefaultName = "chamberProfile",  
                                        uda11DefaultName = "niche_length",  
                                        uda12DefaultName = "niche_height",  
                                        uda13DefaultName = "niche_angle",  
                                        uda14DefaultName = "niche_material",  
                                        uda15DefaultName = "niche_profile",  
                                        udaIDDefaultName = "guid",
                                        udaLengthDefaultName = "length",
                                        udaHeightDefaultName = "height",
                                        udaWidthDefaultName = "width",
                                        internalUDAName = "internal_cinclass",
                                        internalUDAValue = "1";

        public enum dimensionTypes {
            LENGTH = 0,
            WIDTH = 1,
            HEIGHT = 2
        }

        public enum partTypes {
            CHAMFER = 0,
            NOTCH = 1,
            NARROWING = 2
        }

        /// <summary>
        /// ALL means an attribute is written for every part type. The paired values each name two
        /// part types, and WriteUDA accepts any part type the name contains.
        /// </summary>
        public enum extraUDATypes {
            ALL = 0,
            CHAMFER = 1,
            NOTCH = 2,
            NARROWING = 3,
            CHAMFER_NOTCH = 4,
            CHAMFER_NARROWING = 5,
            NOTCH_NARROWING = 6
        }

        public static readonly double   notchLength = 20,
                                        narrowingLength = 20,
                                        polygonScanOffset = 1; 

        /// <summary>
        /// Each point lies 100 units from the origin along one axis, X, Y or Z.
        /// </summary>
        public static readonly Tekla.Structures.Geometry3d.Point    defaultXPoint = new Tekla.Structures.Geometry3d.Point(100, 0, 0),
                                                                    defaultYPoint = new Tekla.Structures.Geometry3d.Point(0, 100, 0),
                                                                    defaultZPoint = new Tekla.Structures.Geometry3d.Point(0, 0, 100);

        /// <summary>
        /// The plug-in assembly's version as text.
        /// </summary>
        public static string GetProtectedVersion() {
            return typeof(Constants).Assembly.GetName().Version.ToString();
        }
    }
}
