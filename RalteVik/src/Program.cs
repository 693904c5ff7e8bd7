using System;
using System.IO;
using System.Windows.Forms;
using Logger;

namespace RalteVik
{
    static class Program
    {
        /// <summary>
        /// Working folder for EML files made during the export; the log file lies in it too.
        /// </summary>
        internal static readonly string TempPath = Path.Combine(Path.GetTempPath(), "RalteVik");
        internal static readonly ExceptionLogger LogObj = new ExceptionLogger(Path.Combine(TempPath, "RalteVik.log"));

        /// <summary>
        /// RalteVik.exe &lt;reader kind&gt; &lt;source file&gt; opens the destination screen for that source.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            Models.Readers objReader;
            if (args.Length != 2 || !Enum.TryParse(args[0], true, out objReader) || !File.Exists(args[1]))
            {
                Console.Error.WriteLine("Usage: RalteVik.exe <" + string.Join("|", Enum.GetNames(typeof(Models.Readers))) + "> <source file>");
                return 1;
            }
            ExportProgress.Reader = objReader;
            Application.EnableVisualStyles();
            Application.Run(new DestinationForm(Path.GetFullPath(args[1])));
            return 0;
        }
    }
}
