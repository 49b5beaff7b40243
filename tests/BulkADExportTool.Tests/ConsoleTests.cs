/*
 * Starts BulkADExportTool.exe under mono as a separate process and checks both what it prints and
 * the CSV it writes. RunProgram closes standard input at once, so the program's command prompt
 * reads end of input, and the captured output therefore ends with that prompt text.
 */
using System;
using System.Diagnostics;
using System.IO;
using ADLibrary;
using Xunit;

public class ConsoleTests
{
    // Starts the program as a user would, with the given arguments and no further input.
    static string RunProgram(string arguments)
    {
        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BulkADExportTool.exe") + "\" " + arguments);
        start.UseShellExecute = false;
        start.RedirectStandardInput = true;
        start.RedirectStandardOutput = true;
        using (Process process = Process.Start(start))
        {
            // Closing input before reading output means a program waiting for a command sees end
            // of input instead of blocking the test forever.
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            // The program gets one minute to exit; if it is still running, the assertion fails
            // instead of the run hanging.
            Assert.True(process.WaitForExit(60000));
            return output;
        }
    }

    [Fact]
    public void ExportsGroupsFromTheCommandLine()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
        string output = RunProgram("export -t groups -f " + file);

        // The count is fixed at 10, the same limit an unregistered copy keeps in
        // RegistrationTests.
        Assert.StartsWith("10 groups exported to " + file, output);
        Assert.EndsWith("Console: ", output);
        ADImportManager.ImportData data = ADImportManager.ParseADObjects(file);
        Assert.Equal("grouptype", data.m_keysArray[2]);
        Assert.Equal(10, data.m_ADObjects.Count);
    }

    [Fact]
    public void RefusesAWrongType()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
        Assert.StartsWith("Give the AD object type after -t", RunProgram("export -t printers -f " + file));
        // A rejected type must stop before any file is created.
        Assert.False(File.Exists(file));
    }
}
