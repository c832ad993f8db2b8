/*
 * A modal chooser for catalog names, shared by a profile chooser and a material chooser. Each
 * chooser reads a fresh name list from the catalog and passes in the current value.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Tekla.Structures.Catalogs;

namespace cs_net_lib
{
    /// <summary>
    /// A small modal list of catalog entries with the current one selected: OK returns the choice,
    /// Cancel returns the current value.
    /// </summary>
    class CatalogPicker : Form
    {
        private readonly ListBox list = new ListBox { Dock = DockStyle.Fill };

        private CatalogPicker(List<string> names, string current)
        {
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            list.Items.AddRange(names.ToArray());
            // If the current value is not in the list, the ListBox selects nothing.
            list.SelectedItem = current;
            // A double-click chooses the item just as OK does.
            list.DoubleClick += (sender, e) => ok.PerformClick();
            Controls.AddRange(new Control[] { list, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            StartPosition = FormStartPosition.CenterParent;
        }

        public static string Pick(List<string> names, string current)
        {
            using (CatalogPicker picker = new CatalogPicker(names, current))
            {
                // Pressing OK with nothing selected still returns the current value unchanged.
                if (picker.ShowDialog() == DialogResult.OK && picker.list.SelectedItem != null)
                {
                    return picker.list.SelectedItem as string;
                }
                return current;
            }
        }
    }

    public class ProfilePicker
    {
        public string PickProfile(string current)
        {
            // The catalog is read again on every call, so the list reflects the catalog as it is
            // at that moment.
            return CatalogPicker.Pick(new CatalogHandler().GetProfileNames(), current);
        }
    }

    public class MaterialPicker
    {
        public string PickMaterial(string current)
        {
            return CatalogPicker.Pick(new CatalogHandler().GetMaterialNames(), current);
        }
    }
}
