using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Text;

namespace ADLibrary
{
    /// <summary>
    /// Reads the objects of an Active Directory domain and exports them into CSV files.
    /// </summary>
    public class ADManager
    {
        /// <summary>
        /// LDAP filters by ADObjectsType.
        /// </summary>
        static readonly string[] s_filters =
        {
            "(&(objectCategory=person)(objectClass=user))",
            "(&(objectCategory=person)(objectClass=contact))",
            "(objectCategory=group)",
            "(objectCategory=computer)"
        };

        /// <summary>
        /// Exported properties by ADObjectsType.
        /// </summary>
        static readonly string[][] s_columns =
        {
            new string[] { "cn", "sAMAccountName", "givenName", "sn", "displayName", "mail", "description", "distinguishedName" },
            new string[] { "cn", "givenName", "sn", "displayName", "mail", "description", "distinguishedName" },
            new string[] { "cn", "sAMAccountName", "groupType", "description", "distinguishedName" },
            new string[] { "cn", "sAMAccountName", "dNSHostName", "operatingSystem", "description", "distinguishedName" }
        };

        /// <summary>
        /// Domain: empty for the current domain, else a DNS name or host/DN.
        /// </summary>
        string m_domain;

        /// <summary>
        /// User name; empty for the current credentials.
        /// </summary>
        string m_userName;

        /// <summary>
        /// Password of the user.
        /// </summary>
        string m_password;

        /// <summary>
        /// Initializes a new instance of the ADManager class.
        /// </summary>
        /// <param name="domain">Domain: empty for the current domain, else a DNS name or host/DN.</param>
        /// <param name="userName">User name; empty for the current credentials.</param>
        /// <param name="password">Password of the user.</param>
        public ADManager(string domain, string userName, string password)
        {
            m_domain = domain ?? "";
            m_userName = userName ?? "";
            m_password = password ?? "";
        }

        /// <summary>
        /// Exports the objects of one type into a CSV file (';' between fields, windows-1251).
        /// </summary>
        /// <param name="objectsType">Type of the objects.</param>
        /// <param name="filePath">Path of the CSV file.</param>
        /// <param name="rowsLimit">Most rows to write; -1 for no limit.</param>
        /// <returns>The number of objects written.</returns>
        public int ExportADObjects(ADObjectsType objectsType, string filePath, int rowsLimit)
        {
            string[] columns = s_columns[(int)objectsType];
            List<string> lines = new List<string>();
            lines.Add(string.Join(";", columns));

            DirectoryEntry root = m_domain.Length == 0 ? new DirectoryEntry() : new DirectoryEntry("LDAP://" + m_domain);
            if (m_userName.Length > 0)
            {
                root.Username = m_userName;
                root.Password = m_password;
            }

            // Paged results, so a domain past the server's page limit is exported whole.
            using (root)
            using (DirectorySearcher searcher = new DirectorySearcher(root, s_filters[(int)objectsType], columns) { PageSize = 1000 })
            using (SearchResultCollection results = searcher.FindAll())
            {
                foreach (SearchResult result in results)
                {
                    // The count is checked here because not every platform honours SizeLimit.
                    if (rowsLimit >= 0 && lines.Count > rowsLimit)
                    {
                        break;
                    }

                    string[] values = new string[columns.Length];
                    for (int i = 0; i < columns.Length; i++)
                    {
                        ResultPropertyValueCollection property = result.Properties[columns[i].ToLower()];
                        // Mono gives null for a property the object does not have.
                        values[i] = property != null && property.Count > 0 ? QuoteCSVValue(Convert.ToString(property[0])) : "";
                    }
                    lines.Add(string.Join(";", values));
                }
            }

            File.WriteAllLines(filePath, lines.ToArray(), Encoding.GetEncoding("windows-1251"));
            return lines.Count - 1;
        }

        /// <summary>
        /// Quotes a value that holds the delimiter or a quote, doubling the inner quotes.
        /// </summary>
        static string QuoteCSVValue(string value)
        {
            if (value.IndexOf(';') < 0 && value.IndexOf('"') < 0)
            {
                return value;
            }
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
