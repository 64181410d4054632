/*
 * Stand-in for the recording server: it answers every command of RecordingServerBase.Connection on
 * loopback from state kept in memory, using the library's own server-side pieces. It records
 * nothing: for each camera it logs the ffmpeg command line that the real server would run, and
 * video edit jobs that need a renderer (Cut, Concat) encode nothing. Packets are framed as in
 * stubs/TcpLib: a 4-byte little-endian length, then the UTF-8 XML.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using RecordingServerBase;

namespace RecordingServer
{
    /// <summary>
    /// Start runs an accept thread that hands each client to its own background thread, and Serve
    /// reads length-prefixed packets until a short read or an IOException ends the connection. Each
    /// packet goes through Handle, which reads Type and SenderGUID, dispatches through Execute and
    /// adds Succeeded; if anything throws after Type is read, the reply keeps only Type and
    /// Succeeded false. Recorders live in one list guarded by _lock, with IDs counting up from 1.
    /// FindRecorders first drops every recorder whose elapsed time has reached its camera's
    /// TimeoutInMS, so status queries are what expire them. GetLog filters entries by the level
    /// last set through SetLogLevel.
    /// </summary>
    public class Server
    {
        private class Recorder
        {
            public int RecorderID;
            public Camera Camera;
            public string SenderIP;
            public Guid SenderGuid;
            public long StartDelay;
            public Stopwatch Watch;
        }

        private readonly TcpListener _listener;
        private readonly object _lock = new object();
        private readonly List<Recorder> _recorders = new List<Recorder>();
        private int _nextRecorderID = 1;
        private LogLevelType _logLevel = LogLevelType.Info;

        public Server(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            _listener.Start();
            Thread thread = new Thread(AcceptLoop);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    Thread thread = new Thread(() => Serve(client));
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            string senderIP = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                BinaryReader reader = new BinaryReader(stream);
                BinaryWriter writer = new BinaryWriter(stream);
                try
                {
                    while (true)
                    {
                        int length = reader.ReadInt32();
                        byte[] data = reader.ReadBytes(length);
                        if (data.Length < length)
                        {
                            break;
                        }

                        XElement response = Handle(Encoding.UTF8.GetString(data), senderIP);
                        if (response != null)
                        {
                            byte[] payload = Encoding.UTF8.GetBytes(response.ToString(SaveOptions.DisableFormatting));
                            writer.Write(payload.Length);
                            writer.Write(payload);
                        }
                    }
                }
                catch (IOException) { }
            }
        }

        /// <summary>
        /// Answers one command; null when not even its Type can be read.
        /// </summary>
        private XElement Handle(string text, string senderIP)
        {
            XElement response = null;
            try
            {
                XElement command = XElement.Parse(text);
                CommandType type = Command.CommandTypeByName(command.Attribute("Type").Value);
                response = new XElement("Response", new XAttribute("Type", type));
                Guid senderGuid = Guid.Parse(command.Attribute("SenderGUID").Value);

                // The three queries that the Log Crawler sends every second are not logged, or they would flood the log.
                if (type != CommandType.GetLog && type != CommandType.GetRecorderCount && type != CommandType.GetRecordingStatus)
                {
                    Log("Handle", string.Format("{0} from {1} ({2})", type, senderIP, senderGuid), LogLevelType.Debug);
                }
                bool succeeded = Execute(type, command, senderIP, senderGuid, response);
                response.Add(new XAttribute("Succeeded", succeeded));
            }
            catch (Exception exc)
            {
                Log("Handle", string.Format("unreadable command: {0}", exc.Message), LogLevelType.Error);
                if (response != null)
                {
                    response = new XElement("Response", response.Attribute("Type"), new XAttribute("Succeeded", false));
                }
            }
            return response;
        }

        private bool Execute(CommandType type, XElement command, string senderIP, Guid senderGuid, XElement response)
        {
            switch (type)
            {
                case CommandType.Start:
                    return StartRecorders(command, senderIP, senderGuid, response);
                case CommandType.Stop:
                    bool allFound = true;
                    foreach (XElement element in command.Elements("Recorder"))
                    {
                        int recorderID = Int32.Parse(element.Attribute("RecorderID").Value);
                        List<Recorder> stopped = RemoveRecorders(r => r.RecorderID == recorderID);
                        allFound &= stopped.Count > 0;
                        AddRecorders(response, stopped, false);
                    }
                    return allFound;
                case CommandType.StopAll:
                    AddRecorders(response, RemoveRecorders(r => true), false);
                    return true;
                case CommandType.GetRecordingStatus:
                    AddRecorders(response, FindRecorders(command, senderGuid), true);
                    return true;
                case CommandType.GetRecorderCount:
                    response.Add(new XElement("RecorderCount", FindRecorders(command, senderGuid).Count));
                    return true;
                case CommandType.GetRecorderByIP:
                    AddRecorders(response, FindRecorders(r => r.SenderIP == senderIP), true);
                    return true;
                case CommandType.GetRecorderByGUID:
                    AddRecorders(response, FindRecorders(r => r.SenderGuid == senderGuid), true);
                    return true;
                case CommandType.GetLog:
                case CommandType.GetLogDetail:
                    response.Add(Resource.Logger.GetXDocument(_logLevel, true, type == CommandType.GetLogDetail).Root.Elements());
                    return true;
                case CommandType.ClearLog:
                    Resource.Logger.Clear();
                    return true;
                case CommandType.SetLogLevel:
                    _logLevel = XmlLogger.LogLevelTypeByName(command.Attribute("LogLevel").Value);
                    return true;
                case CommandType.GetVersion:
                    response.Add(new XElement("Version", Assembly.GetExecutingAssembly().GetName().Version));
                    return true;
                case CommandType.MountDrives:
                    return MountDrives(command);
                case CommandType.SendReport:
                    string file = Path.Combine(Path.GetTempPath(), string.Format("RecordingServerReport_{0:yyyyMMdd_HHmmss_fff}.xml", DateTime.Now));
                    Resource.Logger.ToXElement().Save(file);
                    Log("SendReport", string.Format("report written to {0}", file), LogLevelType.Info);
                    return true;
                case CommandType.VideoEdit:
                    return VideoEdit(command, response);
                default:
                    return false;
            }
        }

        private bool StartRecorders(XElement command, string senderIP, Guid senderGuid, XElement response)
        {
            Stopwatch received = Stopwatch.StartNew();
            MountDrives(command);

            bool allRead = true;
            foreach (XElement element in command.Elements("Camera"))
            {
                Camera camera = new Camera();
                if (!camera.FromXElement(element))
                {
                    allRead = false;
                    continue;
                }
                Log("Start", string.Format("camera {0}: ffmpeg {1}", camera.ID, camera.GetFFMPEGArguments(camera.Filename)), LogLevelType.Info);

                Recorder recorder = new Recorder { Camera = camera, SenderIP = senderIP, SenderGuid = senderGuid };
                lock (_lock)
                {
                    recorder.RecorderID = _nextRecorderID++;
                    _recorders.Add(recorder);
                    recorder.StartDelay = received.ElapsedMilliseconds;
                    recorder.Watch = Stopwatch.StartNew();
                }
                AddRecorders(response, new List<Recorder> { recorder }, true);
            }
            return allRead;
        }

        private bool MountDrives(XElement command)
        {
            bool allRead = true;
            foreach (XElement element in command.Elements("DriveMount"))
            {
                DriveMount driveMount = new DriveMount();
                allRead &= driveMount.FromXElement(element);
                Log("MountDrives", string.Format("drive mount {0} ({1})", driveMount, driveMount.MountTypeName), LogLevelType.Info);
            }
            return allRead;
        }

        private bool VideoEdit(XElement command, XElement response)
        {
            response.Add(command.Attribute("VideoEditID"));

            bool allSucceeded = true;
            foreach (XElement element in command.Elements("Job"))
            {
                VideoEditJob job = VideoEditJob.FromXElement(element);
                if (job == null)
                {
                    allSucceeded = false;
                    continue;
                }

                Stopwatch watch = Stopwatch.StartNew();
                job.Succeeded = RunJob(job);
                job.DurationInMS = watch.ElapsedMilliseconds;
                allSucceeded &= job.Succeeded;
                response.Add(job.StatusNode);
            }
            return allSucceeded;
        }

        private bool RunJob(VideoEditJob job)
        {
            try
            {
                switch (job.JobType)
                {
                    case VideoEditJob.JobTypeEnum.Copy:
                        File.Copy(job.SourceFiles[0], job.DestinationFile, true);
                        break;
                    case VideoEditJob.JobTypeEnum.Move:
                        File.Move(job.SourceFiles[0], job.DestinationFile);
                        break;
                    case VideoEditJob.JobTypeEnum.Delete:
                        foreach (string file in job.SourceFiles)
                        {
                            if (!File.Exists(file))
                            {
                                throw new FileNotFoundException("no such file", file);
                            }
                            File.Delete(file);
                        }
                        break;
                    default:
                        // Cut and Concat would need a renderer: only their sources are checked.
                        if (!job.SourceFiles.TrueForAll(File.Exists))
                        {
                            throw new FileNotFoundException("a source file is missing");
                        }
                        break;
                }
                Log("VideoEdit", string.Format("job {0} {1} done", job.ID, job.JobType), LogLevelType.Info);
                return true;
            }
            catch (Exception exc)
            {
                Log("VideoEdit", string.Format("job {0} {1} failed: {2}", job.ID, job.JobType, exc.Message), LogLevelType.Error);
                return false;
            }
        }

        private List<Recorder> FindRecorders(XElement command, Guid senderGuid)
        {
            bool allCameras = (bool?)command.Attribute("AllCameras") ?? false;
            return FindRecorders(r => allCameras || r.SenderGuid == senderGuid);
        }

        /// <summary>
        /// Drops the recorders whose timeout has run out, then gives those that match.
        /// </summary>
        private List<Recorder> FindRecorders(Predicate<Recorder> match)
        {
            lock (_lock)
            {
                foreach (Recorder recorder in RemoveRecorders(r => r.Watch.ElapsedMilliseconds >= r.Camera.TimeoutInMS))
                {
                    Log("FindRecorders", string.Format("recorder {0} timed out", recorder.RecorderID), LogLevelType.Info);
                }
                return _recorders.FindAll(match);
            }
        }

        private List<Recorder> RemoveRecorders(Predicate<Recorder> match)
        {
            lock (_lock)
            {
                List<Recorder> removed = _recorders.FindAll(match);
                _recorders.RemoveAll(removed.Contains);
                return removed;
            }
        }

        private static void AddRecorders(XElement response, List<Recorder> recorders, bool isRecording)
        {
            foreach (Recorder recorder in recorders)
            {
                Camera camera = recorder.Camera;
                long duration = recorder.Watch.ElapsedMilliseconds;
                int bitrate = camera.Bitrate * 1024;
                response.Add(new XElement("Recorder",
                    new XAttribute("CameraID", camera.ID),
                    new XAttribute("RecorderID", recorder.RecorderID),
                    new XAttribute("TimeRemaining", camera.TimeoutInMS - duration),
                    new XAttribute("CameraIP", camera.IP),
                    new XAttribute("IsRecording", isRecording),
                    new XAttribute("Frame", duration * camera.FPS / 1000),
                    new XAttribute("FPS", camera.FPS),
                    new XAttribute("Size", (long)bitrate / 8 * duration / 1000),
                    new XAttribute("Bitrate", bitrate),
                    new XAttribute("FileName", camera.Filename ?? string.Empty),
                    new XAttribute("SenderIP", recorder.SenderIP),
                    new XAttribute("StartDelay", recorder.StartDelay),
                    new XAttribute("Duration", duration)));
            }
        }

        private static void Log(string methodName, string message, LogLevelType logLevel)
        {
            Resource.Logger.Add("RecordingServer", methodName, message, logLevel);
        }
    }
}
