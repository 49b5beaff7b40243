/*
 * Reads a delimited text file, decoded as windows-1251, into one Hashtable per data line, keyed by
 * the lower-cased column names from the header line. ParseADObjects reads the header first and
 * passes it to FillADObjectPropertyNames, which fills the key list and picks the delimiter the
 * data loop then uses. Data lines that contain a quote go through SplitCSVString, and all other
 * lines use a plain Split. Any error is logged and rethrown, and the reader is closed in every
 * case.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using SystemLibrary;

namespace ADLibrary
{
    public class ADImportManager
    {
        /// <summary>
        /// m_keysArray holds the column names in header order, and m_ADObjects gets one Hashtable
        /// per data line, mapping each name to its string value.
        /// </summary>
        public class ImportData
        {
            public ArrayList m_ADObjects = new ArrayList();
            public ArrayList m_keysArray = new ArrayList();
            public ImportData()
            {
            }

        };

        /// <summary>
        /// Static so the static parsing methods can share it.
        /// </summary>
        static Logger m_logger = new Logger("ActiveDirectoryImport");
        HighPerformanceTimer m_timer = new HighPerformanceTimer();

        /// <summary>
        /// Throws if the header cannot be read or lacks every identifying column; otherwise returns
        /// the keys and one object per data line.
        /// </summary>
        public static ImportData ParseADObjects(string filePath)
        {
            int CurrentPropertyIndex = 0;
            string LineToParse = "";
            ImportData ParseResult = null;
            StreamReader streamReader = null;

            try
            {
                Encoding windows1251Encoding = Encoding.GetEncoding("windows-1251");
                streamReader = new StreamReader(filePath, windows1251Encoding);

                if (streamReader == null)
                    throw new Exception("Could not open the file \"" + filePath + "\" for parsing.");
                
                ParseResult = new ImportData();

                // The first line is the header; for an empty file ReadLine gives null,
                // FillADObjectPropertyNames returns false, and the exception below is thrown.
                LineToParse = streamReader.ReadLine();

                // Only a starting value: FillADObjectPropertyNames overwrites it through the ref
                // with the delimiter it detects.
                char delim = ';';
                if (!FillADObjectPropertyNames(LineToParse, ref ParseResult.m_keysArray, ref delim))
                    throw new Exception("Could not parse the AD object properties names.");

                // Keys are already lower-cased, so a header column "CN" or "sAMAccountName" still
                // matches here.
                if (ParseResult.m_keysArray.IndexOf("cn") == -1 &&
                    ParseResult.m_keysArray.IndexOf("name") == -1 &&
                    ParseResult.m_keysArray.IndexOf("samaccountname") == -1)
                {
                    throw new Exception("The source file doesn't contain the Active Directory objects!!!");
                }

                //In the following while cycle we assume that all the object are on followed lines
                Hashtable adObject = null;
                string[] propertyValues = null;
                char[] delimiters = { delim };

                // Each line is read as a whole object, so a quoted value cannot span lines.
                while ((LineToParse = streamReader.ReadLine()) != null)
                {
                    if (LineToParse.Contains("\""))
                    {
                        propertyValues = SplitCSVString(LineToParse, delim);
                    }
                    else
                    {
                        propertyValues = LineToParse.Split(delimiters);
                    }
                    if (propertyValues == null)
                    {
                        m_logger.WriteToLog(LogLevel.WRN, "Import error. Some errors occur while splitting the line \"" + LineToParse + "\"");
                        continue;
                    }
                    adObject = new Hashtable();

                    // The loop runs over the keys, not the values: extra values are dropped and
                    // missing ones become "". Example: header cn;mail;title with line Ann;a@b
                    // gives title "". With a duplicated name, the later column overwrites the
                    // earlier one in the Hashtable.
                    for (CurrentPropertyIndex = 0; CurrentPropertyIndex < ParseResult.m_keysArray.Count; CurrentPropertyIndex++)
                    {
                        if (CurrentPropertyIndex < propertyValues.Length)
                        {
                            adObject[ParseResult.m_keysArray[CurrentPropertyIndex]] = propertyValues[CurrentPropertyIndex];
                        }
                        else
                        {
                            adObject[ParseResult.m_keysArray[CurrentPropertyIndex]] = "";
                        }
                    }
                    //add values to the array 
                    ParseResult.m_ADObjects.Add(adObject);
                }
            }

            catch (Exception e)
            {
                // The caller still receives the exception after it is logged.
                m_logger.WriteToLog(LogLevel.ERR, "Some error occurs during parsing AD objects!!! ", e);
                throw e;
            }
            finally
            {
                if (streamReader != null)
                    streamReader.Close();
            }

            return ParseResult;
        }

        /// <summary>
        /// Splits one line on the delimiter, keeping delimiters inside double quotes as part of the
        /// value.
        /// </summary>
        static private string[] SplitCSVString(string csvString, char delimiter)
        {
            // Every quote toggles the state, so a doubled quote ("") inside a quoted field leaves it
            // quoted. The enclosing quotes are taken off and doubled quotes undone after splitting.
            bool insideQuotes = false;
            //replace quoted delimiters with a placeholder
            for (int i = 0; i < csvString.Length; i++)
            {
                // After a replacement, the loop walks over the inserted placeholder letters, which
                // never equal a quote or the detected delimiter, which is never a letter.
                if (csvString[i] == delimiter)
                {
                    if (insideQuotes)
                    {
                        // The delimiter inside quotes is replaced in place so Split keeps the
                        // quoted field whole. Example: a;"b;c";d gives three values, with "b;c"
                        // carrying its quote characters until the loop below takes them off.
                        csvString = csvString.Remove(i, 1);
                        csvString = csvString.Insert(i, "ElmeNexDELIMITER");
                    }
                }

                if (csvString[i] == '"')//quote
                {
                    insideQuotes = !insideQuotes; // we changed quote state
                }
            }

            char[] delimiters = { delimiter };
            string[] values = csvString.Split(delimiters);

            for (int i = 0; i < values.Length; i++)
            {
                // Puts back the real delimiter that was hidden before the split.
                if (values[i].Contains("ElmeNexDELIMITER"))
                {
                    values[i] = values[i].Replace("ElmeNexDELIMITER", delimiter+"");
                }

                // The length check keeps a lone quote as it is. Example: "a""b" becomes a"b.
                if (values[i].Length > 1 && values[i].StartsWith("\"") && values[i].EndsWith("\""))//was in quotes
                {
                    values[i] = values[i].Substring(1, values[i].Length - 2).Replace("\"\"", "\"");
                }
            }

            return values;
        }

        /// <summary>
        /// Lower-cases every header name into keysArray and returns the detected delimiter through
        /// the ref parameter.
        /// </summary>
        static private bool FillADObjectPropertyNames(string lineToParse, ref ArrayList keysArray, ref char delimiter)
        {
            if (lineToParse == null)
            {
                m_logger.WriteToLog(LogLevel.WRN, "Could not extract the property names for Active Directory objects. The line for parsing is null.");
                return false;
            }

            bool isDelimiterSpecified = false;

            //In the first cycle we define as delimiter the first not digit or alphabetical character
            foreach (char ch in lineToParse)
            {
                // The first character that is neither digit nor letter becomes the delimiter.
                // Example: "cn,mail" gives ','; "given name;sn" gives a space.
                if (!char.IsDigit(ch) && !char.IsLetter(ch))
                {
                    delimiter = ch;
                    isDelimiterSpecified = true;
                    break;
                }
            }

            // With an all-alphanumeric header, '\n' is used; ReadLine has already removed line
            // breaks, so the header is one key and data lines are never split.
            if (!isDelimiterSpecified)
            {
                //set the default delimiter
                delimiter = '\n';
            }

            char[] delimiters = { delimiter };
            string[] prNamesArray = lineToParse.Split(delimiters); // assign AD objects properties to array

            foreach (string adObjectPropertyName in prNamesArray)
            {
                // Every name is kept, duplicates too, so each key stays at its column's position.
                keysArray.Add(adObjectPropertyName.ToLower());
            }

            return keysArray.Count == 0 ? false : true;
        }

    }

    /// <summary>
    /// Numbered from 0, so AD_MAX has the value 4, one past the last kind.
    /// </summary>
    public enum ADObjectsType
    {
        AD_USERS = 0,
        AD_CONTACTS,
        AD_GROUPS,
        AD_COMPUTERS,
        AD_MAX
    }

    /// <summary>
    /// The values are bits of the Active Directory groupType attribute and can be combined by
    /// bitwise OR, for example SecurityGrp with one scope value.
    /// </summary>
    internal enum GroupType : uint
    {
        UnivGrp = 0x00000008,
        DomLocalGrp = 0x00000004,
        GlobalGrp = 0x00000002,
        SecurityGrp = 0x80000000
    }

    /// <summary>
    /// Callback that is given the integer index of a saved item and returns a bool.
    /// </summary>
    public interface IEventsHandler
    {
        bool onADItemSaved(int index);
    }


}
