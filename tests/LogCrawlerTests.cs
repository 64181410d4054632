using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using RecordingServerBase;
using RecordingServerLogCrawler;
using RecordingServerLogCrawler.Properties;
using Xunit;

/// <summary>
/// Drives MainForm as Program creates it, against the stand-in server on 127.0.0.1:4001.
/// </summary>
public class LogCrawlerTests : IDisposable
{
    /// <summary>
    /// Being static, the server starts once when the class is first used and stays up across all
    /// tests.
    /// </summary>
    private static readonly RecordingServer.Server Server = StartServer();
    private readonly MainForm _form;

    private static RecordingServer.Server StartServer()
    {
        RecordingServer.Server server = new RecordingServer.Server(4001);
        server.Start();
        return server;
    }

    public LogCrawlerTests()
    {
        // Clearing the shared logger keeps markers added by earlier tests from satisfying the log
        // waits in later ones.
        Resource.Logger.Clear();
        // The form reads the saved IP when it is constructed, so the address has to be set before
        // the form is created.
        Settings.Default.IP = "127.0.0.1";
        _form = new MainForm();
        _form.Show();
    }

    public void Dispose()
    {
        // The exit test has already disposed the form, so Close is skipped in that case.
        if (!_form.IsDisposed)
        {
            _form.Close();
        }
    }

    private T Get<T>(string name) where T : Control
    {
        // The search goes through nested containers and takes the first match; a name that matches
        // no control throws.
        return (T)_form.Controls.Find(name, true)[0];
    }

    private void Click(string button)
    {
        Get<Button>(button).PerformClick();
    }

    private string LogText
    {
        get { return Get<RichTextBox>("_logBox").Text; }
    }

