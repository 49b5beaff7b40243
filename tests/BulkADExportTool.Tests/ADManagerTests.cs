/*
 * Runs exports through ADManager against the directory named by Domain and reads each resulting
 * CSV back with ADImportManager.ParseADObjects. This checks the written columns and row count with
 * the same parser the import side uses.
 */
using System;
using System.IO;
using System.Linq;
using ADLibrary;
using Xunit;

public class ADManagerTests
{
    // The domain and the Administrator's password of stubs/ad-standin.sh.
    const string Domain = "localhost/DC=example,DC=test";

    [Fact]
    public void ExportsAllGroupsWithCredentials()
    {
        string file = Path.GetTempFileName();
        // -1 is passed as the row limit, and the count must match the parsed rows and exceed ten,
        // so a ten-row cap would fail here.
        int count = new ADManager(Domain, @"EXAMPLE\Administrator", "Passw0rd.Export1").ExportADObjects(ADObjectsType.AD_GROUPS, file, -1);

        ADImportManager.ImportData data = ADImportManager.ParseADObjects(file);
        Assert.Equal(new object[] { "cn", "samaccountname", "grouptype", "description", "distinguishedname" }, data.m_keysArray.ToArray());
        Assert.Equal(count, data.m_ADObjects.Count);
        Assert.True(count > 10);
        Assert.Contains(data.m_ADObjects.Cast<System.Collections.Hashtable>(), row => (string)row["cn"] == "Sales");
    }

    [Fact]
    public void WrongCredentialsReachTheCaller()
    {
        // The path is a fresh name instead of GetTempFileName, which creates the file, so the
        // check below can show that a failed login leaves nothing behind.
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
        Assert.ThrowsAny<Exception>(() =>
            new ADManager(Domain, @"EXAMPLE\Administrator", "wrong").ExportADObjects(ADObjectsType.AD_USERS, file, 10));
        Assert.False(File.Exists(file));
    }
}
