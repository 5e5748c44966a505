using System.Collections.Generic;

namespace FeeImporter.Classes
{
    /// <summary>
    /// The fee schedule codes of the selected database, as GetFeeSchedules left them.
    /// </summary>
    public class FeeSchClass
    {
        public static List<string> FeeSchList { get; set; }
    }
}
