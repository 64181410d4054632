/*
 * Example client of RecordingServerBase: connects to a recording server, then runs one command a
 * line from standard input and prints each answer before reading the next line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using RecordingServerBase;

namespace RecordingClient
{
    static class Program
    {
        /// <summary>
        /// Printed in place of an answer when a line fails with one of the exception types caught
        /// in Main.
        /// </summary>
        private const string Usage = "usage: start FILE | stop RECORDERID... | stopall | status [all] | count [all] | byip | byguid | log | logdetail | clearlog | loglevel LEVEL | version | mount FILE | report | videoedit FILE [VIDEOEDITID] | quit";

        /// <summary>
        /// Ties each command to its reply. Every event handler ends in Answer, which sets the
        /// event. The main thread waits on it after Connect and after each command. Being
        /// auto-reset, each Set releases one wait.
        /// </summary>
        private static readonly AutoResetEvent _answered = new AutoResetEvent(false);

        static int Main(string[] args)
        {
            // Handlers are attached before Connect, so a connection-state event raised by Connect
            // already reaches Answer and releases the wait below. The GUID is new on every run.
            Connection connection = new Connection();
            connection.SenderGuid = Guid.NewGuid();
            Subscribe(connection);

            connection.Connect(args.Length > 0 ? args[0] : "127.0.0.1", args.Length > 1 ? Int32.Parse(args[1]) : 4001);
            // Any event releases the wait, including OnError, so IsConnected is checked as well. A
            // timeout or a failed connect ends the program with exit code 1.
            if (!_answered.WaitOne(10000) || !connection.IsConnected)
            {
                Console.WriteLine("not connected");
                return 1;
            }

            string line;
            // The loop stops at end of input (ReadLine gives null) or at a line that is exactly
            // "quit" once trimmed. The connection is then closed.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                // Splits on spaces only, so "status  all" gives two words. An empty or blank line
                // gives none and is skipped without waiting for an answer.
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                Console.WriteLine("> {0}", line.Trim());
                // Input errors print the usage line: "stop x" makes Int32.Parse throw
                // FormatException, "loglevel" alone throws IndexOutOfRangeException at words[1],
                // and a missing file throws FileNotFoundException, an IOException. Other
                // exceptions leave Main.
                try
                {
                    Run(connection, words);
                    // Waits up to 10 s for one answer; on timeout it prints "no answer" and reads
                    // the next line.
                    if (!_answered.WaitOne(10000))
                    {
                        Console.WriteLine("no answer");
                    }
                }
                catch (Exception exc) when (exc is ArgumentException || exc is FormatException || exc is IOException || exc is IndexOutOfRangeException)
                {
                    Console.WriteLine(Usage);
                }
            }

            connection.Disconnect();
            return 0;
        }

        private static void Run(Connection connection, string[] words)
        {
            // "all" counts only as the second word; "status all" calls GetRecordingStatus(true).
            // Commands that take no flag ignore it.
            bool all = words.Length > 1 && words[1] == "all";
            switch (words[0])
            {
                case "start":
                    // The file's Camera and DriveMount children are both read. The third argument
                    // is whole seconds since 1970-01-01 UTC, truncated by the int cast (90.7 s
                    // gives 90).
                    XElement file = XElement.Load(words[1]);
                    connection.StartRecording(ReadCameras(file), ReadDriveMounts(file), (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);
                    break;
                case "stop":
                    // Thrown as ArgumentException so that the catch in Main prints the usage line.
                    if (words.Length < 2)
                    {
                        throw new ArgumentException("no recorder ID");
                    }
                    List<RecorderEntry> recorders = new List<RecorderEntry>();
                    for (int i = 1; i < words.Length; i++)
                    {
                        // Only RecorderID carries the parsed number; the other fields are empty or
                        // zero, and IsRecording is true. "stop 3 7" sends two entries, with IDs 3
                        // and 7.
                        recorders.Add(new RecorderEntry(string.Empty, 0, Int32.Parse(words[i]), 0, true, 0, 0, 0, 0, string.Empty, string.Empty, 0, 0));
                    }
                    connection.StopRecording(recorders);
                    break;
                case "stopall": connection.StopAllRecordings(); break;
                case "status": connection.GetRecordingStatus(all); break;
                case "count": connection.GetRecorderCount(all); break;
                case "byip": connection.GetRecorderByIP(); break;
                case "byguid": connection.GetRecorderByGUID(); break;
                case "log": connection.GetLog(); break;
                case "logdetail": connection.GetLogDetail(); break;
                case "clearlog": connection.ClearLog(); break;
                case "loglevel": connection.SetLogLevel(XmlLogger.LogLevelTypeByName(words[1])); break;
                case "version": connection.GetVersion(); break;
                // Reads only the DriveMount children of the file.
                case "mount": connection.MountDrives(ReadDriveMounts(XElement.Load(words[1]))); break;
                case "report": connection.SendReport(); break;
                case "videoedit":
                    List<VideoEditJob> jobs = new List<VideoEditJob>();
                    foreach (XElement element in XElement.Load(words[1]).Elements("Job"))
                    {
                        jobs.Add(VideoEditJob.FromXElement(element));
                    }
                    // The optional third word is the video edit ID; without it, 0 is sent.
                    connection.VideoEdit(jobs, false, words.Length > 2 ? Int32.Parse(words[2]) : 0);
                    break;
                default:
                    // An unknown command word also reaches the usage line through the
                    // ArgumentException catch.
                    throw new ArgumentException(words[0]);
            }
        }

        private static List<Camera> ReadCameras(XElement file)
        {
            List<Camera> cameras = new List<Camera>();
            // Every Camera child is turned into a Camera in document order, with no filtering.
            foreach (XElement element in file.Elements("Camera"))
            {
                Camera camera = new Camera();
                camera.FromXElement(element);
                cameras.Add(camera);
            }
            return cameras;
        }

        private static List<DriveMount> ReadDriveMounts(XElement file)
        {
            List<DriveMount> driveMounts = new List<DriveMount>();
            foreach (XElement element in file.Elements("DriveMount"))
            {
                DriveMount driveMount = new DriveMount();
                driveMount.FromXElement(element);
                driveMounts.Add(driveMount);
            }
            return driveMounts;
        }

        private static void Subscribe(Connection connection)
        {
            // Each handler, including those for errors and state changes, goes through Answer and
            // so releases the waiting main thread.
            connection.OnConnectionStateChanged += (s, e) => Answer("connection: {0}", e.ConnectionState);
            connection.OnError += (s, e) => Answer("error: {0}", e.Message);
            connection.OnStartResponse += PrintRecorders;
            connection.OnStopResponse += PrintRecorders;
            connection.OnStopAllResponse += PrintRecorders;
            connection.OnGetRecordingStatusResponse += PrintRecorders;
            connection.OnGetRecorderByIPResponse += PrintRecorders;
            connection.OnGetRecorderByGUIDResponse += PrintRecorders;
            connection.OnGetRecorderCountResponse += (s, e) => Answer("{0}: {1} recorder(s)", e.Command, e.Count);
            connection.OnGetLogResponse += (s, e) => Answer("{0}: Succeeded={1}{2}", e.Command, e.Succeeded, Lines(e.Messages));
            // Each LogEntry is shown in its one-line ToString form.
            connection.OnGetLogDetailResponse += (s, e) => Answer("{0}: Succeeded={1}{2}", e.Command, e.Succeeded, Lines(e.Messages.ConvertAll(m => m.ToString())));
            connection.OnGetVersionResponse += (s, e) => Answer("{0}: {1} (Major {2}, Minor {3}, Build {4})", e.Command, e.Version, e.Major, e.Minor, e.Build);
            connection.OnClearLogResponse += PrintResponse;
            connection.OnSetLogLevelResponse += PrintResponse;
            connection.OnMountDrivesResponse += PrintResponse;
            connection.OnSendReportResponse += PrintResponse;
            connection.OnVideoEditResponse += (s, e) => Answer("{0} {1}: Succeeded={2}{3}", e.Command, e.VideoEditID, e.Succeeded,
                Lines(e.Jobs.ConvertAll(j => string.Format("job {0} {1}: {2} ms", j.ID, j.Type, j.Duration))));
        }

        private static void PrintRecorders(object sender, RecorderEventArgs e)
        {
            // One indented line per recorder. Times are shown in ms, and startdelay and duration
            // come from FFMPEGStartDelay and FFMPEGDuration.
            Answer("{0}: Succeeded={1}{2}", e.Command, e.Succeeded, Lines(e.Recorder.ConvertAll(r => string.Format(
                "recorder {0}: camera {1} ({2}) file {3} recording={4} remaining={5} ms frame={6} fps={7} size={8} bitrate={9} startdelay={10} ms duration={11} ms",
                r.RecorderID, r.CameraID, r.CameraIP, r.FileName, r.IsRecording, r.TimeRemaining, r.Frame, r.FPS, r.Size, r.Bitrate, r.FFMPEGStartDelay, r.FFMPEGDuration))));
        }

        private static void PrintResponse(object sender, ResponseEventArgs e)
        {
            Answer("{0}: Succeeded={1}", e.Command, e.Succeeded);
        }

        private static string Lines(List<string> lines)
        {
            // Example: ["a", "b"] gives a newline, then "  a", a newline and "  b". An empty list
            // gives "", so the answer stays on one line.
            return lines.Count == 0 ? string.Empty : Environment.NewLine + "  " + string.Join(Environment.NewLine + "  ", lines);
        }

        private static void Answer(string format, params object[] values)
        {
            Console.WriteLine(format, values);
            // Set comes after WriteLine, so the answer is printed before the main thread goes on
            // to echo the next command.
            _answered.Set();
        }
    }
}
