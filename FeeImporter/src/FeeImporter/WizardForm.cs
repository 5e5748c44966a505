/*
 * Shows one install in a single window. On Load it asks Module for the install's version info,
 * fills the install label and, when Module.Idb is set, has Module fill the combo box with clinic
 * databases. Choosing an entry switches Module to that database, then shows its version and lists
 * its fee schedule codes with their descriptions. The form keeps no database state of its own: it
 * goes through Module's static members.
 */
using System;
using System.Windows.Forms;
using FeeImporter.Classes;
using FeeImporter.Properties;

namespace FeeImporter
{
    /// <summary>
    /// The install's figures, its clinic databases, and the fee schedules of the chosen one.
    /// </summary>
    public class WizardForm : Form
    {
        private readonly string _powerPracticeDir;
        private readonly Label lblInstall = new Label { Left = 12, Top = 12, Width = 460, Height = 100 };
        /// <summary>
        /// Not readonly, because LoadClinicsDatabases takes it by ref, and C# allows passing a
        /// readonly field by ref only inside a constructor.
        /// </summary>
        private ComboBox cboDatabases = new ComboBox { Left = 12, Top = 120, Width = 460, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Label lblDatabase = new Label { Left = 12, Top = 152, Width = 460, Height = 36 };
        private readonly ListBox lstFeeSchedules = new ListBox { Left = 12, Top = 192, Width = 460, Height = 160 };

        public WizardForm(string powerPracticeDir)
        {
            _powerPracticeDir = powerPracticeDir;
            Text = "Fee Importer";
            ClientSize = new System.Drawing.Size(484, 364);
            Controls.AddRange(new Control[] { lblInstall, cboDatabases, lblDatabase, lstFeeSchedules });
            cboDatabases.SelectedIndexChanged += cboDatabases_SelectedIndexChanged;
            // The constructor only lays out the controls. All install reading waits for the Load
            // event.
            Load += WizardForm_Load;
        }

        private void WizardForm_Load(object sender, EventArgs e)
        {
            VersionInfo info = Module.GetPowerPracticeVersionInfo(_powerPracticeDir);
            // Main passes "" when no argument is given, so a missing or wrong folder ends here
            // with the message and Close.
            if (!info.IsPowerPtx)
            {
                MessageBox.Show(string.Format(Resources.WizardForm_btnBrowse_Click_Invalid_Power_Practice_directory___0_, _powerPracticeDir), Text);
                Close();
                return;
            }
            lblInstall.Text = string.Join(Environment.NewLine, new[]
            {
                string.Format(Resources.WizardForm_wpServersPage_CloseFromNext_Power_Practice_Path___0_, info.InstallDir),
                string.Format(Resources.WizardForm_wpServersPage_CloseFromNext_Program___0_, info.ProgramVersion),
                string.Format(Resources.WizardForm_wpServersPage_CloseFromNext_Power_Practice_Version___0_, info.FrontendVersion),
                string.Format(Resources.WizardForm_wpServersPage_CloseFromNext_Database_Type___0_, info.DatabaseType),
                string.Format(Resources.WizardForm_wpServersPage_CloseFromNext_Database_Name___0_, info.DatabaseName),
                string.Format(Resources.WizardForm_wpServersPage_CloseFromNext_Database_Version___0_, info.DatabaseVersion),
                info.ClinicName
            });
            // With a null Idb the install facts still show, but the combo box is left empty, so no
            // fee schedules can be listed.
            if (Module.Idb != null)
            {
                Module.SelectedDatabase = info.DatabaseName;
                Module.LoadClinicsDatabases(ref cboDatabases);
            }
        }

        private void cboDatabases_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Having no selection, or an item that is not a ClinicDbClass, leaves the labels and
            // list unchanged.
            var clinic = cboDatabases.SelectedItem as ClinicDbClass;
            if (clinic == null)
            {
                return;
            }
            Module.SelectedDatabase = clinic.DbName;
            // ChangeDatabase is called before GetDbVersion and GetFeeSchedules, so those calls
            // come after the switch.
            Module.ChangeDatabase(clinic.DbName);
            lblDatabase.Text = string.Format(Resources.WizardForm_cboDatabases_SelectedIndexChanged_Database_Name___0_, clinic.DbName) + Environment.NewLine +
                string.Format(Resources.WizardForm_cboDatabases_SelectedIndexChanged_Database_Version___0_, Module.GetDbVersion());
            // The codes are then read from the static FeeSchClass.FeeSchList, so this call must
            // come first. A null list there would make the foreach throw.
            Module.GetFeeSchedules(clinic.DbName);
            lstFeeSchedules.Items.Clear();
            foreach (string code in FeeSchClass.FeeSchList)
            {
                // A line reads, for example, "STD - Standard fees". Each code costs one more
                // Module call for its description.
                lstFeeSchedules.Items.Add(code + " - " + Module.GetFeeSchDescription(code));
            }
        }
    }
}
