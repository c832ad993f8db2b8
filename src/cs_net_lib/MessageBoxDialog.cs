/*
 * Shows a fixed-size, always-on-top WinForms dialog with a message label, a second text label, a
 * checkbox and an OK button, plus a warning-type label that starts hidden. The constructor first
 * builds the controls, then sets the button and checkbox captions through CSLocalization, each
 * from a pair of text keys. Callers fill the labels through the public properties; clicking OK
 * sets DialogResult.OK and closes the form. CheckShow exposes the checkbox state so the caller can
 * read it once the dialog is dismissed.
 */
using System.Windows.Forms;
using Tekla.Structures.Dialog;

namespace cs_net_lib
{
    public class MessageBoxDialog : Form
    {
        private string FormName = string.Empty;

        /// <summary>
        /// Each pair is passed as the two arguments of CSLocalization.GetText in the constructor.
        /// </summary>
        private string[] okButtonText = { L.M466129_1, L.M466129_1_1subset};
        private string[] showCheckBoxText = { L.M466129_2, L.M466129_2_1subset};

        CSLocalization localization = null;

        private System.ComponentModel.IContainer components = null;
        private Button okButton;
        private Label messageText;
        private CheckBox showCheckBox;
        private Label typeOfWarning;
        private Label email;

        #region public properties

        public string EmailText
        {
            get { return this.email.Text; }
            set { this.email.Text = value; }
        }

        public string MessageText
        {
            get { return this.messageText.Text; }
            set { this.messageText.Text = value; }
        }

        public string TypeOfWarning
        {
            get { return this.typeOfWarning.Text; }
            set { this.typeOfWarning.Text = value; }
        }

        public bool CheckShow
        {
            get { return this.showCheckBox.Checked; }
        }

        public MessageBoxDialog()
        {
            // InitializeComponent has to run first: the caption assignments below dereference
            // okButton and showCheckBox, which are still null until it creates them.
            InitializeComponent();
            InitializeProperties();
            
            this.localization = new CSLocalization("");
            this.okButton.Text = localization.GetText(okButtonText[0], okButtonText[1]);
            this.showCheckBox.Text = localization.GetText(showCheckBoxText[0], showCheckBoxText[1]);
            this.TopMost = true; 
        }

 #endregion

        public void InitializeProperties()
        {
            FormName = string.Empty;
        }

        private void OnButtonOkClick(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and places them at fixed pixel positions inside a 417 by 145 client
        /// area; typeOfWarning starts hidden, and control names come from TextLookup.
        /// </summary>
        private void InitializeComponent()
        {
            this.okButton = new Button();
            this.messageText = new Label();
            this.showCheckBox = new CheckBox();
            this.typeOfWarning = new Label();
            this.email = new Label();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(12, 113);
            this.okButton.Name = TextLookup.asu(16965);
            this.okButton.Size = new System.Drawing.Size(90, 26);
            this.okButton.TabIndex = 0;
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OnButtonOkClick);
            // 
            // messageText
            // 
            this.messageText.AutoSize = true;
            this.messageText.Location = new System.Drawing.Point(12, 25);
            this.messageText.Name = TextLookup.asu(16983);
            this.messageText.Size = new System.Drawing.Size(0, 13);
            this.messageText.TabIndex = 4;
            // 
            // showCheckBox
            // 
            this.showCheckBox.AutoSize = true;
            this.showCheckBox.Location = new System.Drawing.Point(12, 90);
            this.showCheckBox.Name = TextLookup.asu(16987);
            this.showCheckBox.Size = new System.Drawing.Size(15, 14);
            this.showCheckBox.TabIndex = 5;
            this.showCheckBox.UseVisualStyleBackColor = true;
            // 
            // typeOfWarning
            // 
            this.typeOfWarning.AutoSize = true;
            this.typeOfWarning.Location = new System.Drawing.Point(108, 120);
            this.typeOfWarning.Name = TextLookup.asu(16993);
            this.typeOfWarning.Size = new System.Drawing.Size(82, 13);
            this.typeOfWarning.TabIndex = 6;
            this.typeOfWarning.Text = TextLookup.asu(17011);
            this.typeOfWarning.Visible = false;
            // 
            // email
            // 
            this.email.AutoSize = true;
            this.email.Location = new System.Drawing.Point(12, 48);
            this.email.Name = TextLookup.asu(17285);
            this.email.Size = new System.Drawing.Size(0, 13);
            this.email.TabIndex = 7;
            // 
            // MessageBoxDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(417, 145);
            this.Controls.Add(this.email);
            this.Controls.Add(this.typeOfWarning);
            this.Controls.Add(this.showCheckBox);
            this.Controls.Add(this.messageText);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = TextLookup.asu(17291);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
