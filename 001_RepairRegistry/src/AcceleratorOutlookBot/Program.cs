using RepairRegistry;
using System;
using System.Linq;
using System.Windows.Forms;

namespace AcceleratorOutlookBot
{
    static class Program
    {
        /// <summary>
        /// The edition comes from this build's assembly Guid; /StartMinimized (the auto start entry)
        /// opens the main form minimized.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            AppConstants.AccType = Utils.GetAcceleratorType();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain(args.Contains(AppConstants.StartMinimized, StringComparer.OrdinalIgnoreCase)));
        }
    }
}
