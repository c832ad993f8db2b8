/*
 * Drives the plug-in's settings form as a user would: private controls are fetched by reflection,
 * buttons are pressed with PerformClick, and the outcome is read from
 * PluginFormBase.CurrentValues, from the form's controls or from the parts that a plug-in run
 * makes. Modal pickers and the message box are answered from a timer armed before the click that
 * opens them, because ShowDialog blocks the test's thread until the dialog closes. Each test
 * starts from the empty model, folder and value table that Host sets up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using cs_net_lib;
using MibeTec;
using Tekla.Structures.Dialog;
using Tekla.Structures.Dialog.UIControls;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;
using Xunit;

/// <summary>
/// The settings dialog and the library's message dialog, with the forms open under Xvfb.
/// </summary>
public class DialogTests : Host
{
    /// <summary>
    /// Reads a non-public instance field declared on the object's runtime type. A misspelt name
    /// makes GetField return null, so the call fails with a NullReferenceException; a wrong T fails
    /// with an InvalidCastException.
    /// </summary>
    static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    /// <summary>
    /// Searches only the container's direct children. First throws if no button there carries
    /// exactly that text.
    /// </summary>
    static void Click(Control container, string text)
    {
        container.Controls.OfType<Button>().First(b => b.Text == text).PerformClick();
    }

    /// <summary>
    /// Answers the next modal dialog: the action gets the dialog once it is open.
    /// </summary>
    static void WhenModalOpens<TForm>(Action<TForm> answer) where TForm : Form
    {
        // A Windows Forms timer ticks through the message loop of the test's thread, which
        // ShowDialog keeps pumping, so the answer runs while the dialog is open. The timer polls
        // every 50 ms and stops at the first visible modal form of the type; if none ever opens,
        // it keeps ticking.
        var timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            TForm open = Application.OpenForms.OfType<TForm>().FirstOrDefault(f => f.Visible && f.Modal);
            if (open == null)
                return;
            timer.Stop();
            answer(open);
        };
        timer.Start();
    }

    /// <summary>
    /// Show is modeless, so the call returns with the controls created and the Load event already
    /// raised.
    /// </summary>
    static CSInvestigatingcutsandnichesm034Form OpenForm()
    {
        var form = new CSInvestigatingcutsandnichesm034Form();
        form.Show();
        return form;
    }

    [Fact]
    public void OpensWithEverySettingBoundAndTheFilterListsFilled()
    {
        // Filter files go into the model folder and its attributes subfolder. Every combo box is
        // expected to list both by name without extension, followed by NotUsed. Only the second
        // combo, whose key NFilter holds second, is expected to select a file.
        File.WriteAllText(Path.Combine(folder, "first." + L.M908538_2), "NAME A");
        File.WriteAllText(Path.Combine(folder, "attributes", "second." + L.M908538_2), "NAME B");
        PluginFormBase.CurrentValues["NFilter"] = "second";

        using (var form = OpenForm())
        {
            foreach (string combo in new[] { "firstFilterComboBox", "secondFilterComboBox", "thirdFilterComboBox" })
                Assert.Equal(new[] { "first", "second", "NotUsed" }, Field<ComboBox>(form, combo).Items.Cast<string>());
            Assert.Equal("NotUsed", Field<ComboBox>(form, "firstFilterComboBox").SelectedItem);
            Assert.Equal("second", Field<ComboBox>(form, "secondFilterComboBox").SelectedItem);
            Assert.Equal(typeof(MibeTec.Constants).Assembly.GetName().Version.ToString(), Field<Label>(form, "versionLabel").Text);

            Click(Field<OkApplyModifyGetOnOffCancel>(form, "okApplyControl"), "Apply");
        }
        // Apply must store a value under every StructuresField key of StructuresData and under no
        // other key, so the sorted key lists are compared. A field without the attribute would
        // fail here with a NullReferenceException.
        var keys = typeof(StructuresData).GetFields().Select(f => f.GetCustomAttribute<StructuresFieldAttribute>().AttributeName);
        Assert.Equal(keys.OrderBy(k => k), PluginFormBase.CurrentValues.Keys.OrderBy(k => k));
    }

    [Fact]
    public void PickButtonsOpenTheirPickerAndWriteTheChoice()
    {
        var fields = new[] { "firstValueTextBox", "secondValueTextBox", "thirdValueTextBox", "fourthValueTextBox", "fifthValueTextBox", "sixthValueTextBox" };
        var buttons = new[] { "firstButton", "secondButton", "thirdButton", "fourthButton", "fifthButton", "sixthButton" };
        using (var form = OpenForm())
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                // Even-indexed buttons are expected to open a list holding the profile HEA200, and
                // odd ones a list holding the material S355J2, both from the stub catalog. The
                // answer is armed before the click because the click blocks until the picker
                // closes.
                string choice = i % 2 == 0 ? "HEA200" : "S355J2";
                WhenModalOpens<Form>(picker =>
                {
                    picker.Controls.OfType<ListBox>().Single().SelectedItem = choice;
                    Click(picker, "OK");
                });
                Button button = Field<Button>(form, buttons[i]);
                // The button's tab page is brought to the front first, because PerformClick raises
                // Click only when the button can be selected, and a control on a hidden tab cannot
                // be. The cast assumes the button sits in a container placed directly on the page.
                Field<TabControl>(form, "mainTabControl").SelectedTab = (TabPage)button.Parent.Parent;
                button.PerformClick();
                Assert.Equal(choice, Field<TextBox>(form, fields[i]).Text);
            }
        }
    }

    [Fact]
    public void ButtonsHandTheValuesOnAndSetsRoundTrip()
    {
        Beam beam = ObliqueCut(Beam(0));
        var form = OpenForm();
        var buttons = Field<OkApplyModifyGetOnOffCancel>(form, "okApplyControl");
        TextBox name = Field<TextBox>(form, "firstTextBox"), comment = Field<TextBox>(form, "fourthTextBox");
        var switches = new[] { "firstCheckBox", "secondCheckBox" }.Select(c => Field<CheckBox>(form, c)).ToList();

        name.Text = "APPLIED";
        Click(buttons, "Apply");
        Assert.True(form.Visible);
        // Apply stores the values but leaves the form open.
        Assert.Equal("APPLIED", PluginFormBase.CurrentValues["cName"]);

        // On/Off sets both tick boxes on the first press and clears them on the second.
        Click(buttons, "On/Off");
        Assert.All(switches, s => Assert.True(s.Checked));
        Click(buttons, "On/Off");
        Assert.All(switches, s => Assert.False(s.Checked));

        name.Text = "MODIFIED";
        comment.Text = "not ticked";
        switches[0].Checked = true;
        // With only the first tick set, Modify is expected to store the name and an empty comment.
        // Get is then expected to load that empty comment back into the field.
        Click(buttons, "Modify");
        Assert.Equal("MODIFIED", PluginFormBase.CurrentValues["cName"]);
        Assert.Equal("", PluginFormBase.CurrentValues["cComment"]);
        Click(buttons, "Get");
        Assert.Equal("", comment.Text);

        var sets = Field<SaveLoad>(form, "saveLoadControl");
        sets.Controls.OfType<ComboBox>().Single().Text = "mine";
        // Loading the set saved as mine brings back the name typed before Save, undoing the later
        // change.
        Click(sets, "Save");
        name.Text = "CHANGED";
        Click(sets, "Load");
        Assert.Equal("MODIFIED", name.Text);

        Click(buttons, "OK");
        Assert.False(form.Visible);
        // OK hides the form, and the run that follows uses the stored name for the one part it
        // makes.
        Assert.Equal("MODIFIED", Assert.Single(Run(beam)).Name);

        form = OpenForm();
        Click(Field<OkApplyModifyGetOnOffCancel>(form, "okApplyControl"), "Cancel");
        Assert.False(form.Visible);
    }

    [Fact]
    public void EveryUdaTickShowsAndModifyTakesTheTickedValueAlone()
    {
        Beam beam = ObliqueCut(Beam(0));
        var form = OpenForm();
        GroupBox udas = Field<GroupBox>(form, "fifthGroupBox");
        Field<TabControl>(form, "mainTabControl").SelectedTab = (TabPage)udas.Parent;
        // Each tick must be the control found at its own centre, so no other control in the group
        // may cover it.
        foreach (CheckBox tick in udas.Controls.OfType<CheckBox>())
            Assert.Same(tick, udas.GetChildAtPoint(new System.Drawing.Point(tick.Left + tick.Width / 2, tick.Top + tick.Height / 2)));

        Field<CheckBox>(form, "fortySecondCheckBox").Checked = true;
        Field<TextBox>(form, "thirtySecondTextBox").Text = "ticked";
        Field<TextBox>(form, "thirtyFourthTextBox").Text = "not ticked";
        var buttons = Field<OkApplyModifyGetOnOffCancel>(form, "okApplyControl");
        // Modify stores the values before Cancel closes the form, so the run still sees them. Only
        // the ticked first UDA carries its text; the unticked one is written as an empty value.
        Click(buttons, "Modify");
        Click(buttons, "Cancel");

        Beam chamfer = Assert.Single(Run(beam));
        Assert.Equal("ticked", Attribute(chamfer, MibeTec.Constants.uda1DefaultName));
        Assert.Equal("", Attribute(chamfer, MibeTec.Constants.uda2DefaultName));
    }

    [Fact]
    public void TabMovesTheFocusF1HasTheTopicAndThePositionIsKept()
    {
        var form = OpenForm();
        TextBox name = Field<TextBox>(form, "firstTextBox");
        form.ActiveControl = name;
        // OnKeyPress is protected, so it is invoked by reflection with a tab character, and the
        // focus must then leave the name box.
        typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new KeyPressEventArgs('\t') });
        Assert.NotSame(name, form.ActiveControl);
        Assert.Equal("investigating_cuts_and_niches", Field<HelpProvider>(form, "helpProvider").GetHelpKeyword(form));

        // The position set before Close must come back on the next form, so it is kept between
        // instances.
        form.Location = new System.Drawing.Point(123, 77);
        form.Close();
        using (form = OpenForm())
            Assert.Equal(new System.Drawing.Point(123, 77), form.Location);
    }

    [Fact]
    public void MessageBoxDialogShowsItsMessageAndReportsCheckShowAfterOk()
    {
        using (var dialog = new MessageBoxDialog { MessageText = "hello" })
        {
            string shown = null;
            // The dialog is expected to hold one check box and one button. Ticking the box and
            // pressing the button must end ShowDialog with OK and leave CheckShow true.
            WhenModalOpens<MessageBoxDialog>(open =>
            {
                shown = open.Controls.OfType<Label>().First(l => l.Text == "hello").Text;
                open.Controls.OfType<CheckBox>().Single().Checked = true;
                open.Controls.OfType<Button>().Single().PerformClick();
            });

            Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            Assert.Equal("hello", shown);
            Assert.True(dialog.CheckShow);
        }
    }
}
