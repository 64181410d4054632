/*
 * Wraps a TcpLib connection to a recording server. Each public request method builds an XML
 * command through the static Command helper, and SendCommand encodes it as UTF-8 and sends it as
 * one packet, or raises OnError when nothing can be sent. Replies arrive in OnPacketReceived,
 * which parses the XML, reads the root Type attribute and has ResponseParser build the arguments
 * for the matching response event. Connect must run first, and packets are only received after the
 * underlying link reports Connected, which turns on AutoReceive. SenderGuid and the log level live
 * on Command, so every Connection instance shares them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;
using TcpLib;

namespace RecordingServerBase
{
    public class Connection
    {
        public delegate void ErrorEventHander(object sender, ErrorEventArgs e);
        public delegate void ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e);

        public delegate void StartRecordingResponse(object sender, RecorderEventArgs e);
        public delegate void StopRecordingResponse(object sender, RecorderEventArgs e);
        public delegate void StopAllRecordingsResponse(object sender, RecorderEventArgs e);
        public delegate void GetLogResponse(object sender, LogEventArgs e);
        public delegate void GetLogDetailResponse(object sender, LogDetailEventArgs e);
        public delegate void ClearLogResponse(object sender, ResponseEventArgs e);
        public delegate void GetVersionResponse(object sender, VersionEventArgs e);
        public delegate void SetLogLevelResponse(object sender, ResponseEventArgs e);
        public delegate void MountDrivesResponse(object sender, ResponseEventArgs e);
        public delegate void GetRecorderByIPResponse(object sender, RecorderEventArgs e);
        public delegate void GetRecorderByGUIDResponse(object sender, RecorderEventArgs e);
        public delegate void GetRecordingStatusResponse(object sender, RecorderEventArgs e);
        public delegate void GetRecorderCountResponse(object sender, RecorderCountEventArgs e);
        public delegate void SendReportResponse(object sender, ResponseEventArgs e);
        public delegate void VideoEditResponse(object sender, VideoEditEventArgs e);

        public event ErrorEventHander OnError;
        public event ConnectionStateChanged OnConnectionStateChanged;

        public event StartRecordingResponse OnStartResponse;
        public event StopRecordingResponse OnStopResponse;
        public event StopAllRecordingsResponse OnStopAllResponse;
        public event GetLogResponse OnGetLogResponse;
        public event GetLogDetailResponse OnGetLogDetailResponse;
        public event ClearLogResponse OnClearLogResponse;
        public event GetVersionResponse OnGetVersionResponse;
        public event SetLogLevelResponse OnSetLogLevelResponse;
        public event MountDrivesResponse OnMountDrivesResponse;
        public event GetRecorderByIPResponse OnGetRecorderByIPResponse;
        public event GetRecorderByGUIDResponse OnGetRecorderByGUIDResponse;
        public event GetRecordingStatusResponse OnGetRecordingStatusResponse;
        public event GetRecorderCountResponse OnGetRecorderCountResponse;
        public event SendReportResponse OnSendReportResponse;
        public event VideoEditResponse OnVideoEditResponse;

        /// <summary>
        /// Reads and writes static state on Command, so setting it on one Connection changes the
        /// sender id in commands built by all of them.
        /// </summary>
        public System.Guid SenderGuid
        {
            get { return Command.SenderGuid; }
            set { Command.SenderGuid = value; }
        }

        public bool IsConnected
        {
            // This is false before Connect and after Disconnect, because _connection is null then.
            get { return _connection != null && _connection.IsConnected; }
        }

        public System.Net.IPAddress ServerIPAddress
        {
            get 
            {
                System.Net.IPAddress ip;
                // Returns IPAddress.None when there is no connection or the remote address string
                // does not parse, so callers never receive null.
                if (_connection != null && System.Net.IPAddress.TryParse(_connection.RemoteIPAddress, out ip))
                    return ip;

                return System.Net.IPAddress.None; 
            }
        }

        /// <summary>
        /// Null until Connect and again after Disconnect.
        /// </summary>
        private TcpConnection _connection;
        private UTF8Encoding _encoding = new UTF8Encoding();
        /// <summary>
        /// Turns parsed reply documents into the argument objects for the response events.
        /// </summary>
        private ResponseParser _parser = new ResponseParser();

        public Connection()
        {

        }

        public void Connect(string ip, int port)
        {
            // Closing and unhooking any previous connection first keeps its events from reaching
            // this object alongside the new connection's events.
            Disconnect();

            _connection = new TcpConnection(0, 4);
            _connection.Header = new byte[4];
            // The handlers are attached before Connect so the Connected state change, which turns
            // on AutoReceive, is not missed.
            _connection.OnConnectionStateChanged += OnConnectionStateChangedEvent;
            _connection.OnError += OnConnectionError;
            _connection.OnPacketReceived += OnPacketReceived;
            _connection.Connect(ip, port);

        }

        /// <summary>
        /// Does nothing when there is no connection, so a second call has no effect; Connect also
        /// calls it.
        /// </summary>
        public void Disconnect()
        {
            if (_connection != null)
            {
                _connection.Close();
                _connection.OnConnectionStateChanged -= OnConnectionStateChangedEvent;
                _connection.OnError -= OnConnectionError;
                _connection.OnPacketReceived -= OnPacketReceived;
                _connection = null;
            }
        }

        /// <summary>
        /// driveMounts and timeStamp default to null and 0 and are passed unchanged to
        /// Command.CreateCommand.
        /// </summary>
        public void StartRecording(List<Camera> cameras, List<DriveMount> driveMounts = null, int timeStamp = 0)
        {
            XDocument command = Command.CreateCommand(CommandType.Start, cameras, driveMounts, timeStamp);
            SendCommand(command, CommandType.Start);
        }

        public void StopRecording(List<RecorderEntry> recorder = null)
        {
            // Only RecorderID is copied into each new Camera. For example, entries with RecorderID
            // 3 and 7 give two cameras that carry just 3 and 7, and a null list gives an empty
            // camera list.
            List<Camera> cameras = new List<Camera>();

            foreach (RecorderEntry entry in recorder ?? new List<RecorderEntry>())
            {
                Camera camera = new Camera();

                camera.RecorderID = entry.RecorderID;
                cameras.Add(camera);                
            }

            System.Xml.Linq.XDocument command = Command.CreateCommand(CommandType.Stop, cameras);

            // Unlike the other request methods, this one drops a null command here without raising
            // OnError.
            if (command != null)
                SendCommand(command, CommandType.Stop);
        }

        public void StopAllRecordings()
        {
            XDocument command = Command.CreateCommand(CommandType.StopAll);
            SendCommand(command, CommandType.StopAll);
        }

        public void GetLog()
        {
            XDocument command = Command.CreateCommand(CommandType.GetLog);
            SendCommand(command, CommandType.GetLog);
        }

        public void GetLogDetail()
        {
            XDocument command = Command.CreateCommand(CommandType.GetLogDetail);
            SendCommand(command, CommandType.GetLogDetail);
        }

        public void ClearLog()
        {
            XDocument command = Command.CreateCommand(CommandType.ClearLog);
            SendCommand(command, CommandType.ClearLog);
        }

        public void GetVersion()
        {
            XDocument command = Command.CreateCommand(CommandType.GetVersion);
            SendCommand(command, CommandType.GetVersion);
        }

        public void SetLogLevel(LogLevelType logLevel)
        {
            // The level is stored on the shared static Command before the command is built,
            // because CreateCommand receives no level argument. It also stays set for later
            // commands.
            Command.LogLevel = logLevel;
            XDocument command = Command.CreateCommand(CommandType.SetLogLevel);
            SendCommand(command, CommandType.SetLogLevel);
        }

        public void MountDrives(List<DriveMount> driveMounts)
        {
            // Cameras are passed as null because this command carries only drive mounts.
            XDocument command = Command.CreateCommand(CommandType.MountDrives, null, driveMounts);
            SendCommand(command, CommandType.MountDrives);
        }

        public void GetRecorderByIP()
        {
            XDocument command = Command.CreateCommand(CommandType.GetRecorderByIP);
            SendCommand(command, CommandType.GetRecorderByIP);
        }

        public void GetRecorderByGUID()
        {
            XDocument command = Command.CreateCommand(CommandType.GetRecorderByGUID);
            SendCommand(command, CommandType.GetRecorderByGUID);
        }

        public void GetRecorderCount(bool allCameras = false)
        {
            XDocument command = Command.CreateCommand(CommandType.GetRecorderCount);
            // The flag is added as a root attribute after the command is built. XAttribute writes
            // a bool as "true" or "false", so the default gives AllCameras="false".
            XAttribute attribute = new XAttribute("AllCameras", allCameras);
            // A null command gets no attribute, and SendCommand then reports it through OnError.
            if (command != null)
                command.Root.Add(attribute);

            SendCommand(command, CommandType.GetRecorderCount);
        }

        public void SendReport()
        {
            XDocument command = Command.CreateCommand(CommandType.SendReport);
            SendCommand(command, CommandType.SendReport);
        }

        public void GetRecordingStatus(bool allCameras = false)
        {
            XDocument command = Command.CreateCommand(CommandType.GetRecordingStatus);
            XAttribute attribute = new XAttribute("AllCameras", allCameras);
            if (command != null)
                command.Root.Add(attribute);

            SendCommand(command, CommandType.GetRecordingStatus);
        }

        public void VideoEdit(List<VideoEditJob> jobs, bool sendStatusMessages, int videoEditID)
        {
            // The jobs go in as the fifth argument, with cameras and drive mounts null and the
            // time stamp 0. The two flags are added afterwards as root attributes.
            XDocument command = Command.CreateCommand(CommandType.VideoEdit, null, null, 0, jobs);
            XAttribute attributeSendStatusMessages = new XAttribute("SendStatusMessages", sendStatusMessages);
            XAttribute attributeVideoEditID = new XAttribute("VideoEditID", videoEditID);
            if (command != null)
            {
                command.Root.Add(attributeSendStatusMessages);
                command.Root.Add(attributeVideoEditID);
            }


            SendCommand(command, CommandType.VideoEdit);
        }

        /// <summary>
        /// Every request passes through here.
        /// </summary>
        private void SendCommand(XDocument command, CommandType type)
        {
            // A null command, a missing connection or a closed connection all end in OnError
            // rather than an exception, and nothing is queued for later.
            if (command != null && _connection != null && _connection.IsConnected)
            {
                // The XML is written without indentation or line breaks and encoded as UTF-8, and
                // the whole document is sent as a single packet.
                byte[] data = _encoding.GetBytes(command.ToString(SaveOptions.DisableFormatting));
                _connection.SendPacket(data);
            }
            else
            {
                if (OnError != null)
                {
                    // For example, a GetLog request while disconnected reports "unable to send
                    // command GetLog".
                    ErrorEventArgs args = new ErrorEventArgs(string.Format("unable to send command {0}", type));
                    OnError(this, args);
                }
            }
        }

        /// <summary>
        /// Runs for each packet TcpLib delivers once AutoReceive is on.
        /// </summary>
        private void OnPacketReceived(object sender, PacketReceivedEventArgs e)
        {
            try
            {
                // Each packet is treated as one complete UTF-8 XML document.
                string response = _encoding.GetString(e.Data, 0, e.Data.Length);
                XDocument document = XDocument.Parse(response);
                // A missing Type attribute throws a NullReferenceException here, and the catch
                // below turns it into an OnError report.
                string type = document.Root.Attribute("Type").Value;

                // Type names that match no case are dropped without raising any event.
                switch (Command.CommandTypeByName(type))
                {
                    case CommandType.Start:
                        // The parser is only called when the matching event has a subscriber, and
                        // the same applies to every case below.
                        if (OnStartResponse != null)
                            OnStartResponse(this, _parser.CreateRecorderEventArgs(document, CommandType.Start));
                        break;
                    case CommandType.Stop:
                        if (OnStopResponse != null)
                            OnStopResponse(this, _parser.CreateRecorderEventArgs(document, CommandType.Stop));
                        break;
                    case CommandType.StopAll:
                        if (OnStopAllResponse != null)
                            OnStopAllResponse(this, _parser.CreateRecorderEventArgs(document, CommandType.StopAll));
                        break;
                    case CommandType.GetLog:
                        if (OnGetLogResponse != null)
                            OnGetLogResponse(this, _parser.CreateGetLogEventArgs(document));
                        break;
                    case CommandType.GetLogDetail:
                        if (OnGetLogDetailResponse != null)
                            OnGetLogDetailResponse(this, _parser.CreateGetLogDetailEventArgs(document));
                        break;
                    case CommandType.ClearLog:
                        if (OnClearLogResponse != null)
                            OnClearLogResponse(this, _parser.CreateResponseEventArgs(document, CommandType.ClearLog));
                        break;
                    case CommandType.GetVersion:
                        if (OnGetVersionResponse != null)
                            OnGetVersionResponse(this, _parser.CreateGetVersionEventArgs(document));
                        break;
                    case CommandType.SetLogLevel:
                        if (OnSetLogLevelResponse != null)
                            OnSetLogLevelResponse(this, _parser.CreateResponseEventArgs(document, CommandType.SetLogLevel));
                        break;
                    case CommandType.MountDrives:
                        if (OnMountDrivesResponse != null)
                            OnMountDrivesResponse(this, _parser.CreateResponseEventArgs(document, CommandType.MountDrives));
                        break;
                    case CommandType.GetRecorderByIP:
                        if (OnGetRecorderByIPResponse != null)
                            OnGetRecorderByIPResponse(this, _parser.CreateRecorderEventArgs(document, CommandType.GetRecorderByIP));
                        break;
                    case CommandType.GetRecorderByGUID:
                        if (OnGetRecorderByGUIDResponse != null)
                            OnGetRecorderByGUIDResponse(this, _parser.CreateRecorderEventArgs(document, CommandType.GetRecorderByGUID));
                        break;
                    case CommandType.GetRecorderCount:
                        if (OnGetRecorderCountResponse != null)
                            OnGetRecorderCountResponse(this, _parser.CreateRecorderCountEventArgs(document));
                        break;
                    case CommandType.SendReport:
                        if (OnSendReportResponse != null)
                            OnSendReportResponse(this, _parser.CreateResponseEventArgs(document, CommandType.SendReport));
                        break;
                    case CommandType.GetRecordingStatus:
                        if (OnGetRecordingStatusResponse != null)
                            OnGetRecordingStatusResponse(this, _parser.CreateRecorderEventArgs(document, CommandType.GetRecordingStatus));
                        break;
                    case CommandType.VideoEdit:
                        if (OnVideoEditResponse != null)
                            OnVideoEditResponse(this, _parser.CreateVideoEditEventArgs(document, CommandType.VideoEdit));
                        break;
                }
            }
            catch (System.Exception exc)
            {
                // Malformed XML, parser exceptions and exceptions thrown by response event
                // handlers all end up here, because the handlers run inside the try. The full
                // exception text becomes the error message.
                if (OnError != null)
                {
                    ErrorEventArgs args = new ErrorEventArgs(exc.ToString());
                    OnError(this, args);
                }
            }
        }

        private void OnConnectionError(object sender, TcpLib.ErrorEventArgs e)
        {
            if (OnError != null)
            {
                // TcpLib errors are raised again as this library's ErrorEventArgs, using the text
                // of the TcpError value.
                ErrorEventArgs args = new ErrorEventArgs(e.TcpError.ToString());
                OnError(this, args);
            }
        }

        private void OnConnectionStateChangedEvent(object sender, ConnectionStateChangeEventArgs e)
        {
            if (e.State == ConnectionStates.Connected)
            {
                // Receiving is turned on only once the link is up, so no reply packets are
                // delivered before then.
                _connection.AutoReceive = true;
            }

            if (OnConnectionStateChanged != null)
            {
                ConnectionStateChangedEventArgs args = new ConnectionStateChangedEventArgs(e.State);
                // The sender passed on is the underlying TcpConnection and not this Connection,
                // unlike in the other events.
                OnConnectionStateChanged(sender, args);
            }
        }
    }
}
