/*
 * Saves a form's screen position when the form closes and restores it on the next load. The
 * position is kept as "x y" in a file named after the form's type.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace cs_net_lib
{
    /// <summary>
    /// Opens the form where it was last closed: the position is kept in a small file per form.
    /// </summary>
    public class UIPosition
    {
        private readonly Form form;

        public UIPosition(Form form, bool remember)
        {
            this.form = form;
            // Without remember, no handlers are attached, so nothing is ever read or saved.
            if (!remember)
            {
                return;
            }
            form.Load += OnLoad;
            form.FormClosed += OnClosed;
        }

        private string PositionFile
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "cs_net_lib", form.GetType().FullName + ".position");
            }
        }

        private void OnLoad(object sender, EventArgs e)
        {
            if (!File.Exists(PositionFile))
            {
                return;
            }
            string[] values = File.ReadAllText(PositionFile).Split(' ');
            int x, y;
            // Text that is not exactly two integers leaves the form at its default position.
            if (values.Length == 2 && int.TryParse(values[0], out x) && int.TryParse(values[1], out y))
            {
                // Manual start position is needed, or the form ignores Location when it opens.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(x, y);
            }
        }

        private void OnClosed(object sender, FormClosedEventArgs e)
        {
            // The folder must exist first, because WriteAllText does not create it.
            Directory.CreateDirectory(Path.GetDirectoryName(PositionFile));
            File.WriteAllText(PositionFile, form.Location.X + " " + form.Location.Y);
        }
    }
}
