namespace FeeImporter.Classes
{
    /// <summary>
    /// A clinic database as the databases combo box lists it.
    /// </summary>
    public class ClinicDbClass
    {
        public string DbName { get; set; }
        public string ClinicName { get; set; }
        public string DbVersion { get; set; }
        public string DbType { get; set; }

        public override string ToString()
        {
            return DbName + " - " + ClinicName;
        }
    }
}
