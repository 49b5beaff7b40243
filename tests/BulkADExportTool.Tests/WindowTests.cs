/*
 * Drives ADExportToolForm as a user would. Find looks up controls by name through the whole
 * control tree, and Export picks a type, types a file name, clicks Export and returns the status
 * text. The assembly attribute turns off parallel runs, so no two tests in this assembly run at
 * once.
 */
using System.IO;
using System.Windows.Forms;
using ADLibrary;
using BulkADExportTool;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class WindowTests
{
    internal static T Find<T>(Control parent, string name) where T : Control
    {
        // Nested controls are searched too and the first match is taken; a missing name throws
        // IndexOutOfRangeException.
        return (T)parent.Controls.Find(name, true)[0];
    }

    static string Export(ADExportToolForm form, int typeIndex, string file)
    {
        Find<ComboBox>(form, "typeList").SelectedIndex = typeIndex;
        Find<TextBox>(form, "fileBox").Text = file;
        Find<Button>(form, "exportButton").PerformClick();
        return Find<Label>(form, "statusLabel").Text;
    }

    [Fact]
    public void ExportsTenUsersWhileUnregistered()
    {
        string file = Path.GetTempFileName();
        using (ADExportToolForm form = new ADExportToolForm())
        {
            form.Show();
            Assert.Contains("unregistered", form.Text);
            // Index 0 of typeList gives users, and while unregistered the export stops at ten
            // rows.
            Assert.StartsWith("10 users exported to " + file, Export(form, 0, file));
        }

        ADImportManager.ImportData data = ADImportManager.ParseADObjects(file);
        Assert.Equal(new object[] { "cn", "samaccountname", "givenname", "sn", "displayname", "mail", "description", "distinguishedname" },
            data.m_keysArray.ToArray());
        Assert.Equal(10, data.m_ADObjects.Count);
    }

    [Fact]
    public void RefusesAnEmptyFileName()
    {
        using (ADExportToolForm form = new ADExportToolForm())
        {
            form.Show();
            // Whitespace alone counts as no file name.
            Assert.Equal("Please enter the file name.", Export(form, 2, "  "));
        }
    }

    class HelpPathForm : ADExportToolForm
    {
        /// <summary>
        /// Exposes m_helpFilePath to the test through a subclass.
        /// </summary>
        public string HelpFilePath { get { return m_helpFilePath; } }
    }

    [Fact]
    public void HelpFileLiesBesideTheProgram()
    {
        using (HelpPathForm form = new HelpPathForm())
        {
            Assert.True(File.Exists(form.HelpFilePath), form.HelpFilePath);
            // The help file must sit in the same folder as the program.
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(form.HelpFilePath), "BulkADExportTool.exe")));
        }
    }
}
