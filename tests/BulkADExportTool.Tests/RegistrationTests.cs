/*
 * Checks product registration against throwaway keys under HKCU\Software, each named by a fresh
 * GUID that WithProductKey deletes afterwards. TestCodes fills the code table with the Base64
 * SHA-384 hash of one test code, so only that code should register. RestrictionForm puts a given
 * manager into a BaseAppForm so a test can read the row limit that CheckProductRestriction sets.
 * Unregistered or wrongly coded copies keep a limit of 10, and a registered copy gets -1.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using BaseApplication;
using BulkADExportTool;
using Microsoft.Win32;
using SystemLibrary;
using Xunit;

public class RegistrationTests
{
    const string TestCode = "TEST-CODE-0001";

    // A table holding the hash of the test's own code only.
    class TestCodes : ProductRegisterCodes
    {
        public TestCodes()
        {
            using (SHA384 sha = SHA384.Create())
            {
                // The table is keyed by the hash of the code's UTF-8 bytes, not by the code text.
                m_productGuids.Add(Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(TestCode))), 1);
            }
        }
    }

    class RestrictionForm : BaseAppForm
    {
        public RestrictionForm(RegistrationManager manager) : base("RegistrationTests")
        {
            m_registrationManager = manager;
        }

        public int CheckedRowsLimit()
        {
            // CheckProductRestriction must return true before its limit field is read.
            Assert.True(CheckProductRestriction());
            return m_rowsFromAD_RegLimit;
        }
    }

    static void WithProductKey(Action<string> test)
    {
        string guid = Guid.NewGuid().ToString("B");
        try
        {
            test(guid);
        }
        finally
        {
            // Passing false lets a test that never created the key clean up without an exception.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + guid, false);
        }
    }

    static void StoreCode(string guid, string code)
    {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\" + guid))
        {
            key.SetValue("RegistrationCode", code);
        }
    }

    [Fact]
    public void ProductTableRefusesAMadeUpCode()
    {
        // A made-up code must not pass the shipped code table.
        Assert.False(new ADExportToolRegCodes().IsValidCode("ABCD-EFGH-1234-5678"));
    }

    [Fact]
    public void UnregisteredCopyKeepsTheTrialLimit()
    {
        WithProductKey(guid =>
        {
            RegistrationManager manager = new RegistrationManager(guid, new TestCodes());
            Assert.Equal(REGISTRATION_STATUS.UNREGISTERED_LIMITED_FUNCTIONALITY, manager.GetRegistrationStatus());
            // Appending X makes a near-miss code, and the status is read again from the same
            // manager.
            StoreCode(guid, TestCode + "X");
            Assert.Equal(REGISTRATION_STATUS.UNREGISTERED_LIMITED_FUNCTIONALITY, manager.GetRegistrationStatus());
            using (RestrictionForm form = new RestrictionForm(manager))
            {
                Assert.Equal(10, form.CheckedRowsLimit());
            }
        });
    }

    [Fact]
    public void StoredCodeRegistersAndLiftsTheLimit()
    {
        WithProductKey(guid =>
        {
            StoreCode(guid, TestCode);
            RegistrationManager manager = new RegistrationManager(guid, new TestCodes());
            Assert.Equal(REGISTRATION_STATUS.REGISTERED, manager.GetRegistrationStatus());
            using (RestrictionForm form = new RestrictionForm(manager))
            {
                // -1 is the lifted limit, in contrast to 10 for an unregistered copy.
                Assert.Equal(-1, form.CheckedRowsLimit());
            }
        });
    }
}
