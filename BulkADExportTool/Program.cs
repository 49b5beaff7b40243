using System;
using System.Windows.Forms;

using SystemLibrary;

namespace BulkADExportTool
{
    /**
     * Main program class.
     */
    public class Program
    {
        /**
         * Main program entry method.
         */
        [STAThread]
        static void Main()
        {
            // process command line arguments
            string [] args = Environment.GetCommandLineArgs();

            // GetCommandLineArgs puts the program path at index 0, so the copy is one shorter and
            // holds only the user's arguments.
            String [] cmdArgs = new String[args.Length - 1];

            for (int i = 1; i < args.Length; i++)
            {
                cmdArgs[i-1] = args[i];
            }

            // Given arguments are the console's first command, and the console goes on in place
            // of the window.
            Arguments arguments = new Arguments(cmdArgs);
            if (cmdArgs.Length > 0)
            {
                new ADExportToolConsole().Run(arguments);
                return;
            }

            // normal logic
            Application.EnableVisualStyles();
            // Must run before any window is created.
            Application.SetCompatibleTextRenderingDefault(false);

            Application.Run(new ADExportToolForm());

        }   /* end main */

    }   /* end class */

}   /* end namespace */
