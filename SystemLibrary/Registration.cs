namespace SystemLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows.Forms;
    using Microsoft.Win32;

    /// <summary>
    /// Registration status of a product.
    /// </summary>
    public enum REGISTRATION_STATUS
    {
        REGISTERED,
        UNREGISTERED_LIMITED_FUNCTIONALITY,
        UNREGISTERED_STOP_PROGRAM
    }

    /// <summary>
    /// Registration code table of a product. Subclasses fill m_productGuids with the Base64 of
    /// the SHA-384 hash of each valid code.
    /// </summary>
    public class ProductRegisterCodes
    {
        /// <summary>
        /// Hashed registration codes of the product.
        /// </summary>
        protected Dictionary<string, int> m_productGuids = new Dictionary<string, int>();

        /// <summary>
        /// Tells whether a code entered by the user is one of this product's codes.
        /// </summary>
        /// <param name="code">The entered code.</param>
        public bool IsValidCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }

            using (SHA384 sha = SHA384.Create())
            {
                return m_productGuids.ContainsKey(Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(code))));
            }
        }
    }

    /// <summary>
    /// Keeps the registration code of a product in the user's registry.
    /// </summary>
    public class RegistrationManager
    {
        /// <summary>
        /// Registry value that holds the code.
        /// </summary>
        private const string CodeValueName = "RegistrationCode";

        /// <summary>
        /// Registry key of the product, under HKEY_CURRENT_USER.
        /// </summary>
        private string m_keyPath;

        /// <summary>
        /// Code table of the product.
        /// </summary>
        private ProductRegisterCodes m_codes;

        /// <summary>
        /// Initializes a new instance of the RegistrationManager class.
        /// </summary>
        /// <param name="productGuid">Product GUID.</param>
        /// <param name="codes">Code table of the product.</param>
        public RegistrationManager(string productGuid, ProductRegisterCodes codes)
        {
            m_keyPath = @"Software\" + productGuid;
            m_codes = codes;
        }

        /// <summary>
        /// Gets the registration status: registered when the stored code passes the check.
        /// </summary>
        public REGISTRATION_STATUS GetRegistrationStatus()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(m_keyPath))
            {
                string code = key == null ? null : key.GetValue(CodeValueName) as string;
                return m_codes.IsValidCode(code) ? REGISTRATION_STATUS.REGISTERED : REGISTRATION_STATUS.UNREGISTERED_LIMITED_FUNCTIONALITY;
            }
        }

        /// <summary>
        /// Shows the registration dialog; a valid code is stored.
        /// </summary>
        /// <param name="owner">Owner window.</param>
        /// <param name="codes">Code table of the product.</param>
        public void OfferRegisterProduct(IWin32Window owner, ProductRegisterCodes codes)
        {
            using (Form dialog = new Form())
            {
                TextBox codeBox = new TextBox();
                Button registerButton = new Button();
                Button cancelButton = new Button();

                dialog.Text = "Register the product";
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.ClientSize = new Size(360, 90);
                dialog.Controls.Add(new Label { Text = "Registration code:", Location = new Point(10, 14), AutoSize = true });
                codeBox.SetBounds(120, 10, 230, 20);
                registerButton.Text = "Register";
                registerButton.SetBounds(190, 50, 75, 25);
                cancelButton.Text = "Cancel";
                cancelButton.DialogResult = DialogResult.Cancel;
                cancelButton.SetBounds(275, 50, 75, 25);
                dialog.Controls.AddRange(new Control[] { codeBox, registerButton, cancelButton });
                dialog.AcceptButton = registerButton;
                dialog.CancelButton = cancelButton;

                registerButton.Click += delegate
                {
                    string code = codeBox.Text.Trim();
                    if (code.Length == 0)
                    {
                        MessageBox.Show(dialog, "Please enter the registration code.", "Registration", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else if (!codes.IsValidCode(code))
                    {
                        MessageBox.Show(dialog, "The registration code is not valid.", "Registration", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_keyPath))
                        {
                            key.SetValue(CodeValueName, code);
                        }
                        MessageBox.Show(dialog, "Thank you for registering the product.", "Registration", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        dialog.DialogResult = DialogResult.OK;
                    }
                };

                dialog.ShowDialog(owner);
            }
        }
    }
}
