/*
 * Windows Forms front end that drives one Connection to a recording server: the user connects to
 * an address on port 4001, and once the connection reports Connected, a one-second timer polls the
 * log, the recorder count and the recording status. Each request is answered through a Connection
 * event whose handler moves itself onto the UI thread and redraws the log box, the labels or the
 * recordings list. Button state follows connection state: the state-changed handler enables or
 * disables commands, saves the last address, and starts or stops polling. Saving the log takes two
 * steps: the button requests log details, and the response handler asks for a file and writes XML.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using RecordingServerLogCrawler.Properties;
using RecordingServerBase;
using System.Xml.Linq;

namespace RecordingServerLogCrawler
{
    /// <summary>
    /// Log crawler main form. Implements the user interface.
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// Single connection owned by the form; all requests go through it, and all results come
        /// back through the events wired in the constructor.
        /// </summary>
        private RecordingServerBase.Connection _connection;
        /// <summary>
        /// WinForms timer, so ticks run on the UI thread; it runs only while the connection is in
        /// the Connected state.
        /// </summary>
        private System.Windows.Forms.Timer _refreshTimer;

        /// <summary>
        /// Constructor
        /// </summary>
        public MainForm()
            : base()
        {
            InitializeComponent();

            _connection = new Connection();
            // A fresh identifier is made for each form instance, set before any connect.
            _connection.SenderGuid = Guid.NewGuid();
            _connection.OnError += new RecordingServerBase.Connection.ErrorEventHander(ConnectionOnError);
            _connection.OnGetLogResponse += new RecordingServerBase.Connection.GetLogResponse(ConnectionOnGetLogResponse);
            _connection.OnGetRecorderCountResponse += new RecordingServerBase.Connection.GetRecorderCountResponse(ConnectionOnGetRecorderCountResponse);
            _connection.OnGetVersionResponse += new RecordingServerBase.Connection.GetVersionResponse(ConnectionOnGetVersionResponse);
            _connection.OnClearLogResponse += new RecordingServerBase.Connection.ClearLogResponse(ConnectionOnClearLogResponse);
            _connection.OnSendReportResponse += new RecordingServerBase.Connection.SendReportResponse(ConnectionOnSendReportResponse);
            _connection.OnConnectionStateChanged += new RecordingServerBase.Connection.ConnectionStateChanged(ConnectionOnConnectionStateChanged);
            _connection.OnGetLogDetailResponse += ConnectionOnGetLogDetailResponse;
            _connection.OnGetRecordingStatusResponse += ConnectionOnGetRecordingStatusResponse;

            // Cleared so that no placeholder text shows until the server answers.
            _serverVersion.Text = string.Empty;
            _recorderCount.Text = string.Empty;

            _refreshTimer = new System.Windows.Forms.Timer();
            // One poll per second once started.
            _refreshTimer.Interval = 1000;
            _refreshTimer.Tick += RefreshTimerTick;

            // Restores the address saved on the last successful connect.
            _videoServerIP.Text = Settings.Default["IP"] as string;
            Text = string.Format("Log Crawler {0}", Version);

            // Puts the recordings group on the same spot as the log group; the tab handler shows
            // one or the other.
            _recordingGroup.Location = new Point(_logGroup.Location.X, _logGroup.Location.Y);
        }

        /// <summary>
        /// Override. OnClosing event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Unhooked first so that the Disconnect below does not run the state handler against a
            // form that is closing.
            _connection.OnConnectionStateChanged -= ConnectionOnConnectionStateChanged;
            _connection.Disconnect();

            base.OnClosing(e);
        }

        /// <summary>
        /// Gets the version number formatted as v.v.v.0
        /// INTERNAL: This is not aliged with the version number of the product.
        /// </summary>
        public string Version
        {
            get
            {
                Version v = Assembly.GetExecutingAssembly().GetName().Version;
                return string.Format("{0}.{1}.{2}.0", v.Major, v.Minor, v.Build);
            }
        }

        void RefreshTimerTick(object sender, EventArgs e)
        {
            // Three independent requests; their results arrive later through the response
            // handlers, not as return values.
            _connection.GetLog();
            _connection.GetRecorderCount(true);
            _connection.GetRecordingStatus(true);
        }

        void ConnectionOnGetRecordingStatusResponse(object sender, RecorderEventArgs e)
        {
            if (InvokeRequired)
            {
                // Called off the UI thread, the handler re-runs itself synchronously on it and
                // returns; most other handlers here follow the same pattern.
                Invoke(new MethodInvoker(() => ConnectionOnGetRecordingStatusResponse(sender, e)));
                return;
            }

            // The list is rebuilt from scratch on each response, so a recording missing from the
            // latest response drops out.
            _statusList.Items.Clear();

            foreach (RecorderEntry recorder in e.Recorder)
            {
                // "Sender IP", "Filename", "Frame", "FPS", "Size", "Bitrate", "Start Delay"
                string[] s = new string[9];
                // Index i fills the i-th column added to _statusList; DisplayIndex only changes
                // the on-screen order, so this array order must match the column collection.
                s[0] = recorder.SenderIP;
                s[1] = recorder.FileName;
                s[2] = recorder.Frame.ToString();
                s[3] = recorder.FPS.ToString();
                // Size and bitrate are divided by 1024 before the kb suffix is added.
                s[4] = (recorder.Size / 1024).ToString() + " kb";
                s[5] = (recorder.Bitrate / 1024).ToString() + " kb";
                s[6] = ToMSString(recorder.FFMPEGStartDelay);
                s[7] = recorder.RecorderID.ToString();
                s[8] = ToMSString(recorder.FFMPEGDuration);

                _statusList.Items.Add(new ListViewItem(s));
            }
        }

        /// <summary>
        /// Splits a value at 1000 into whole and three-digit parts, e.g. 12345 gives "12.345 ms"
        /// and 7 gives "0.007 ms"; negative values print as plain numbers without a unit, e.g. -1
        /// gives "-1".
        /// </summary>
        private string ToMSString(long time)
        {
            if (time >= 0)
            {
                return string.Format("{0}.{1:000} ms", time / 1000, time % 1000);
            }
            return time.ToString();
        }


        void ConnectionOnGetLogDetailResponse(object sender, LogDetailEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => ConnectionOnGetLogDetailResponse(sender, e)));
                return;
            }

            // Reached only after SaveLogButtonClick asked for log details; a dialog opens on each
            // such response.
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Logging files (*.xml)|*.xml|All files (*.*)|*.*";
            dlg.DefaultExt = "xml";
            dlg.AddExtension = true;
            dlg.Title = "Save logging as";
            dlg.OverwritePrompt = true;

            // Cancelling discards the received entries.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                XDocument doc = new XDocument();
                doc.Add(new XElement("Log"));
                // Each entry supplies its own element, appended in received order under a single
                // Log root.
                foreach (LogEntry entry in e.Messages)
                {
                    doc.Root.Add(entry.ToXElement());
                }

                doc.Save(dlg.FileName);
            }
            dlg.Dispose();
        }

        void ConnectionOnConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => ConnectionOnConnectionStateChanged(sender, e)));
                return;
            }

            // Any state other than Connected is treated as disconnected.
            if (e.ConnectionState == ConnectionStateType.Connected)
            {
                // The address is persisted only after a connect succeeds.
                Settings.Default["IP"] = _videoServerIP.Text;
                Settings.Default.Save();

                // The address box stays disabled while connected; only the else branch re-enables
                // it.
                _connectButton.Enabled = true;
                _connectButton.Text = "Disconnect";
                _refreshButton.Enabled = true;
                _clearButton.Enabled = true;
                _sendReportButton.Enabled = true;
                _stopAllRecordingsButton.Enabled = true;

                // Calls the clear handler directly to empty the log box and disable saving before
                // the first poll.
                ConnectionOnClearLogResponse(this, new ResponseEventArgs(true, CommandType.ClearLog));

                _connection.GetVersion(); // Server version is updated when GetVersionResponse message is received
                _connection.SetLogLevel(LogLevelType.Debug);

                // Polling starts last, after the UI is in its connected state.
                _refreshTimer.Start();
            }
            else
            {
                // Stopping the timer first prevents further polls after the connection has
                // dropped.
                _refreshTimer.Stop();
                _videoServerIP.Enabled = true;
                _connectButton.Enabled = true;
                _connectButton.Text = "Connect";
                _refreshButton.Enabled = false;
                _clearButton.Enabled = false;
                _sendReportButton.Enabled = false;
                _stopAllRecordingsButton.Enabled = false;
                _saveLog.Enabled = false;

                _serverVersion.Text = string.Empty;
                _recorderCount.Text = string.Empty;
            }
        }

        void ConnectionOnSendReportResponse(object sender, ResponseEventArgs e)
        {
            if (e.Succeeded)
            {
                MessageBox.Show("Sending error report succeeded", "Error Report",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show("Sending error report failed", "Error Report",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        void ConnectionOnClearLogResponse(object sender, ResponseEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => ConnectionOnClearLogResponse(sender, e)));
                return;
            }

            // Save Log stays disabled until a non-empty log arrives again.
            _logBox.Lines = new string[0];
            _saveLog.Enabled = false;
        }

        void ConnectionOnGetVersionResponse(object sender, VersionEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => ConnectionOnGetVersionResponse(sender, e)));
                return;
            }
            _serverVersion.Text = string.Format("Server Version:\n{0}", e.Version);
        }

        void ConnectionOnGetRecorderCountResponse(object sender, RecorderCountEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => ConnectionOnGetRecorderCountResponse(sender, e)));
                return;
            }
            _recorderCount.Text = string.Format("Recorder: {0}", e.Count);
        }

        void ConnectionOnGetLogResponse(object sender, LogEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => ConnectionOnGetLogResponse(sender, e)));
                return;
            }

            // Redraws only when the line count changes, so unchanged ticks leave the scroll
            // position alone; a log that changes text without changing its count is not redrawn.
            if (_logBox.Lines.Length != e.Messages.Count)
            {
                _logBox.Lines = e.Messages.ToArray();
                if (_logBox.Lines.Length > 0)
                {
                    // Moves the caret to the start of the last line, e.g. lines "a" and "bc" give
                    // text length 4 minus 2, which is 2, then scrolls it into view.
                    _logBox.SelectionStart = _logBox.Text.Length - _logBox.Lines[_logBox.Lines.Length - 1].Length;
                    _logBox.ScrollToCaret();
                    _saveLog.Enabled = true;
                }
            }
        }

        void ConnectionOnError(object sender, ErrorEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => ConnectionOnError(sender, e)));
                return;
            }

            // Emptying the box makes the next log response redraw whenever the server holds any
            // lines, since zero no longer matches its count.
            _logBox.Text = string.Empty;
        }

        void ConnectButtonClick(object sender, EventArgs e)
        {
            // Both controls stay disabled until the state-changed handler re-enables them, so a
            // second click cannot start another connect or disconnect meanwhile.
            _connectButton.Enabled = false;
            _videoServerIP.Enabled = false;

            if (_connection.IsConnected)
            {
                // Will disconnect and call ConnectionOnConnectionStateChanged
                _connection.Disconnect();
            }
            else
            {
                // Connects on the fixed port 4001; the outcome is reported through the
                // state-changed event.
                _connection.Connect(_videoServerIP.Text, 4001);
            }
        }

        void RefreshButtonClick(object sender, EventArgs e)
        {
            if (_connection.IsConnected)
            {
                // Manual poll of the log only; the count and status are refreshed by the timer.
                _connection.GetLog();
            }
        }

        void ExitButtonClick(object sender, EventArgs e)
        {
            Close();
        }

        void ClearButtonClick(object sender, EventArgs e)
        {
            if (_connection.IsConnected)
            {
                _connection.ClearLog();
            }
        }

        void VideoServerIPKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    {
                        // Enter in the address box acts like the connect button; the null
                        // arguments are never read by ConnectButtonClick.
                        ConnectButtonClick(null, null);
                        break;
                    }
                default: break;
            }
        }

        void StopAllRecordingsButtonClick(object sender, EventArgs e)
        {
            if (_connection.IsConnected)
            {
                _connection.StopAllRecordings();
            }
        }

        void SendReportButtonClick(object sender, EventArgs e)
        {
            if (_connection.IsConnected)
            {
                _connection.SendReport();
            }
        }

        void SaveLogButtonClick(object sender, EventArgs e)
        {
            if (_connection.IsConnected)
            {
                // Only requests the details; the save dialog appears when the response arrives.
                _connection.GetLogDetail();
            }
        }

        private void _mainTab_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Tab 0 shows the log buttons and tab 1 the recording buttons; any other index hides
            // both.
            switch (_mainTab.SelectedIndex)
            {
                case 0: // Log Panel
                    {

                        _logGroup.Visible = true;
                        _recordingGroup.Visible = false;
                        break;
                    }
                case 1: // Recordings Panel
                    {
                        _logGroup.Visible = false;
                        _recordingGroup.Visible = true;
                        break;
                    }
                default:
                    {
                        _logGroup.Visible = false;
                        _recordingGroup.Visible = false;
                        break;
                    }
            }
        }
    }
}
