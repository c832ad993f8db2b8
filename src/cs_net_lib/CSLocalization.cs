using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;

namespace cs_net_lib
{
    /// <summary>
    /// Texts from a manifest file next to the plug-in assembly: elements with a "key" attribute
    /// whose content is the text. A missing file means no translations.
    /// </summary>
    public class CSLocalization
    {
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public CSLocalization(string manifestFile)
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(CSLocalization).Assembly.Location), manifestFile);
            if (manifestFile == string.Empty || !File.Exists(file))
            {
                return;
            }
            foreach (XElement element in XDocument.Load(file).Descendants())
            {
                XAttribute key = element.Attribute("key");
                if (key != null)
                {
                    texts[key.Value] = element.Value;
                }
            }
        }

        public string GetText(string key, string fallback)
        {
            string text;
            return key != null && texts.TryGetValue(key, out text) ? text : fallback;
        }

        /// <summary>
        /// Gives each control on the form whose Text is a key the file's text for it.
        /// </summary>
        public void Localize(Control control)
        {
            control.Text = GetText(control.Text, control.Text);
            foreach (Control child in control.Controls)
            {
                Localize(child);
            }
        }
    }
}
