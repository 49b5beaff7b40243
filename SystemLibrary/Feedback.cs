namespace SystemLibrary
{
    using System;
    using System.Configuration;
    using System.Drawing;
    using System.Net;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// Feedback panel: a message field with Send and Close. Send posts the message over HTTP to
    /// the address in the "FeedbackUrl" application setting.
    /// </summary>
    public class FeedbackControl : UserControl
    {
        /// <summary>
        /// The form that holds this control.
        /// </summary>
        private Form m_parent;

        /// <summary>
        /// The message field.
        /// </summary>
        private TextBox m_messageBox = new TextBox();

        /// <summary>
        /// Tells whether the message went, or why not.
        /// </summary>
        private Label m_statusLabel = new Label();

        /// <summary>
        /// Initializes a new instance of the FeedbackControl class.
        /// </summary>
        /// <param name="parent">The form that holds this control.</param>
        public FeedbackControl(Form parent)
        {
            m_parent = parent;
            Button sendButton = new Button();
            Button closeButton = new Button();

            Dock = DockStyle.Fill;
            m_messageBox.Name = "messageBox";
            m_messageBox.Multiline = true;
            m_messageBox.SetBounds(10, 10, 360, 150);
            m_messageBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_statusLabel.Name = "statusLabel";
            m_statusLabel.SetBounds(10, 172, 190, 20);
            m_statusLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            sendButton.Name = "sendButton";
            sendButton.Text = "Send";
            sendButton.SetBounds(210, 170, 75, 25);
            sendButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            sendButton.Click += new EventHandler(SendButton_Click);
            closeButton.Name = "closeButton";
            closeButton.Text = "Close";
            closeButton.SetBounds(295, 170, 75, 25);
            closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            closeButton.Click += delegate { CloseFeedback(); };
            Size = new Size(380, 205);
            Controls.AddRange(new Control[] { m_messageBox, m_statusLabel, sendButton, closeButton });
        }

        /// <summary>
        /// Sends the message; a sent message closes the feedback.
        /// </summary>
        void SendButton_Click(object sender, EventArgs e)
        {
            if (m_messageBox.Text.Trim().Length == 0)
            {
                m_statusLabel.Text = "Please type a message.";
                return;
            }

            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.UploadString(ConfigurationManager.AppSettings["FeedbackUrl"], m_messageBox.Text);
                }
            }
            catch (Exception ex)
            {
                m_statusLabel.Text = "The message was not sent: " + ex.Message;
                return;
            }

            CloseFeedback();
        }

        /// <summary>
        /// Closes the holding FeedbackForm, or takes this control off its parent.
        /// </summary>
        void CloseFeedback()
        {
            if (m_parent is FeedbackForm)
            {
                m_parent.Close();
            }
            else if (Parent != null)
            {
                Parent.Controls.Remove(this);
            }
        }
    }

    /// <summary>
    /// Dialog that holds one FeedbackControl.
    /// </summary>
    public class FeedbackForm : Form
    {
        /// <summary>
        /// Initializes a new instance of the FeedbackForm class.
        /// </summary>
        public FeedbackForm()
        {
            Text = "Send feedback";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 205);
            Controls.Add(new FeedbackControl(this));
        }
    }
}
