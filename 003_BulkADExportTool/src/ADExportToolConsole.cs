using System;

using SystemLibrary;

namespace BulkADExportTool
{
    /**
     * Console interface for bulk export tools.
     */
    class ADExportToolConsole : ConsoleApp
    {
        /**
         * Execute console command.
         * <param name="userCmdArgs">User command arguments.</param>
         */
        protected override void ExecuteCommand(Arguments userCmdArgs)
        {
            // Prints only this fixed message; userCmdArgs is not read.
            Console.WriteLine("Bulk Export Tool processed the command");
        }

        /**
         * Show extended help.
         */
        protected override void ShowExtendedHelp()
        {
            // Help text lists the accepted types and shows an example of the export command.
            Console.WriteLine("** export -t <AD object type> -f <file name>");
            Console.WriteLine("**       Export all objects of selected type from Active Directory into the file.");
            // The embedded newline plus WriteLine's own line ending leaves a blank line after this
            // text.
            Console.WriteLine("**       Where:\n");
            Console.WriteLine("**       <AD object type> := users | computers | groups | contacts\n");
            Console.WriteLine("**       <file name> := file name | path with file name\n");
            Console.WriteLine("**       Example: export -t users -f users.csv");
            Console.WriteLine("**       Export all users from Active Directory into the users.csv file.");

        }   /* end ShowExtendedHelp */

        /**
         * Get a console prompt.
         * <returns>The prompt string.</returns>
         */
        protected override string GetConsolePrompt()
        {
            // The trailing space separates the prompt from what the user types.
            return("Console: ");
        }
    }
}
