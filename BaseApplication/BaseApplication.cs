namespace BaseApplication
{
    using System;
    using System.Windows.Forms;
    using System.IO;
    using System.Diagnostics;
    using SystemLibrary;
    using ADLibrary;

    /// <summary>
    /// Base application class for singleton.
    /// </summary>
    public class BaseApplication : SingletonNotFullLazy<BaseApplication>
    {
        /// <summary>
        /// Initializes a new instance of the BaseApplication class.
        /// </summary>
        public BaseApplication()
        {
        }
    }

    /// <summary>
    /// Base form for the applications of this library.
    /// </summary>
    internal class BaseAppForm : Form
    {
        /// <summary>
        /// ADManager class instance.
        /// </summary>
        protected ADManager m_ADManager;

        /// <summary>
        /// RegistrationManager class instance.
        /// </summary>
        protected RegistrationManager m_registrationManager;

        /// <summary>
        /// DomainInfoForm form instance.
        /// </summary>
        protected DomainInfoForm m_domainInfoForm;

        /// <summary>
        /// Logger class instance.
        /// </summary>
        protected Logger m_logger;

        /// <summary>
        /// ProductRegisterCodes class instance. Stores the registration information for this product.
        /// </summary>
        protected ProductRegisterCodes m_productRegCodes;

        /// <summary>
        /// Feedback link for this product.
        /// </summary>
        protected string m_feedbackLink = "";

        /// <summary>
        /// HighPerformanceTimer class instance. 
        /// </summary>
        protected HighPerformanceTimer m_timer = new HighPerformanceTimer();

        #region Application Restriction for the unregistered users
        /// <summary>
        /// Flag that allows the program run. True -- the program has the limited functionality.
        /// </summary>
        protected bool m_limitedFunctionality = true;

        /// <summary>
        /// Limits the rows received by the ADReporter component.
        /// </summary>
        protected int m_rowsFromAD_RegLimit = 10;
        #endregion

        /// <summary>
        /// Full path to the help file for this product.
        /// </summary>
        protected string m_helpFilePath = "";

        /// <summary>
        /// Custom application arguments.
        /// </summary>
        protected Arguments m_commandLine = new Arguments(Environment.GetCommandLineArgs());

        /// <summary>
        /// Product GUID.
        /// </summary>
        protected static string m_productGuid = "";

        /// <summary>
        /// Default purchase link for this product.
        /// </summary>
        protected static string m_purchaseLink = "";

        /// <summary>
        /// Locker object.
        /// </summary>
        protected static object m_locker = new object();
        #region Constructors
        public BaseAppForm()
        {
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public BaseAppForm(string loggerPrefix)
        {
            // The logger is created first because the rest of this constructor and every later
            // method log through it. The parameterless constructor leaves it null, which is why
            // the other methods check it.
            m_logger = new Logger(loggerPrefix);
            m_logger.DumpAssemblyInformation();
            // Checks the instance and its system info for null before use, so startup continues
            // when no system info is available.
            if (InformationCenter.Instance != null)
            {
                if (InformationCenter.Instance.GetSystemInfo() != null)
                {
                    InformationCenter.Instance.GetSystemInfo().DumpSystemInfo();
                }
            }

            try
            {
                // A failure to build the domain form is logged rather than thrown, so the main
                // window still opens and m_domainInfoForm stays null.
                m_domainInfoForm = new DomainInfoForm();
            }
            catch(Exception ex)
            {
                m_logger.WriteToLog(LogLevel.ERR, "Could not initialize the Domain form. ", ex);
            }

            // The logger is closed when the form closes.
            FormClosed += new FormClosedEventHandler(BaseAppForm_FormClosed);
        }
        #endregion //Constructors
        #region Common Methods.
        /// <summary>
        /// Checks the restriction of this product.
        /// </summary>
        /// <returns></returns>
        protected bool CheckProductRestriction()
        {
            // Returns false when the registration manager or logger is missing, so a subclass that
            // never assigns them gets the same result as an expired licence.
            if (m_registrationManager == null || m_logger == null)
            {
                return false;
            }

            try
            {
                m_logger.WriteToLog(LogLevel.DEB, "Try to check the program startup events...");
                REGISTRATION_STATUS regStatus = m_registrationManager.GetRegistrationStatus();
                // Any status other than the three checked here changes nothing and still returns
                // true, keeping whatever restriction flags are already set.
                if (regStatus == REGISTRATION_STATUS.UNREGISTERED_STOP_PROGRAM)
                {
                    m_logger.WriteToLog(LogLevel.WRN, "The product registration is expired.");
                    return false; // Stop program.
                }
                else if (regStatus == REGISTRATION_STATUS.UNREGISTERED_LIMITED_FUNCTIONALITY)
                {
                    // The field already starts as true, but it is set again because this method
                    // also runs after a registration attempt and should reflect the latest status.
                    m_limitedFunctionality = true;
                    m_logger.WriteToLog(LogLevel.INF, "The product has the trial period.");
                }
                else if (regStatus == REGISTRATION_STATUS.REGISTERED)
                {
                    m_limitedFunctionality = false;
                    // -1 is stored for registered products, where unregistered ones keep the
                    // default of 10 rows; code that reads this limit has to treat a negative value
                    // as its own case.
                    m_rowsFromAD_RegLimit = -1;
                }
            }
            catch (Exception ex)
            {
                // A failed status check returns false, the same result as an expired licence, even
                // though the log text describes a trial period.
                m_logger.WriteToLog(LogLevel.INF, "Contact the company. Some error has occurred. The product has the trial period.", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles the ToolStripRegister.Click event for the main window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ProcessRegisterToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (m_registrationManager == null || m_logger == null)
            {
                return;
            }

            REGISTRATION_STATUS regStatus = m_registrationManager.GetRegistrationStatus();
            if (regStatus == REGISTRATION_STATUS.REGISTERED)
            {
                MessageBox.Show(this, "The product was already registered.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                m_registrationManager.OfferRegisterProduct(this, m_productRegCodes);
                // Re-reads the status after the registration offer so the restriction fields match
                // the outcome. The return value is ignored here, so an expired status does not
                // close the form from this path.
                CheckProductRestriction();
            }
        }

        /// <summary>
        /// Shows the help for this product.
        /// </summary>
        protected void ShowHelp()
        {
            try
            {
                // File.Exists returns false for an empty path, so the default "" setting shows the
                // error box and does not reach Process.Start.
                if (File.Exists(m_helpFilePath))
                {
                    // Opens the file with the shell's associated program. Errors it raises are
                    // caught below and only logged, with no message shown to the user.
                    Process.Start(m_helpFilePath);
                }
                else
                {
                    if (m_logger != null)
                    {
                        m_logger.WriteToLog(LogLevel.NTC, "Could not open the help file (\"" + m_helpFilePath + "\")");
                    }
                    MessageBox.Show(this,
                        "Could not open the help file (\"" + m_helpFilePath + "\")",
                        " Help error.",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                if (m_logger != null)
                {
                    m_logger.WriteToLog(LogLevel.ERR, "Could not open the help file (\"" + m_helpFilePath + "\")", ex);
                }
            }
        }

        /// <summary>
        /// Shows the feedback form.
        /// </summary>
        protected void ShowFeedbackForm()
        {
            FeedbackForm feedbackForm = new FeedbackForm();
            // Runs modally, so this call blocks until the user closes the feedback form.
            feedbackForm.ShowDialog();
            feedbackForm.Dispose();
        }

        /// <summary>
        /// Shows the Feedback control on this form.
        /// </summary>
        protected void ShowFeedbackControl()
        {
            
            // Each call adds another control to this form.
            FeedbackControl feedbackCtrl = new FeedbackControl(this);
            Controls.Add(feedbackCtrl);
            // Brought to the front so it sits above the form's existing controls.
            feedbackCtrl.BringToFront();
            feedbackCtrl.Focus();
        }
        #endregion //Common methods.

        #region Event handlers
        /// <summary>
        /// Handles the program logger close.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void BaseAppForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (m_logger != null)
            {
                m_logger.Close();
            }
        }
        #endregion //Event handlers
    }
}
