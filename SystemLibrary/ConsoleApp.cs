namespace SystemLibrary
{
    using System;

    /// <summary>
    /// Typed-command console: shows a prompt, reads a line and runs it.
    /// </summary>
    public abstract class ConsoleApp
    {
        /// <summary>
        /// Runs the console until "exit" or the end of input.
        /// </summary>
        /// <param name="firstCommand">The command to run first, or null.</param>
        public void Run(Arguments firstCommand)
        {
            if (firstCommand != null && !RunCommand(firstCommand))
            {
                return;
            }

            while (true)
            {
                Console.Write(GetConsolePrompt());
                string line = Console.ReadLine();
                if (line == null)
                {
                    return;
                }

                string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0 && !RunCommand(new Arguments(words)))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Runs one command.
        /// </summary>
        /// <param name="command">The command's arguments.</param>
        /// <returns>False when the command ends the console.</returns>
        bool RunCommand(Arguments command)
        {
            if (command.Command == "exit")
            {
                return false;
            }

            if (command.Command == "help")
            {
                Console.WriteLine("** help");
                Console.WriteLine("**       Show this help.");
                Console.WriteLine("** exit");
                Console.WriteLine("**       Leave the console.");
                ShowExtendedHelp();
            }
            else
            {
                ExecuteCommand(command);
            }

            return true;
        }

        /// <summary>
        /// Executes a console command.
        /// </summary>
        /// <param name="userCmdArgs">User command arguments.</param>
        protected abstract void ExecuteCommand(Arguments userCmdArgs);

        /// <summary>
        /// Shows the help of the commands of this console.
        /// </summary>
        protected abstract void ShowExtendedHelp();

        /// <summary>
        /// Gets the console prompt.
        /// </summary>
        protected abstract string GetConsolePrompt();
    }
}
