/*
 * Backs a Tekla Structures plugin dialog, a Windows Forms form built on PluginFormBase with
 * several tab pages of text boxes, check boxes and combo boxes. The constructor builds the
 * controls, attaches position and help handling, localizes the form and shows a version string.
 * LoadFilterLists, an event handler, stores the filter file names found in the standard property
 * directories in the shared static filters list. It offers them in three combo boxes and reselects
 * each from its stored attribute value, or sets it to NotUsed. Six handlers open profile or
 * material pickers for six value boxes, and the remaining handlers pass straight to base-class
 * calls or Close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Tekla.Structures.Dialog;
using Tekla.Structures.Dialog.UIControls;
using cs_net_lib;

namespace MibeTec
{
    public partial class CSInvestigatingcutsandnichesm034Form : PluginFormBase
    {
        /// <summary>
        /// Created from mibetec_manifest.xml in the constructor and applied to the whole form
        /// there.
        /// </summary>
        private CSLocalization localization;
        /// <summary>
        /// Holds designer components; Dispose releases it only when the form is disposed
        /// explicitly.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel mainLayoutPanel;
        private SaveLoad saveLoadControl;
        private TableLayoutPanel buttonLayoutPanel;
        private OkApplyModifyGetOnOffCancel okApplyControl;
        private HelpProvider helpProvider;
        private TabControl mainTabControl;
        private TabPage firstTabPage;
        private TabPage secondTabPage;
        private Label firstLabel;
        private PictureBox logoPictureBox;
        private GroupBox firstGroupBox;
        private Label secondLabel;
        private TextBox firstTextBox;
        private Label thirdLabel;
        private Label fourthLabel;
        private Label fifthLabel;
        private Label sixthLabel;
        private TextBox secondTextBox;
        private TextBox thirdTextBox;
        private Button firstButton;
        private TextBox fourthTextBox;
        private Label seventhLabel;
        private TextBox firstValueTextBox;
        private TextBox secondValueTextBox;
        private Button secondButton;
        private TabPage thirdTabPage;
        private GroupBox secondGroupBox;
        private Label eighthLabel;
        private TextBox fifthTextBox;
        private Label ninthLabel;
        private Label tenthLabel;
        private Label eleventhLabel;
        private Label twelfthLabel;
        private TextBox sixthTextBox;
        private TextBox seventhTextBox;
        private Button thirdButton;
        private TextBox eighthTextBox;
        private TextBox ninthTextBox;
        private Label thirteenthLabel;
        private TextBox thirdValueTextBox;
        private TextBox fourthValueTextBox;
        private Button fourthButton;
        private TextBox tenthTextBox;
        private GroupBox thirdGroupBox;
        private ComboBox firstComboBox;
        private CheckBox firstCheckBox;
        private TextBox eleventhTextBox;
        private CheckBox secondCheckBox;
        private CheckBox thirdCheckBox;
        private TextBox twelfthTextBox;
        private CheckBox fourthCheckBox;
        private TextBox thirteenthTextBox;
        private CheckBox fifthCheckBox;
        private ComboBox secondComboBox;
        private CheckBox sixthCheckBox;
        private TextBox fourteenthTextBox;
        private CheckBox seventhCheckBox;
        private ComboBox thirdComboBox;
        private CheckBox eighthCheckBox;
        private TextBox fifteenthTextBox;
        private CheckBox ninthCheckBox;
        private TextBox sixteenthTextBox;
        private Label fourteenthLabel;
        private Label fifteenthLabel;
        private Label sixteenthLabel;
        private CheckBox tenthCheckBox;
        private CheckBox eleventhCheckBox;
        private CheckBox twelfthCheckBox;
        private CheckBox thirteenthCheckBox;
        private CheckBox fourteenthCheckBox;
        private CheckBox fifteenthCheckBox;
        private CheckBox sixteenthCheckBox;
        private CheckBox seventeenthCheckBox;
        private CheckBox eighteenthCheckBox;
        private CheckBox nineteenthCheckBox;
        private CheckBox twentiethCheckBox;
        private CheckBox twentyFirstCheckBox;
        private CheckBox twentySecondCheckBox;
        private CheckBox twentyThirdCheckBox;
        private Label seventeenthLabel;
        private CheckBox twentyFourthCheckBox;
        private TextBox seventeenthTextBox;
        private Label eighteenthLabel;
        private CheckBox twentyFifthCheckBox;
        private TextBox eighteenthTextBox;
        private Label nineteenthLabel;
        private CheckBox twentySixthCheckBox;
        private ComboBox fourthComboBox;
        private GroupBox fourthGroupBox;
        private TextBox nineteenthTextBox;
        private CheckBox twentySeventhCheckBox;
        private Label twentiethLabel;
        private Button fifthButton;
        private Label twentyFirstLabel;
        private CheckBox twentyEighthCheckBox;
        private TextBox fifthValueTextBox;
        private Label twentySecondLabel;
        private CheckBox twentyNinthCheckBox;
        private TextBox twentyFirstTextBox;
        private Button sixthButton;
        private Label twentyThirdLabel;
        private CheckBox thirtiethCheckBox;
        private TextBox sixthValueTextBox;
        private Label twentyFourthLabel;
        private CheckBox thirtyFirstCheckBox;
        private TextBox twentyThirdTextBox;
        private Label twentyFifthLabel;
        private CheckBox thirtySecondCheckBox;
        private TextBox twentyFourthTextBox;
        private CheckBox thirtyThirdCheckBox;
        private TextBox twentyFifthTextBox;
        private Label twentySixthLabel;
        private CheckBox thirtyFourthCheckBox;
        private TextBox twentySixthTextBox;
        private TabPage fourthTabPage;
        private GroupBox fifthGroupBox;
        private CheckBox thirtyFifthCheckBox;
        private CheckBox thirtySixthCheckBox;
        private CheckBox thirtySeventhCheckBox;
        private CheckBox thirtyEighthCheckBox;
        private Label twentySeventhLabel;
        private TextBox twentySeventhTextBox;
        private Label twentyEighthLabel;
        private Label twentyNinthLabel;
        private Label thirtiethLabel;
        private Label thirtyFirstLabel;
        private TextBox twentyEighthTextBox;
        private TextBox twentyNinthTextBox;
        private TextBox thirtiethTextBox;
        private CheckBox thirtyNinthCheckBox;
        private TextBox thirtyFirstTextBox;
        private CheckBox fortiethCheckBox;
        private ComboBox fifthComboBox;
        private CheckBox fortyFirstCheckBox;
        private TextBox thirtySecondTextBox;
        private CheckBox fortySecondCheckBox;
        private TextBox thirtyThirdTextBox;
        private CheckBox fortyThirdCheckBox;
        private ComboBox sixthComboBox;
        private CheckBox fortyFourthCheckBox;
        private TextBox thirtyFourthTextBox;
        private CheckBox fortyFifthCheckBox;
        private TextBox thirtyFifthTextBox;
        private CheckBox fortySixthCheckBox;
        private ComboBox seventhComboBox;
        private CheckBox fortySeventhCheckBox;
        private TextBox thirtySixthTextBox;
        private CheckBox fortyEighthCheckBox;
        private TextBox thirtySeventhTextBox;
        private CheckBox fortyNinthCheckBox;
        private ComboBox eighthComboBox;
        private CheckBox fiftiethCheckBox;
        private TextBox thirtyEighthTextBox;
        private CheckBox fiftyFirstCheckBox;
        private TextBox thirtyNinthTextBox;
        private CheckBox fiftySecondCheckBox;
        private ComboBox ninthComboBox;
        private CheckBox fiftyThirdCheckBox;
        private TextBox fortiethTextBox;
        private CheckBox fiftyFourthCheckBox;
        private TextBox fortyFirstTextBox;
        private CheckBox fiftyFifthCheckBox;
        private ComboBox tenthComboBox;
        private CheckBox fiftySixthCheckBox;
        private TextBox fortySecondTextBox;
        private TextBox fortyThirdTextBox;
        private CheckBox fiftySeventhCheckBox;
        private TextBox fortyFourthTextBox;
        private CheckBox fiftyEighthCheckBox;
        private ComboBox eleventhComboBox;
        private CheckBox fiftyNinthCheckBox;
        private TextBox fortyFifthTextBox;
        private CheckBox sixtiethCheckBox;
        private CheckBox sixtyFirstCheckBox;
        private ComboBox twelfthComboBox;
        private TextBox fortySixthTextBox;
        private CheckBox sixtySecondCheckBox;
        private TextBox fortySeventhTextBox;
        private CheckBox sixtyThirdCheckBox;
        private TextBox fortyEighthTextBox;
        private CheckBox sixtyFourthCheckBox;
        private ComboBox thirteenthComboBox;
        private CheckBox sixtyFifthCheckBox;
        private TextBox fortyNinthTextBox;
        private TextBox fiftiethTextBox;
        private CheckBox sixtySixthCheckBox;
        private TextBox fiftyFirstTextBox;
        private CheckBox sixtySeventhCheckBox;
        private ComboBox fourteenthComboBox;
        private CheckBox sixtyEighthCheckBox;
        private CheckBox sixtyNinthCheckBox;
        private TextBox fiftySecondTextBox;
        private CheckBox seventiethCheckBox;
        private ComboBox fifteenthComboBox;
        private CheckBox seventyFirstCheckBox;
        private TextBox fiftyThirdTextBox;
        private CheckBox seventySecondCheckBox;
        private TextBox fiftyFourthTextBox;
        private CheckBox seventyThirdCheckBox;
        private ComboBox sixteenthComboBox;
        private CheckBox seventyFourthCheckBox;
        private Label thirtyFifthLabel;
        private Label thirtySixthLabel;
        private Label thirtySeventhLabel;
        private ComboBox seventeenthComboBox;
        private ComboBox eighteenthComboBox;
        private CheckBox seventyFifthCheckBox;
        private Label thirtyEighthLabel;
        private CheckBox seventySixthCheckBox;
        private CheckBox seventySeventhCheckBox;
        private ComboBox nineteenthComboBox;
        private CheckBox seventyEighthCheckBox;
        private ComboBox twentiethComboBox;
        private CheckBox seventyNinthCheckBox;
        private ComboBox twentyFirstComboBox;
        private CheckBox eightiethCheckBox;
        private ComboBox twentySecondComboBox;
        private CheckBox eightyFirstCheckBox;
        private ComboBox twentyThirdComboBox;
        private CheckBox eightySecondCheckBox;
        private ComboBox twentyFourthComboBox;
        private CheckBox eightyThirdCheckBox;
        private ComboBox twentyFifthComboBox;
        private CheckBox eightyFourthCheckBox;
        private ComboBox twentySixthComboBox;
        private CheckBox eightyFifthCheckBox;
        private ComboBox twentySeventhComboBox;
        private CheckBox eightySixthCheckBox;
        private ComboBox twentyEighthComboBox;
        private CheckBox eightySeventhCheckBox;
        private ComboBox twentyNinthComboBox;
        private CheckBox eightyEighthCheckBox;
        private ComboBox thirtiethComboBox;
        private CheckBox eightyNinthCheckBox;
        private ComboBox thirtyFirstComboBox;
        private CheckBox ninetiethCheckBox;
        private TextBox fiftyFifthTextBox;
        private Label thirtyNinthLabel;
        private CheckBox ninetyFirstCheckBox;
        private TextBox fiftySixthTextBox;
        private Label fortiethLabel;
        private CheckBox ninetySecondCheckBox;
        private TextBox fiftySeventhTextBox;
        private CheckBox ninetyThirdCheckBox;
        private TextBox fiftyEighthTextBox;
        private CheckBox ninetyFourthCheckBox;
        private TextBox fiftyNinthTextBox;
        private Label fortyFirstLabel;
        private CheckBox ninetyFifthCheckBox;
        private TextBox sixtiethTextBox;
        private ComboBox firstFilterComboBox;
        private Label fortySecondLabel;
        private CheckBox ninetySixthCheckBox;
        private Label fortyThirdLabel;
        private CheckBox ninetySeventhCheckBox;
        private ComboBox thirdFilterComboBox;
        private Label fortyFourthLabel;
        private CheckBox ninetyEighthCheckBox;
        private ComboBox secondFilterComboBox;
        private ComboBox seventeenthFilterComboBox;
        private Label fortyFifthLabel;
        private CheckBox ninetyNinthCheckBox;
        private Label versionLabel;
        private Label fortySixthLabel;
        private Label fortySeventhLabel;
        private PictureBox footerPictureBox;
        private CheckBox hundredthCheckBox;

        CreatePluginOnSelected createPluginOnSelected;

        /// <summary>
        /// The filter files found when the dialog last loaded; PartHandler filters only by these.
        /// </summary>
        public static List<string> filters = new List<string>();

        /// <summary>
        /// The order matters. InitializeComponent must run first, because every later step works on
        /// the controls it creates, and the version label is written after Localize.
        /// </summary>
        public CSInvestigatingcutsandnichesm034Form()
        {
            InitializeComponent();

            // The UIPosition and UIHelp objects are created and not stored; the form itself and
            // helpProvider are what they are given to work on.
            new UIPosition(this, true);

            new UIHelp(this, helpProvider, "investigating_cuts_and_niches");

            localization = new CSLocalization("mibetec_manifest.xml");

            localization.Localize(this);

            // Written after Localize, so this text is what the label keeps, whatever localization
            // wrote to it before.
            versionLabel.Text = Constants.GetProtectedVersion();
        }

        /// <summary>
        /// Rebuilds the shared filter list and fills the three filter combo boxes from it, then
        /// restores each box's selection. NotUsed is appended after the file names, so on a first
        /// fill it is the last entry in each box.
        /// </summary>
        void LoadFilterLists(object sender, EventArgs e)
        {
            // GetStandardPropertyFileDirectories supplies the directory list and L.M908538_2 is
            // passed as the second argument. The returned list replaces whatever an earlier call
            // or another instance of this form left in the static field, so PartHandler then sees
            // only this latest result.
            filters = EnvironmentFiles.GetMultiDirectoryFileList(EnvironmentFiles.GetStandardPropertyFileDirectories(), L.M908538_2);

            // Each name goes into all three combos in the same order, so the three boxes offer
            // identical choices.
            foreach (string filter in CSInvestigatingcutsandnichesm034Form.filters)
            {
                firstFilterComboBox.Items.Add(filter);
                secondFilterComboBox.Items.Add(filter);
                thirdFilterComboBox.Items.Add(filter);
            }

            // SelectComboItem looks up this entry by exact text as its fallback, so the spelling
            // here must match the literal there.
            firstFilterComboBox.Items.Add("NotUsed");
            secondFilterComboBox.Items.Add("NotUsed");
            thirdFilterComboBox.Items.Add("NotUsed");

            // Each combo is reselected from its own stored attribute value. For example, a stored
            // file name that is no longer among the files found is not in the items, so the box
            // falls back to NotUsed.
            SelectComboItem(firstFilterComboBox, GetAttributeValue<string>(firstFilterComboBox));

            SelectComboItem(secondFilterComboBox, GetAttributeValue<string>(secondFilterComboBox));

            SelectComboItem(thirdFilterComboBox, GetAttributeValue<string>(thirdFilterComboBox));
        }

        /// <summary>
        /// Passes the box's current text to the profile picker as the starting value and writes
        /// whatever the picker returns back into the box. Focus is then returned to the box.
        /// </summary>
        void TransformFirstValueText(object sender, EventArgs e)
        {
            var value = firstValueTextBox.Text;
            value = new ProfilePicker().PickProfile(value);
            firstValueTextBox.Text = value;

            firstValueTextBox.Select();
        }

        /// <summary>
        /// Same pattern as the profile handlers, but the second value box goes through the material
        /// picker.
        /// </summary>
        void TransformSecondValueText(object sender, EventArgs e)
        {
            var value = secondValueTextBox.Text;
            value = new MaterialPicker().PickMaterial(value);
            secondValueTextBox.Text = value;

            secondValueTextBox.Select();
        }

        /// <summary>
        /// Same profile-picker pattern as TransformFirstValueText, applied to the third value box.
        /// </summary>
        void TransformThirdValueText(object sender, EventArgs e)
        {
            var value = thirdValueTextBox.Text;
            value = new ProfilePicker().PickProfile(value);
            thirdValueTextBox.Text = value;

            thirdValueTextBox.Select();
        }

        /// <summary>
        /// Material-picker pattern for the fourth value box; its current text is the starting value
        /// and the returned text replaces it.
        /// </summary>
        void TransformFourthValueText(object sender, EventArgs e)
        {
            var value = fourthValueTextBox.Text;
            value = new MaterialPicker().PickMaterial(value);
            fourthValueTextBox.Text = value;

            fourthValueTextBox.Select();
        }

        /// <summary>
        /// Profile-picker pattern for the fifth value box, matching the first and third.
        /// </summary>
        void TransformFifthValueText(object sender, EventArgs e)
        {
            var value = fifthValueTextBox.Text;
            value = new ProfilePicker().PickProfile(value);
            fifthValueTextBox.Text = value;

            fifthValueTextBox.Select();
        }

        /// <summary>
        /// Material-picker pattern for the sixth value box, matching the second and fourth.
        /// </summary>
        void TransformSixthValueText(object sender, EventArgs e)
        {
            var value = sixthValueTextBox.Text;
            value = new MaterialPicker().PickMaterial(value);
            sixthValueTextBox.Text = value;

            sixthValueTextBox.Select();
        }

        /// <summary>
        /// Moves focus forward when a tab character arrives. The arguments pick the control after
        /// the active one and count only controls with TabStop set. They also search inside nested
        /// containers and wrap from the last control back to the first.
        /// </summary>
        void OnFormKeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\t')
            {
                SelectNextControl(this.ActiveControl, true, true, true, true);
            }
        }

        /// <summary>
        /// Sets Enabled on each control held directly in pControls, skipping labels, picture boxes
        /// and any control whose Name matches one in pExcludedControls. Only this one collection is
        /// walked, so controls inside a group box or tab page follow only their container's Enabled
        /// state. With no excluded controls passed, every non-label, non-picture control in the
        /// collection gets pEnable.
        /// </summary>
        void SetEnabledExceptLabels(System.Windows.Forms.Control.ControlCollection pControls, bool pEnable, params Control[] pExcludedControls)
        {
            List<Control> excludedControls = new List<Control>();
            excludedControls.AddRange(pExcludedControls);
            foreach (Control c in pControls)
            {
                // The type test is exact. A control of a class derived from Label or PictureBox is
                // therefore not skipped and does get pEnable.
                if (!ContainsControlName(c, excludedControls) && c.GetType() != typeof(Label) && c.GetType() != typeof(PictureBox))
                {
                    c.Enabled = pEnable;
                }
            }
        }

        /// <summary>
        /// Scans pControls and stops at the first control whose Name equals pControl's Name,
        /// returning false for an empty list. Matching is by Name, not by reference, so any
        /// instance with the same name counts as excluded.
        /// </summary>
        bool ContainsControlName(Control pControl, List<Control> pControls)
        {
            bool returnValue = false;
            foreach (Control c in pControls)
            {
                if (c.Name == pControl.Name)
                {
                    returnValue = true;
                    break;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Apply runs before Close, so the dialog values are passed on while the form and its
        /// controls still exist.
        /// </summary>
        private void ApplyAndClose(object sender, EventArgs e)
        {
            Apply();
            Close();
        }

        /// <summary>
        /// This handler and the ones after it down to OnCloseClick only adapt Apply, Modify, Get,
        /// ToggleSelection and Close to the event-handler signature. They add no logic of their
        /// own.
        /// </summary>
        private void ApplyChanges(object sender, EventArgs e)
        {
            Apply();
        }

        private void ModifyChanges(object sender, EventArgs e)
        {
            Modify();
        }

        private void GetValues(object sender, EventArgs e)
        {
            Get();
        }

        private void OnToggleSelectionClick(object sender, EventArgs e)
        {
            ToggleSelection();
        }

        private void OnCloseClick(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Selects the item whose text equals pstring and falls back to the NotUsed entry. For
        /// example, with items A, B, NotUsed, a pstring of B gives index 1, while C is not found
        /// (-1) and gives index 2. If neither pstring nor NotUsed is present, the current selection
        /// is left as it was.
        /// </summary>
        void SelectComboItem(ComboBox pCombo, string pstring)
        {
            // Item matching uses string equality, so it is exact and case-sensitive. If an entry
            // appears twice, IndexOf returns the first.
            int notUsedIndex = pCombo.Items.IndexOf("NotUsed");

            int index = pCombo.Items.IndexOf(pstring);
            {
                if (index >= 0)
                    pCombo.SelectedIndex = index;
                else if (notUsedIndex >= 0)
                    pCombo.SelectedIndex = notUsedIndex;
            }
        }

        /// <summary>
        /// The components container is released only on an explicit Dispose, not from a finalizer.
        /// base.Dispose always runs, so the form's own controls and window handle are released in
        /// both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
