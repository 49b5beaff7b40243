/*
 * Checks ADImportManager.ParseADObjects on small CSV texts written to temp files: the delimiter
 * comes from the header, quoted fields are unquoted, short rows are padded and a header without cn
 * is refused. After parsing, Parse reopens each file with no sharing allowed, so a parser that
 * leaves the file open fails every test that uses it.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading.Tasks;
using ADLibrary;
using Xunit;

public class ImportCSVTests
{
    static ADImportManager.ImportData Parse(string text)
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, text);
        try
        {
            return ADImportManager.ParseADObjects(file);
        }
        finally
        {
            // Fails while the parser still holds the file open.
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
        }
    }

    static Hashtable Row(ADImportManager.ImportData data, int index)
    {
        return (Hashtable)data.m_ADObjects[index];
    }

    [Fact]
    public void TakesTheDelimiterFromTheHeader()
    {
        // The header uses a comma, so the semicolon in the data row stays inside cn, and header
        // names come back lower-cased.
        ADImportManager.ImportData data = Parse("CN,Mail\na;b,c@x\n");
        Assert.Equal(new object[] { "cn", "mail" }, data.m_keysArray.ToArray());
        Assert.Equal("a;b", Row(data, 0)["cn"]);
    }

    [Fact]
    public void UnquotesQuotedFieldsKeepingTheirDelimiterAndQuotes()
    {
        // Inside a quoted field a doubled quote becomes one quote and a semicolon stays text; two
        // quotes alone give an empty string.
        ADImportManager.ImportData data = Parse("cn;description;sn;mail\n\"\"\"x\"\"\";\"a;b \"\"q\"\"\";\"\";z\n");
        Assert.Equal("\"x\"", Row(data, 0)["cn"]);
        Assert.Equal("a;b \"q\"", Row(data, 0)["description"]);
        Assert.Equal("", Row(data, 0)["sn"]);
        Assert.Equal("z", Row(data, 0)["mail"]);
    }

    [Fact]
    public async Task SplitsAQuotedFieldHoldingAnUnderscoreDelimiter()
    {
        // Parsing runs as a task raced against a ten-second delay, so a parser that loops on this
        // input fails instead of hanging.
        Task<ADImportManager.ImportData> parse = Task.Run(() => Parse("cn_description\nx_\"a_b\"\n"));
        Assert.Same(parse, await Task.WhenAny(parse, Task.Delay(10000)));
        Assert.Equal("a_b", Row(await parse, 0)["description"]);
    }

    [Fact]
    public void PadsShortRows()
    {
        // The row holds only cn; mail and sn must still be present as empty strings.
        ADImportManager.ImportData data = Parse("cn;mail;sn\na\n");
        Assert.Equal("", Row(data, 0)["mail"]);
        Assert.Equal("", Row(data, 0)["sn"]);
    }

    [Fact]
    public void RefusesAHeaderWithoutANamingColumn()
    {
        // Assert.Throws demands exactly System.Exception, not a subtype.
        Assert.Throws<Exception>(() => Parse("mail;sn\na@x;b\n"));
    }
}
