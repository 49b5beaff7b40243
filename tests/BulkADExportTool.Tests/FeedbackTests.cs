/*
 * Drives FeedbackControl on a shown form. ShowControl adds the control, shows the form and fills
 * its message box, and then each test clicks Send. One test starts an HttpListener at the
 * FeedbackUrl app setting on a background thread and captures the request body. After a successful
 * send, the control is removed from its form; with a blank message, it stays in place and shows a
 * status text.
 */
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using SystemLibrary;
using Xunit;

public class FeedbackTests
{
    static FeedbackControl ShowControl(Form form, string message)
    {
        FeedbackControl control = new FeedbackControl(form);
        form.Controls.Add(control);
        form.Show();
        WindowTests.Find<TextBox>(control, "messageBox").Text = message;
        return control;
    }

    [Fact]
    public void SendPostsTheMessageToTheConfiguredAddress()
    {
        using (HttpListener listener = new HttpListener())
        using (Form form = new Form())
        {
            // App.config of the tests points the setting at this listener.
            listener.Prefixes.Add(ConfigurationManager.AppSettings["FeedbackUrl"]);
            listener.Start();
            string received = null;
            // GetContext blocks, so the listener waits on its own thread while the click happens
            // on the test thread.
            Thread listening = new Thread(() =>
            {
                HttpListenerContext context = listener.GetContext();
                received = new StreamReader(context.Request.InputStream).ReadToEnd();
                // Closing the response lets the request sent by the control complete.
                context.Response.Close();
            });
            listening.Start();

            FeedbackControl control = ShowControl(form, "Works well");
            WindowTests.Find<Button>(control, "sendButton").PerformClick();

            // Join with a timeout keeps a request that never arrives from hanging the run.
            Assert.True(listening.Join(10000));
            Assert.Equal("Works well", received);
            Assert.Null(control.Parent);
        }
    }

    [Fact]
    public void RefusesAnEmptyMessage()
    {
        using (Form form = new Form())
        {
            // A single space must count as an empty message.
            FeedbackControl control = ShowControl(form, " ");
            WindowTests.Find<Button>(control, "sendButton").PerformClick();

            Assert.Equal("Please type a message.", WindowTests.Find<Label>(control, "statusLabel").Text);
            Assert.Same(form, control.Parent);
        }
    }
}
