using System;
using System.Collections;
using System.IO;
using ADLibrary;
using Xunit;

public class ImportCSVTests
{
    static ADImportManager.ImportData Parse(string text)
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, text);
        return ADImportManager.ParseADObjects(file);
    }

    static Hashtable Row(ADImportManager.ImportData data, int index)
    {
        return (Hashtable)data.m_ADObjects[index];
    }

    [Fact]
    public void TakesTheDelimiterFromTheHeader()
    {
        ADImportManager.ImportData data = Parse("CN,Mail\na;b,c@x\n");
        Assert.Equal(new object[] { "cn", "mail" }, data.m_keysArray.ToArray());
        Assert.Equal("a;b", Row(data, 0)["cn"]);
    }

    [Fact]
    public void KeepsTheDelimiterAndDoubledQuotesOfAQuotedField()
    {
        ADImportManager.ImportData data = Parse("cn;description;sn\nx;\"a;b \"\"q\"\"\";z\n");
        Assert.Equal("\"a;b \"q\"\"", Row(data, 0)["description"]);
        Assert.Equal("z", Row(data, 0)["sn"]);
    }

    [Fact]
    public void PadsShortRows()
    {
        ADImportManager.ImportData data = Parse("cn;mail;sn\na\n");
        Assert.Equal("", Row(data, 0)["mail"]);
        Assert.Equal("", Row(data, 0)["sn"]);
    }

    [Fact]
    public void RefusesAHeaderWithoutANamingColumn()
    {
        Assert.ThrowsAny<Exception>(() => Parse("mail;sn\na@x;b\n"));
    }
}
