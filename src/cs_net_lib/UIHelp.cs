using System.Windows.Forms;

namespace cs_net_lib
{
    /// <summary>
    /// F1 on the form shows its help topic.
    /// </summary>
    public class UIHelp
    {
        public UIHelp(Form form, HelpProvider helpProvider, string topic)
        {
            helpProvider.SetHelpNavigator(form, HelpNavigator.Topic);
            helpProvider.SetHelpKeyword(form, topic);
            helpProvider.SetShowHelp(form, true);
        }
    }
}
