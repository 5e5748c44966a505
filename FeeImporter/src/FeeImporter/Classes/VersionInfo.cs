/*
 * Holds what an install check found. WizardForm_Load stops at IsPowerPtx and shows most of the
 * other values in its install label.
 */
namespace FeeImporter.Classes
{
    /// <summary>
    /// What GetPowerPracticeVersionInfo found out about an install.
    /// </summary>
    public class VersionInfo
    {
        public string InstallDir { get; set; }
        public string FrontendPath { get; set; }
        public string FrontendVersion { get; set; }
        public string ProgramVersion { get; set; }
        public int FEECOLUMNCOUNT { get; set; }
        /// <summary>
        /// WizardForm_Load tests only this field: when it is false, the form shows an
        /// invalid-folder message and closes.
        /// </summary>
        public bool IsPowerPtx { get; set; }
        public string ServerPath { get; set; }
        public string DatabaseType { get; set; }
        public string DatabaseName { get; set; }
        public string DatabaseVersion { get; set; }
        public string ClinicName { get; set; }
    }
}
