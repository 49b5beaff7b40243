/*
 * Runs the console's export command: it checks the command name, turns the -t value into an index
 * into the form's object type names, requires a -f path, caps the row count for unregistered
 * copies and exports through ADManager. Problems are printed rather than thrown, and the help and
 * prompt methods supply the rest of the console text.
 */
using System;

using ADLibrary;
using SystemLibrary;

namespace BulkADExportTool
{
    /**
     * Console interface for bulk export tools.
     */
    class ADExportToolConsole : ConsoleApp
    {
        /**
         * Rows exported at most while the product is not registered.
         */
        private const int UnregisteredRowsLimit = 10;

        /**
         * Execute console command.
         * <param name="userCmdArgs">User command arguments.</param>
         */
        protected override void ExecuteCommand(Arguments userCmdArgs)
        {
            if (userCmdArgs.Command != "export")
            {
                Console.WriteLine("Unknown command \"" + userCmdArgs.Command + "\". Type help for the commands.");
                return;
            }

            string typeName = userCmdArgs["t"];
            // The match is exact and case-sensitive, so "Users" or a missing -t gives -1 and stops
            // the command; the index found is cast to ADObjectsType below, so the order of these
            // names must follow that enum.
            int typeIndex = Array.IndexOf(ADExportToolForm.ObjectTypeNames, typeName);
            if (typeIndex < 0)
            {
                Console.WriteLine("Give the AD object type after -t: users | computers | groups | contacts.");
                return;
            }

            string filePath = userCmdArgs["f"];
            if (string.IsNullOrEmpty(filePath))
            {
                Console.WriteLine("Give the file name after -f.");
                return;
            }

            // Unregistered copies export no more rows than the window does.
            RegistrationManager registrationManager = new RegistrationManager(ADExportToolForm.ProductGuid, new ADExportToolRegCodes());
            // Registered copies get -1, which the message below reads as no limit; any other
            // status gives 10.
            int rowsLimit = registrationManager.GetRegistrationStatus() == REGISTRATION_STATUS.REGISTERED ? -1 : UnregisteredRowsLimit;

            try
            {
                int count = new ADManager("", "", "").ExportADObjects((ADObjectsType)typeIndex, filePath, rowsLimit);
                // The unregistered note appears only when rowsLimit is not negative, e.g. "3 users
                // exported to u.csv (unregistered: 10 rows at most)".
                Console.WriteLine(count + " " + typeName + " exported to " + filePath +
                    (rowsLimit < 0 ? "" : " (unregistered: " + rowsLimit + " rows at most)"));
            }
            catch (Exception ex)
            {
                // Only the exception message is shown, and only export errors land here, since
                // registration runs before the try.
                Console.WriteLine("Export error: " + ex.Message);
            }

        }   /* end ExecuteCommand */

        /**
         * Show extended help.
         */
        protected override void ShowExtendedHelp()
        {
            Console.WriteLine("** export -t <AD object type> -f <file name>");
            Console.WriteLine("**       Export all objects of selected type from Active Directory into the file.");
            // The trailing "\n" with WriteLine's own newline leaves a blank line after these help
            // lines.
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
            return("Console: ");
        }
    }
}
