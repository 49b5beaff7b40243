using System;
using System.Drawing;
using System.Windows.Forms;

namespace ADLibrary
{
    /// <summary>
    /// Dialog for the domain and the credentials; empty values mean the current domain and credentials.
    /// </summary>
    public class DomainInfoForm : Form
    {
        TextBox m_domainBox = new TextBox();
        TextBox m_userNameBox = new TextBox();
        TextBox m_passwordBox = new TextBox();

        /// <summary>
        /// Accepted domain.
        /// </summary>
        string m_domain = "";

        /// <summary>
        /// Accepted user name.
        /// </summary>
        string m_userName = "";

        /// <summary>
        /// Accepted password.
        /// </summary>
        string m_password = "";

        /// <summary>
        /// Initializes a new instance of the DomainInfoForm class.
        /// </summary>
        public DomainInfoForm()
        {
            Button okButton = new Button();
            Button cancelButton = new Button();

            Text = "Domain";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(340, 150);

            string[] labels = { "Domain:", "User name:", "Password:" };
            TextBox[] boxes = { m_domainBox, m_userNameBox, m_passwordBox };
            for (int i = 0; i < boxes.Length; i++)
            {
                Controls.Add(new Label { Text = labels[i], Location = new Point(10, 14 + i * 30), AutoSize = true });
                boxes[i].SetBounds(90, 10 + i * 30, 240, 20);
                Controls.Add(boxes[i]);
            }
            m_domainBox.Name = "domainBox";
            m_userNameBox.Name = "userNameBox";
            m_passwordBox.Name = "passwordBox";
            m_passwordBox.UseSystemPasswordChar = true;

            okButton.Name = "okButton";
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.SetBounds(170, 115, 75, 25);
            okButton.Click += new EventHandler(OkButton_Click);
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.SetBounds(255, 115, 75, 25);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            // Each showing starts from the values accepted before, so Cancel leaves them.
            VisibleChanged += delegate
            {
                if (!Visible)
                {
                    return;
                }
                m_domainBox.Text = m_domain;
                m_userNameBox.Text = m_userName;
                m_passwordBox.Text = m_password;
            };
        }

        /// <summary>
        /// Gets the domain: empty for the current domain.
        /// </summary>
        public string Domain
        {
            get { return m_domain; }
        }

        /// <summary>
        /// Gets the user name: empty for the current credentials.
        /// </summary>
        public string UserName
        {
            get { return m_userName; }
        }

        /// <summary>
        /// Gets the password.
        /// </summary>
        public string Password
        {
            get { return m_password; }
        }

        /// <summary>
        /// Accepts the entered values.
        /// </summary>
        void OkButton_Click(object sender, EventArgs e)
        {
            m_domain = m_domainBox.Text.Trim();
            m_userName = m_userNameBox.Text.Trim();
            m_password = m_passwordBox.Text;
        }
    }
}
