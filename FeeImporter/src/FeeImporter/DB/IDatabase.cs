using System.Collections;
using System.Collections.Generic;

namespace FeeImporter.DB
{
    /// <summary>
    /// A connection to an install's database, whatever its engine.
    /// </summary>
    public interface IDatabase
    {
        void ChangeDatabase(string dbname);
        object GetValue(string sql);
        bool RecExists(string sql);
        /// <summary>Clinic database name -> clinic name, clinic databases only.</summary>
        SortedList MyDatabases(string sql);
        List<string> GetFeeSchedules();
        string GetFeeDesc(string code);
        string GetClinicName(string dbname);
    }
}
