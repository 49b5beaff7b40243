namespace SystemLibrary
{
    using System.Collections.Generic;

    /// <summary>
    /// Parsed command arguments: "-name value" pairs and plain words.
    /// </summary>
    public class Arguments
    {
        /// <summary>
        /// Values by name (without the leading '-').
        /// </summary>
        private Dictionary<string, string> m_parameters = new Dictionary<string, string>();

        /// <summary>
        /// Plain words in their order.
        /// </summary>
        private List<string> m_words = new List<string>();

        /// <summary>
        /// Initializes a new instance of the Arguments class.
        /// </summary>
        /// <param name="args">Command arguments.</param>
        public Arguments(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].Length > 1 && args[i][0] == '-')
                {
                    // A name with nothing after it, or followed by another name, has an empty value.
                    bool hasValue = i + 1 < args.Length && !args[i + 1].StartsWith("-");
                    m_parameters[args[i].Substring(1)] = hasValue ? args[++i] : "";
                }
                else
                {
                    m_words.Add(args[i]);
                }
            }
        }

        /// <summary>
        /// Gets the value of a named parameter, or null when it is not given.
        /// </summary>
        /// <param name="name">Parameter name without '-'.</param>
        public string this[string name]
        {
            get
            {
                string value;
                return m_parameters.TryGetValue(name, out value) ? value : null;
            }
        }

        /// <summary>
        /// Gets the first plain word (the command), or null.
        /// </summary>
        public string Command
        {
            get { return m_words.Count > 0 ? m_words[0] : null; }
        }
    }
}
