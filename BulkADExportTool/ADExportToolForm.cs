/*
 * Builds the main window of the export tool and connects its controls to ADManager: the chosen
 * object type and file path go to ExportADObjects, and the count or the error goes to the status
 * bar and the log. The constructor sets the registration fields inherited from BaseAppForm, and
 * Load checks them. ShowRegistrationState reads them to mark an unregistered copy, and each export
 * uses them as its row limit. The domain and credentials come from the base's domain dialog when
 * there is one, else from the current session.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using ADLibrary;
using BaseApplication;
using SystemLibrary;

namespace BulkADExportTool
{
    /**
     * Main window: exports all objects of the selected type from Active Directory into a file.
     */
    internal class ADExportToolForm : BaseAppForm
    {
        /**
         * Product GUID; the registration code is kept under it.
         */
        internal const string ProductGuid = "{F39DC8A6-DDB4-41B5-B84C-D00F63066C18}";

        /**
         * Object type names, in ADObjectsType order.
         */
        internal static readonly string[] ObjectTypeNames = { "users", "contacts", "groups", "computers" };

        /// <summary>
        /// Its selected index is cast straight to ADObjectsType, which ADManager uses to pick a
        /// filter and a column set, so ObjectTypeNames must keep that order.
        /// </summary>
        private ComboBox m_typeList = new ComboBox();
        private TextBox m_fileBox = new TextBox();
        private Label m_statusLabel = new Label();

        /**
         * Constructor.
         */
        public ADExportToolForm() : base("BulkADExportTool")
        {
            // These base fields are set before the RegistrationManager is built from them; it
            // keeps the code under HKEY_CURRENT_USER\Software\ followed by this GUID.
            m_productGuid = ProductGuid;
            m_productRegCodes = new ADExportToolRegCodes();
            m_registrationManager = new RegistrationManager(m_productGuid, m_productRegCodes);
            m_helpFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BulkADExportTool.html");

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File");
            ToolStripMenuItem helpMenu = new ToolStripMenuItem("&Help");
            // Without a domain dialog this item does nothing, and each export then uses the
            // current domain and credentials.
            fileMenu.DropDownItems.Add("&Domain...", null, delegate { if (m_domainInfoForm != null) m_domainInfoForm.ShowDialog(this); });
            fileMenu.DropDownItems.Add("E&xit", null, delegate { Close(); });
            helpMenu.DropDownItems.Add("&Register", null, delegate(object sender, EventArgs e)
            {
                // The title and status bar are redrawn after the registration step so they follow
                // the current m_limitedFunctionality.
                ProcessRegisterToolStripMenuItemClick(sender, e);
                ShowRegistrationState();
            });
            helpMenu.DropDownItems.Add("&Help", null, delegate { ShowHelp(); });
            helpMenu.DropDownItems.Add("Send &feedback", null, delegate { ShowFeedbackForm(); });
            menu.Items.Add(fileMenu);
            menu.Items.Add(helpMenu);

            Button saveAsButton = new Button();
            Button exportButton = new Button();
            m_typeList.Name = "typeList";
            // DropDownList with index 0 set means a type is always selected, so the cast at export
            // never sees -1.
            m_typeList.DropDownStyle = ComboBoxStyle.DropDownList;
            m_typeList.Items.AddRange(ObjectTypeNames);
            m_typeList.SelectedIndex = 0;
            m_typeList.SetBounds(100, 40, 150, 20);
            m_fileBox.Name = "fileBox";
            m_fileBox.SetBounds(100, 75, 280, 20);
            saveAsButton.Text = "Save as...";
            saveAsButton.SetBounds(390, 73, 80, 25);
            saveAsButton.Click += new EventHandler(SaveAsButton_Click);
            exportButton.Name = "exportButton";
            exportButton.Text = "Export";
            exportButton.SetBounds(390, 110, 80, 25);
            exportButton.Click += new EventHandler(ExportButton_Click);
            m_statusLabel.Name = "statusLabel";
            m_statusLabel.Dock = DockStyle.Bottom;
            m_statusLabel.BorderStyle = BorderStyle.Fixed3D;

            Controls.Add(new Label { Text = "Object type:", Location = new Point(10, 43), AutoSize = true });
            Controls.Add(new Label { Text = "File:", Location = new Point(10, 78), AutoSize = true });
            Controls.AddRange(new Control[] { m_typeList, m_fileBox, saveAsButton, exportButton, m_statusLabel, menu });
            MainMenuStrip = menu;
            AcceptButton = exportButton;
            ClientSize = new Size(480, 175);
            Text = "Bulk AD Export Tool";

            Load += new EventHandler(ADExportToolForm_Load);
        }

        /**
         * Checks the registration on start; an expired product closes the window.
         */
        void ADExportToolForm_Load(object sender, EventArgs e)
        {
            // A failed restriction check closes the window before any export can run.
            if (!CheckProductRestriction())
            {
                Close();
                return;
            }
            ShowRegistrationState();
        }

        /**
         * Shows in the title whether the copy is registered.
         */
        void ShowRegistrationState()
        {
            Text = "Bulk AD Export Tool" + (m_limitedFunctionality ? " - unregistered, " + m_rowsFromAD_RegLimit + " rows at most" : "");
            m_statusLabel.Text = m_limitedFunctionality ? "Unregistered copy: each export writes " + m_rowsFromAD_RegLimit + " rows at most." : "";
        }

        /**
         * Lets the user choose the file.
         */
        void SaveAsButton_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
                dialog.FileName = m_fileBox.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    m_fileBox.Text = dialog.FileName;
                }
            }
        }

        /**
         * Exports the objects of the selected type into the file.
         */
        void ExportButton_Click(object sender, EventArgs e)
        {
            string filePath = m_fileBox.Text.Trim();
            if (filePath.Length == 0)
            {
                m_statusLabel.Text = "Please enter the file name.";
                return;
            }

            if (m_domainInfoForm != null)
            {
                // A new ADManager on each export picks up the values last accepted in the domain
                // dialog; Cancel there keeps the earlier ones.
                m_ADManager = new ADManager(m_domainInfoForm.Domain, m_domainInfoForm.UserName, m_domainInfoForm.Password);
            }
            else
            {
                m_ADManager = new ADManager("", "", "");
            }

            try
            {
                m_timer.Start();
                // The header line is not counted against the limit: a limit of 5 writes the header
                // and 5 rows and returns 5, and a negative limit exports every object.
                int count = m_ADManager.ExportADObjects((ADObjectsType)m_typeList.SelectedIndex, filePath, m_rowsFromAD_RegLimit);
                m_timer.Stop();
                m_logger.WriteToLog(LogLevel.INF, count + " " + m_typeList.Text + " exported to \"" + filePath + "\" in " + m_timer.Duration + " s.");
                m_statusLabel.Text = count + " " + m_typeList.Text + " exported to " + filePath +
                    (m_limitedFunctionality ? " (unregistered: " + m_rowsFromAD_RegLimit + " rows at most)" : "");
            }
            catch (Exception ex)
            {
                // Directory and file errors both land here; the file is written only after the
                // search ends, so a failed search writes nothing.
                m_logger.WriteToLog(LogLevel.ERR, "Could not export the " + m_typeList.Text + ".", ex);
                m_statusLabel.Text = "Export error: " + ex.Message;
            }

        }   /* end ExportButton_Click */

    }   /* end class */

}   /* end namespace */
