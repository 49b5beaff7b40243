/*
 * Writes one error entry with a unique marker, closes the Logger before reading its file, and
 * checks that level, text and exception appear on one line.
 */
using System;
using System.IO;
using SystemLibrary;
using Xunit;

public class LoggerTests
{
    [Fact]
    public void WritesLevelTextAndException()
    {
        Logger logger = new Logger("LoggerTests");
        string marker = Guid.NewGuid().ToString();
        logger.WriteToLog(LogLevel.ERR, "failed " + marker, new InvalidOperationException("boom"));
        logger.Close();

        string log = File.ReadAllText(logger.FilePath);
        Assert.Contains("[ERR] failed " + marker + " System.InvalidOperationException: boom", log);
    }
}
