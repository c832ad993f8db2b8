// Stand-in of the CAD system's dialog API (the real one cannot be had here): a plug-in form binds
// its controls to the keys of the plug-in's data; the current values are kept here for the next
// run, and named sets are saved in the model's attributes folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Tekla.Structures.Dialog.UIControls;

namespace Tekla.Structures.Dialog
{
    public class PluginFormBase : Form
    {
        /// <summary>
        /// The values the next plug-in run gets, by key, as text.
        /// </summary>
        public static readonly Dictionary<string, string> CurrentValues = new Dictionary<string, string>();

        private class Binding
        {
            internal Control Control;
            internal string Key, Property;
            internal CheckBox ModifySwitch;
        }

        private readonly List<Binding> bindings = new List<Binding>();

        /// <summary>
        /// Binds a control's property (Text or SelectedIndex) to a key; the check box, when
        /// ticked, lets Modify take the value.
        /// </summary>
        protected void BindAttribute(Control control, string key, string property, CheckBox modifySwitch)
        {
            bindings.Add(new Binding { Control = control, Key = key, Property = property, ModifySwitch = modifySwitch });
        }

        /// <summary>
        /// The current values, from the saved set "standard" when none are kept yet, go into the
        /// controls before the Load handlers run.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (CurrentValues.Count == 0)
                ReadSet("standard", CurrentValues);
            PutValues(CurrentValues);
            base.OnLoad(e);
        }

        protected void Apply() { Keep(bindings); }
        protected void Modify() { Keep(bindings.Where(b => b.ModifySwitch != null && b.ModifySwitch.Checked)); }
        protected void Get() { PutValues(CurrentValues); }

        protected void ToggleSelection()
        {
            var switches = bindings.Where(b => b.ModifySwitch != null).Select(b => b.ModifySwitch).ToList();
            bool tick = switches.Any(s => !s.Checked);
            switches.ForEach(s => s.Checked = tick);
        }

        public T GetAttributeValue<T>(Control control)
        {
            Binding binding = bindings.FirstOrDefault(b => b.Control == control);
            string text = null;
            if (binding != null)
                CurrentValues.TryGetValue(binding.Key, out text);
            return (T)Convert.ChangeType(text ?? "", typeof(T), CultureInfo.InvariantCulture);
        }

        private void Keep(IEnumerable<Binding> kept)
        {
            foreach (Binding b in kept)
                CurrentValues[b.Key] = ValueOf(b);
        }

        private static string ValueOf(Binding b)
        {
            return Convert.ToString(b.Control.GetType().GetProperty(b.Property).GetValue(b.Control), CultureInfo.InvariantCulture);
        }

        private void PutValues(Dictionary<string, string> values)
        {
            foreach (Binding b in bindings)
            {
                string text;
                if (!values.TryGetValue(b.Key, out text))
                    continue;
                var combo = b.Control as ComboBox;
                int index;
                if (b.Property == "SelectedIndex" && combo != null)
                    combo.SelectedIndex = int.TryParse(text, out index) && index < combo.Items.Count ? index : -1;
                else
                    b.Control.GetType().GetProperty(b.Property).SetValue(b.Control, text);
            }
        }

        internal static string SetFile(string name, Type formType)
        {
            return Path.Combine(EnvironmentFiles.GetStandardPropertyFileDirectories()[1], name + "." + formType.Name);
        }

        private bool ReadSet(string name, Dictionary<string, string> values)
        {
            string file = SetFile(name, GetType());
            if (!File.Exists(file))
                return false;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Split(new[] { '\t' }, 2);
                if (parts.Length == 2)
                    values[parts[0]] = parts[1];
            }
            return true;
        }

        /// <summary>
        /// Writes the values in the controls as a named set.
        /// </summary>
        internal void SaveSet(string name)
        {
            string file = SetFile(name, GetType());
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var lines = bindings.Select(b => b.Key + "\t" + ValueOf(b));
            File.WriteAllLines(file, lines);
        }

        /// <summary>
        /// Puts a named set's values into the controls.
        /// </summary>
        internal void LoadSet(string name)
        {
            var values = new Dictionary<string, string>();
            if (ReadSet(name, values))
                PutValues(values);
        }
    }
}

namespace Tekla.Structures.Dialog.UIControls
{
    public static class EnvironmentFiles
    {
        /// <summary>
        /// The model folder (the working directory) and its attributes folder.
        /// </summary>
        public static List<string> GetStandardPropertyFileDirectories()
        {
            string model = Environment.CurrentDirectory;
            return new List<string> { model, Path.Combine(model, "attributes") };
        }

        /// <summary>
        /// The names, without extension, of the files with that extension in the folders, each once.
        /// </summary>
        public static List<string> GetMultiDirectoryFileList(List<string> directories, string extension)
        {
            string suffix = "." + extension.TrimStart('.');
            return directories.Where(Directory.Exists)
                .SelectMany(d => Directory.GetFiles(d).Where(f => f.EndsWith(suffix, StringComparison.Ordinal)).OrderBy(f => f, StringComparer.Ordinal))
                .Select(f => Path.GetFileName(f).Substring(0, Path.GetFileName(f).Length - suffix.Length))
                .Distinct().ToList();
        }
    }

    /// <summary>
    /// A set name with Save and Load buttons for the form's named sets of values.
    /// </summary>
    public class SaveLoad : UserControl
    {
        private readonly ComboBox setName = new ComboBox { Left = 0, Top = 2, Width = 160 };

        public SaveLoad()
        {
            var save = new Button { Text = "Save", Left = 166, Width = 60 };
            var load = new Button { Text = "Load", Left = 230, Width = 60 };
            save.Click += (s, e) => ((PluginFormBase)FindForm()).SaveSet(setName.Text);
            load.Click += (s, e) => ((PluginFormBase)FindForm()).LoadSet(setName.Text);
            Controls.AddRange(new Control[] { setName, save, load });
            Height = 28;
        }

        protected override void OnLoad(EventArgs e)
        {
            string folder = EnvironmentFiles.GetStandardPropertyFileDirectories()[1];
            Form form = FindForm();
            if (form != null)
                setName.Items.AddRange(EnvironmentFiles.GetMultiDirectoryFileList(new List<string> { folder }, form.GetType().Name).ToArray());
            base.OnLoad(e);
        }
    }

    /// <summary>
    /// The six buttons at the foot of a plug-in dialog, one event each.
    /// </summary>
    public class OkApplyModifyGetOnOffCancel : UserControl
    {
        public event EventHandler OkClicked, ApplyClicked, ModifyClicked, GetClicked, OnOffClicked, CancelClicked;

        public OkApplyModifyGetOnOffCancel()
        {
            string[] texts = { "OK", "Apply", "Modify", "Get", "On/Off", "Cancel" };
            for (int i = 0; i < texts.Length; i++)
            {
                int which = i;
                var button = new Button { Text = texts[i], Left = i * 76, Width = 72 };
                button.Click += (s, e) => Raise(which);
                Controls.Add(button);
            }
            Height = 28;
        }

        private void Raise(int which)
        {
            EventHandler[] handlers = { OkClicked, ApplyClicked, ModifyClicked, GetClicked, OnOffClicked, CancelClicked };
            if (handlers[which] != null)
                handlers[which](this, EventArgs.Empty);
        }
    }
}
