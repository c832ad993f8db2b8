// Stand-in of the CAD system's user-interface, operation and catalog APIs (the real ones cannot be
// had here): a pick answers with the object the user has selected in the model, filters are
// plain "PROPERTY VALUE" files, and the catalog is a short fixed list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tekla.Structures.Dialog.UIControls;

namespace Tekla.Structures.Model.UI
{
    public class ModelObjectSelector
    {
        internal static readonly List<Identifier> Selected = new List<Identifier>();

        public bool Select(ArrayList objects)
        {
            Selected.Clear();
            foreach (ModelObject o in objects)
                Selected.Add(o.Identifier);
            return true;
        }
    }

    public class Picker
    {
        public enum PickObjectEnum { PICK_ONE_PART }

        /// <summary>
        /// Throws, as an interrupted pick does, when nothing that can be picked is selected.
        /// </summary>
        public ModelObject PickObject(PickObjectEnum type)
        {
            foreach (Identifier id in ModelObjectSelector.Selected)
            {
                ModelObject picked = new Model().SelectModelObject(id);
                if (picked != null && picked is Part)
                    return picked;
            }
            throw new ApplicationException("User interrupt");
        }
    }
}

namespace Tekla.Structures.Model.Operations
{
    public static class Operation
    {
        /// <summary>
        /// Reads the filter file of that name (any extension) from the property folders: each line
        /// "PROPERTY VALUE" (NAME, PROFILE, MATERIAL, CLASS) must match the part.
        /// </summary>
        public static bool ObjectMatchesToFilter(ModelObject modelObject, string filterName)
        {
            var part = new Model().SelectModelObject(modelObject.Identifier) as Part;
            string file = EnvironmentFiles.GetStandardPropertyFileDirectories().Where(Directory.Exists)
                .SelectMany(Directory.GetFiles).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == filterName);
            if (part == null || file == null)
                return false;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] words = line.Trim().Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                string value = words.Length > 1 ? words[1].Trim() : "";
                string actual;
                switch (words[0].ToUpperInvariant())
                {
                    case "NAME": actual = part.Name; break;
                    case "PROFILE": actual = part.Profile.ProfileString; break;
                    case "MATERIAL": actual = part.Material.MaterialString; break;
                    case "CLASS": actual = part.Class; break;
                    default: return false;
                }
                if (actual != value)
                    return false;
            }
            return true;
        }
    }
}

namespace Tekla.Structures.Catalogs
{
    public class CatalogHandler
    {
        public List<string> GetProfileNames() { return new List<string> { "PL10*100", "PL20*200", "PL200*100", "D20", "20*20", "HEA200", "IPE300" }; }
        public List<string> GetMaterialNames() { return new List<string> { "S235JR", "S355J2", "C25/30", "MATERIAL" }; }
    }
}
