using System;
using System.Windows.Forms;
using FeeImporter.Classes;

namespace FeeImporter
{
    static class Program
    {
        /// <summary>
        /// The install folder is the first argument.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Module.InitLog();
            Application.EnableVisualStyles();
            Application.Run(new WizardForm(args.Length > 0 ? args[0] : ""));
        }
    }
}