    private object Field(string name)
    {
        // Reads a private instance field by reflection; a wrong name makes GetField return null,
        // which then throws.
        return typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form);
    }

    private static void WaitFor(Func<bool> condition)
    {
        Stopwatch watch = Stopwatch.StartNew();
        // Polls every 20 ms and fails after 15 seconds. DoEvents runs queued UI messages and timer
        // ticks on this thread, which the form needs in order to update its controls.
        while (!condition())
        {
            Assert.True(watch.ElapsedMilliseconds < 15000, "timed out");
            Application.DoEvents();
            System.Threading.Thread.Sleep(20);
        }
    }

    private void Connect()
    {
        Click("_connectButton");
        // The connect button's caption turning to "Disconnect" is taken as the sign that the
        // connection is up.
        WaitFor(() => Get<Button>("_connectButton").Text == "Disconnect");
    }

    /// <summary>
    /// Answers the window titled so, once it opens, from a timer that runs inside its modal loop.
    /// </summary>
    private static void Answer(string title, Action<Form> answer)
    {
        // A Forms timer ticks on the UI thread and keeps ticking inside a dialog's modal loop, so
        // it can answer a dialog while the click that opened it is still blocked.
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title);
            if (dialog != null)
            {
                // Stopping first means the dialog is answered only once.
                timer.Stop();
                answer(dialog);
            }
        };
        timer.Start();
    }

    [Fact]
    public void StartShowsTitleAndSavedAddress()
    {
        Settings.Default.IP = "127.0.0.7";
        using (MainForm form = new MainForm())
        {
            Assert.Matches(@"^Log Crawler \d+\.\d+\.\d+\.0$", form.Text);
            Assert.Equal("127.0.0.7", form.Controls.Find("_videoServerIP", true)[0].Text);
        }
    }

    [Fact]
    public void ConnectSavesAddressAndDisconnectRestoresTheButtons()
    {
        Settings.Default.IP = "127.0.0.9";
        Settings.Default.Save();
        Control address = Get<Control>("_videoServerIP");
        address.Text = "127.0.0.1";

        Connect();
        Assert.False(address.Enabled);
        Assert.True(Get<Button>("_refreshButton").Enabled && Get<Button>("_stopAllRecordingsButton").Enabled);
        Settings.Default.Reload();
        Assert.Equal("127.0.0.1", Settings.Default.IP);

        Click("_connectButton");
        WaitFor(() => Get<Button>("_connectButton").Text == "Connect");
        Assert.True(address.Enabled);
        Assert.False(Get<Button>("_refreshButton").Enabled || Get<Button>("_sendReportButton").Enabled);

        // OnKeyDown is protected, so reflection is used to press Enter in the address box; this is
        // expected to connect again.
        typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(address, new object[] { new KeyEventArgs(Keys.Enter) });
        WaitFor(() => Get<Button>("_connectButton").Text == "Disconnect");
    }

    [Fact]
    public void RefusedConnectReturnsToNotConnected()
    {
        Control address = Get<Control>("_videoServerIP");
        address.Text = "127.0.0.2";
        Click("_connectButton");
        // The address box is disabled as soon as the click happens, before the attempt has an
        // outcome.
        Assert.False(address.Enabled);

        WaitFor(() => address.Enabled && Get<Button>("_connectButton").Enabled);
        Assert.Equal("Connect", Get<Button>("_connectButton").Text);
        Assert.False(Get<Button>("_clearButton").Enabled);
    }

    [Fact]
    public void LiveViewShowsLogRecordersAndVersion()
    {
        Connect();
        using (Client client = new Client(4001))
        {
            client.Ask<RecorderEventArgs>(c => c.StartRecording(new List<Camera> { new Camera { ID = 5, RecordingPath = "/v", Filename = "live.mp4" } }));
        }
        ListView list = Get<ListView>("_statusList");

        // Column 1 joins path and file name, as in "/v/live.mp4". The recorder label must also
        // agree with the list's item count.
        WaitFor(() => list.Items.Cast<ListViewItem>().Any(i => i.SubItems[1].Text == "/v/live.mp4")
            && Get<Label>("_recorderCount").Text == "Recorder: " + list.Items.Count);
        Assert.Equal("Server Version:\n" + typeof(RecordingServer.Server).Assembly.GetName().Version, Get<Label>("_serverVersion").Text);
        WaitFor(() => LogText.Contains("camera 5: ffmpeg"));
    }

    [Fact]
    public void RefreshFetchesTheLogNow()
    {
        Connect();
        ((Timer)Field("_refreshTimer")).Stop();
        Resource.Logger.Add("Test", "Refresh", "refresh marker", LogLevelType.Info);

        Click("_refreshButton");
        WaitFor(() => LogText.Contains("refresh marker"));
    }

    [Fact]
    public void ClearEmptiesTheServerLog()
    {
        Connect();
        Resource.Logger.Add("Test", "Clear", "clear marker", LogLevelType.Info);
        WaitFor(() => LogText.Contains("clear marker"));

        Click("_clearButton");
        WaitFor(() => !LogText.Contains("clear marker"));
        // The marker must be gone from the logger itself, not just from the box.
        Assert.DoesNotContain(Resource.Logger.LogMessages.ToList(), m => m.ToString().Contains("clear marker"));
    }

    [Fact]
    public void SendReportTellsTheOutcome()
    {
        Connect();
        bool shown = false;
        // Closing the box ends its modal loop, so the click can return.
        Answer("Error Report", box => { shown = true; box.Invoke(new MethodInvoker(box.Close)); });

        Click("_sendReportButton");
        WaitFor(() => shown);
        Assert.Contains(Resource.Logger.LogMessages.ToList(), m => m.ToString().Contains("report written to"));
    }

    [Fact]
    public void StopAllEmptiesTheRecordings()
    {
        Connect();
        using (Client client = new Client(4001))
        {
            client.Ask<RecorderEventArgs>(c => c.StartRecording(new List<Camera> { new Camera { RecordingPath = "/v", Filename = "stop.mp4" } }));
        }
        // Index 1 is the recordings tab.
        Get<TabControl>("_mainTab").SelectedIndex = 1;
        ListView list = Get<ListView>("_statusList");
        WaitFor(() => list.Items.Count > 0);

        Click("_stopAllRecordingsButton");
        WaitFor(() => list.Items.Count == 0 && Get<Label>("_recorderCount").Text == "Recorder: 0");
    }

    [Fact]
    public void SaveLogWritesTheDetailedLog()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        Connect();
        WaitFor(() => Get<Button>("_saveLog").Enabled);
        Answer("Save logging as", dialog =>
        {
            // Selects the combo box of exactly type ComboBox with empty text, types the target
            // path into it, then presses Save.
            dialog.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.Text == string.Empty).Text = file;
            dialog.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
        });

        Click("_saveLog");
        WaitFor(() => File.Exists(file));
        XElement log = XElement.Load(file);
        File.Delete(file);
        Assert.Equal("Log", log.Name);
        // A matching entry means the saved file holds the log that the server itself logged while
        // serving the detail request.
        Assert.Contains(log.Elements("LogEntry"), e => e.Attribute("Message").Value.StartsWith("GetLogDetail from"));
    }

    [Fact]
    public void TabsSwitchTheGroups()
    {
        TabControl tabs = Get<TabControl>("_mainTab");
        tabs.SelectedIndex = 1;
        Assert.False(Get<GroupBox>("_logGroup").Visible);
        Assert.True(Get<GroupBox>("_recordingGroup").Visible);

        tabs.SelectedIndex = 0;
        Assert.True(Get<GroupBox>("_logGroup").Visible);
        Assert.False(Get<GroupBox>("_recordingGroup").Visible);
    }

    [Fact]
    public void ExitClosesWindowAndConnection()
    {
        Connect();
        // The connection is read before exit because the form is disposed afterwards.
        Connection connection = (Connection)Field("_connection");

        Click("_exitButton");
        // The Exit click disposes the form synchronously, with no wait needed.
        Assert.True(_form.IsDisposed);
        Assert.False(connection.IsConnected);
    }
}
