/*
 * Runs the client Connection against a real in-process RecordingServer.Server and checks each
 * request's response event end to end. Client wraps one Connection, pushes every raised event args
 * object into a single blocking queue, and waits for the Connected state before a test may send.
 * Ask sends one command and takes the next queued object, so each test has to consume responses in
 * exactly the order they are raised. xUnit builds a new ClientTests instance per test, so each
 * test starts its own server and client and tears both down in Dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RecordingServerBase;
using Xunit;

/// <summary>
/// Connects a Connection to a stand-in server on a free loopback port and collects what it raises.
/// </summary>
public sealed class Client : IDisposable
{
    /// <summary>
    /// One FIFO queue for every subscribed event. An event a test leaves unread is returned by the
    /// next Next call and then fails that call's type check.
    /// </summary>
    private readonly BlockingCollection<object> _raised = new BlockingCollection<object>();
    public readonly Connection Connection = new Connection();
    /// <summary>
    /// Each client has its own sender Guid, which is what lets the GUID-scoped queries below tell
    /// two clients on the same IP apart.
    /// </summary>
    public readonly Guid Guid = Guid.NewGuid();

    public Client(int port)
    {
        Connection c = Connection;
        // All response events are subscribed, so a reply of the wrong kind shows up as a type
        // mismatch in Next instead of a 10 second timeout.
        c.OnError += (s, e) => _raised.Add(e);
        c.OnConnectionStateChanged += (s, e) => _raised.Add(e);
        c.OnStartResponse += (s, e) => _raised.Add(e);
        c.OnStopResponse += (s, e) => _raised.Add(e);
        c.OnStopAllResponse += (s, e) => _raised.Add(e);
        c.OnGetLogResponse += (s, e) => _raised.Add(e);
        c.OnGetLogDetailResponse += (s, e) => _raised.Add(e);
        c.OnClearLogResponse += (s, e) => _raised.Add(e);
        c.OnGetVersionResponse += (s, e) => _raised.Add(e);
        c.OnSetLogLevelResponse += (s, e) => _raised.Add(e);
        c.OnMountDrivesResponse += (s, e) => _raised.Add(e);
        c.OnGetRecorderByIPResponse += (s, e) => _raised.Add(e);
        c.OnGetRecorderByGUIDResponse += (s, e) => _raised.Add(e);
        c.OnGetRecordingStatusResponse += (s, e) => _raised.Add(e);
        c.OnGetRecorderCountResponse += (s, e) => _raised.Add(e);
        c.OnSendReportResponse += (s, e) => _raised.Add(e);
        c.OnVideoEditResponse += (s, e) => _raised.Add(e);
        c.SenderGuid = Guid;
        c.Connect("127.0.0.1", port);
        // The first raised object must be the state change to Connected; a connect error raised
        // first fails the IsType check inside Next.
        Assert.Equal(ConnectionStateType.Connected, Next<ConnectionStateChangedEventArgs>().ConnectionState);
    }

    /// <summary>
    /// Sends as this client, whose Guid is the sender's, and gives the next event raised.
    /// </summary>
    public T Ask<T>(Action<Connection> send)
    {
        // SenderGuid is set again on every Ask because a test may change it (ErrorsAreReported
        // sets Guid.Empty), and later Asks must not send with that value.
        Connection.SenderGuid = Guid;
        send(Connection);
        return Next<T>();
    }

    public T Next<T>()
    {
        object raised;
        // Waits at most 10000 ms for the next object.
        Assert.True(_raised.TryTake(out raised, 10000), "nothing raised");
        // Assert.IsType demands the exact runtime type, not a derived one, so T must name the
        // precise event args class raised.
        return Assert.IsType<T>(raised);
    }

    public void Dispose()
    {
        Connection.Disconnect();
    }
}

public class ClientTests : IDisposable
{
    /// <summary>
    /// Constructed with 0; the tests connect through _server.Port rather than a fixed number.
    /// </summary>
    private readonly RecordingServer.Server _server = new RecordingServer.Server(0);
    private readonly Client _client;

    public ClientTests()
    {
        // The server is started before the client, because the Client constructor already asserts
        // that the connect succeeded.
        _server.Start();
        _client = new Client(_server.Port);
    }

    public void Dispose()
    {
        // The client disconnects before the server stops.
        _client.Dispose();
        _server.Stop();
    }

    private static List<Camera> Cameras(params int[] ids)
    {
        // Each camera records into the temp directory as "camera" plus its id plus ".mp4" at 25
        // FPS and bitrate 800. For example, id 1 gives camera1.mp4, which
        // StartRecordingListsNewRecorders expects joined to the temp path.
        return ids.Select(id => new Camera { ID = id, RecordingPath = Path.GetTempPath(), Filename = "camera" + id + ".mp4", FPS = 25, Bitrate = 800 }).ToList();
    }

    private RecorderEventArgs Start(Client client, params int[] ids)
    {
        // Start always sends one default DriveMount and the value 17 as the third argument.
        return client.Ask<RecorderEventArgs>(c => c.StartRecording(Cameras(ids), new List<DriveMount> { new DriveMount() }, 17));
    }

    private static IEnumerable<int> IDs(RecorderEventArgs e)
    {
        return e.Recorder.Select(r => r.RecorderID);
    }

    [Fact]
    public void StartRecordingListsNewRecorders()
    {
        RecorderEventArgs started = Start(_client, 1, 2);

        Assert.True(started.Succeeded);
        Assert.Equal(CommandType.Start, started.Command);
        Assert.Equal(new[] { 1, 2 }, IDs(started));
        RecorderEntry first = started.Recorder[0];
        Assert.Equal(1, first.CameraID);
        Assert.Equal("127.0.0.1", first.CameraIP);
        Assert.Equal(Path.Combine(Path.GetTempPath(), "camera1.mp4"), first.FileName);
        Assert.True(first.IsRecording);
        Assert.Equal(25, first.FPS);
        // The bitrate of 800 is expected back multiplied by 1024, giving 819200.
        Assert.Equal(800 * 1024, first.Bitrate);
        Assert.Equal("127.0.0.1", first.SenderIP);
        // TimeRemaining is expected just below 18000000, at most 1000 less, since the recording
        // has only just begun.
        Assert.InRange(first.TimeRemaining, 18000000 - 1000, 18000000);
    }

    [Fact]
    public void StatusAndCountCoverOwnOrAllCameras()
    {
        using (Client other = new Client(_server.Port))
        {
            Start(_client, 1, 2);
            Start(other, 3);
            // The sleep ensures each recorder has run at least 200 ms, the lower bound asserted
            // below.
            System.Threading.Thread.Sleep(200);

            RecorderEventArgs own = _client.Ask<RecorderEventArgs>(c => c.GetRecordingStatus());
            Assert.Equal(new[] { 1, 2 }, IDs(own));
            RecorderEntry entry = own.Recorder[0];
            Assert.InRange(entry.FFMPEGDuration, 200, 5000);
            // The frame count is expected to follow duration at 25 FPS. For example, 400 ms gives
            // 400 * 25 / 1000 = 10.
            Assert.Equal(entry.FFMPEGDuration * 25 / 1000, entry.Frame);
            // The size is the byte rate times seconds, with 800L forcing long arithmetic. For
            // example, 400 ms gives 819200 / 8 = 102400 bytes/s, and 102400 * 400 / 1000 = 40960.
            Assert.Equal(800L * 1024 / 8 * entry.FFMPEGDuration / 1000, entry.Size);
            Assert.Equal(18000000 - entry.FFMPEGDuration, entry.TimeRemaining);

            // Without an argument, status covers only the sender's own cameras (1 and 2 above).
            // With true, it covers every client's cameras, so the other client also sees 1, 2 and
            // 3.
            Assert.Equal(new[] { 1, 2, 3 }, IDs(other.Ask<RecorderEventArgs>(c => c.GetRecordingStatus(true))));
            Assert.Equal(1, other.Ask<RecorderCountEventArgs>(c => c.GetRecorderCount()).Count);
            Assert.Equal(3, _client.Ask<RecorderCountEventArgs>(c => c.GetRecorderCount(true)).Count);
        }
    }

    [Fact]
    public void TimedOutRecorderIsDropped()
    {
        List<Camera> cameras = Cameras(1, 2);
        // A 1 ms timeout on camera 1 only. After the 50 ms wait, status is expected to list
        // recorder 2 alone.
        cameras[0].TimeoutInMS = 1;
        _client.Ask<RecorderEventArgs>(c => c.StartRecording(cameras));
        System.Threading.Thread.Sleep(50);

        Assert.Equal(new[] { 2 }, IDs(_client.Ask<RecorderEventArgs>(c => c.GetRecordingStatus())));
    }

    [Fact]
    public void RecordersBySenderIPAndGUID()
    {
        using (Client other = new Client(_server.Port))
        {
            Start(_client, 1);
            Start(other, 2);

            Assert.Equal(new[] { 1 }, IDs(_client.Ask<RecorderEventArgs>(c => c.GetRecorderByGUID())));
            Assert.Equal(new[] { 2 }, IDs(other.Ask<RecorderEventArgs>(c => c.GetRecorderByGUID())));
            Assert.Equal(new[] { 1, 2 }, IDs(_client.Ask<RecorderEventArgs>(c => c.GetRecorderByIP())));
        }
    }

    [Fact]
    public void StopRecordingStopsTheGivenRecorders()
    {
        RecorderEventArgs started = Start(_client, 1, 2);

        // Take(1) stops only recorder 1, and the reply lists it as no longer recording.
        RecorderEventArgs stopped = _client.Ask<RecorderEventArgs>(c => c.StopRecording(started.Recorder.Take(1).ToList()));
        Assert.True(stopped.Succeeded);
        Assert.False(Assert.Single(stopped.Recorder).IsRecording);
        Assert.Equal(new[] { 2 }, IDs(_client.Ask<RecorderEventArgs>(c => c.GetRecordingStatus())));

        // Sending both recorders again is expected to fail, since recorder 1 is already stopped.
        Assert.False(_client.Ask<RecorderEventArgs>(c => c.StopRecording(started.Recorder)).Succeeded);
        // Sent without Ask, so its response is not read.
        _client.Connection.StopRecording();
    }

    [Fact]
    public void StopAllRecordingsStopsEveryRecorder()
    {
        Start(_client, 1, 2);

        RecorderEventArgs stopped = _client.Ask<RecorderEventArgs>(c => c.StopAllRecordings());
        Assert.Equal(CommandType.StopAll, stopped.Command);
        Assert.Equal(new[] { 1, 2 }, IDs(stopped));
        // After StopAll, even the all-senders count is zero.
        Assert.Equal(0, _client.Ask<RecorderCountEventArgs>(c => c.GetRecorderCount(true)).Count);
    }

    [Fact]
    public void LogGetDetailClearAndLevel()
    {
        // Clearing first leaves only entries produced by this test in the log.
        Assert.True(_client.Ask<ResponseEventArgs>(c => c.ClearLog()).Succeeded);
        Start(_client, 4);

        LogEventArgs log = _client.Ask<LogEventArgs>(c => c.GetLog());
        Assert.Contains(log.Messages, m => m.Contains("Info RecordingServer.Start: camera 4: ffmpeg"));
        // The default level filters out Debug entries from GetLog.
        Assert.DoesNotContain(log.Messages, m => m.Contains("Debug"));

        Assert.True(_client.Ask<ResponseEventArgs>(c => c.SetLogLevel(LogLevelType.Debug)).Succeeded);
        LogDetailEventArgs detail = _client.Ask<LogDetailEventArgs>(c => c.GetLogDetail());
        // Once the level is Debug, the detail log is expected to contain a Debug entry for this
        // GetLogDetail request itself from 127.0.0.1.
        Assert.Contains(detail.Messages, m => m.LogLevel == LogLevelType.Debug && m.ToString().Contains("GetLogDetail from 127.0.0.1"));

        _client.Ask<ResponseEventArgs>(c => c.ClearLog());
        _client.Ask<ResponseEventArgs>(c => c.SetLogLevel(LogLevelType.Error));
        // After clearing and switching to Error, GetLog is expected to return nothing.
        Assert.Empty(_client.Ask<LogEventArgs>(c => c.GetLog()).Messages);
    }

    [Fact]
    public void VersionIsSplitIntoMajorMinorBuild()
    {
        // The expected version comes from the server assembly's own version.
        Version expected = typeof(RecordingServer.Server).Assembly.GetName().Version;
        VersionEventArgs version = _client.Ask<VersionEventArgs>(c => c.GetVersion());

        Assert.Equal(expected.ToString(), version.Version);
        Assert.Equal(new[] { expected.Major, expected.Minor, expected.Build }, new[] { version.Major, version.Minor, version.Build });
    }

    [Fact]
    public void MountDrivesAndSendReport()
    {
        ResponseEventArgs mounted = _client.Ask<ResponseEventArgs>(c => c.MountDrives(new List<DriveMount> { new DriveMount(1, @"\\store\v", "u", "p", 'v') }));
        Assert.Equal(CommandType.MountDrives, mounted.Command);
        Assert.True(mounted.Succeeded);

        ResponseEventArgs report = _client.Ask<ResponseEventArgs>(c => c.SendReport());
        Assert.True(report.Succeeded);
        // The report path is read from the last entry of the in-process Resource.Logger.
        string written = Resource.Logger.LogMessages.Last().ToString();
        // 18 is the length of "report written to ", so the substring is the file path.
        string file = written.Substring(written.IndexOf("report written to ") + 18);
        // The drive letter 'v' is expected upper-cased in the report as "V:".
        Assert.Contains(@"1 - V: - \\store\v", File.ReadAllText(file));
        File.Delete(file);
    }

    [Fact]
    public void VideoEditCopiesAndDeletesFiles()
    {
        // GetTempFileName creates an empty source file. The jobs run in list order: copy it, then
        // delete it.
        string source = Path.GetTempFileName();
        string copy = source + ".copy";
        List<VideoEditJob> jobs = new List<VideoEditJob>
        {
            new VideoEditJob(VideoEditJob.JobTypeEnum.Copy, 1) { SourceFiles = { source }, DestinationFile = copy },
            new VideoEditJob(VideoEditJob.JobTypeEnum.Delete, 2) { SourceFiles = { source } },
        };

        VideoEditEventArgs edited = _client.Ask<VideoEditEventArgs>(c => c.VideoEdit(jobs, false, 12));
        Assert.True(edited.Succeeded);
        Assert.Equal(12, edited.VideoEditID);
        Assert.Equal(new[] { VideoEditJob.JobTypeEnum.Copy, VideoEditJob.JobTypeEnum.Delete }, edited.Jobs.Select(j => j.Type).ToArray());
        Assert.True(File.Exists(copy));
        Assert.False(File.Exists(source));

        // Running the Delete job again fails because its source file is already gone.
        Assert.False(_client.Ask<VideoEditEventArgs>(c => c.VideoEdit(jobs.Skip(1).ToList(), false, 13)).Succeeded);
        File.Delete(copy);
    }

    [Fact]
    public void ErrorsAreReported()
    {
        Connection unconnected = new Connection();
        List<string> errors = new List<string>();
        unconnected.OnError += (s, e) => errors.Add(e.Message);
        // This Connection was never connected. The error is checked straight after the call with a
        // plain list, so it is raised during the call.
        unconnected.GetLog();
        Assert.Equal("unable to send command GetLog", Assert.Single(errors));

        // With an empty sender Guid, each command fails before sending and the error comes through
        // the client's queue. This matches CreateCommand returning null for Guid.Empty in
        // NoCommandWithoutSenderGuid.
        _client.Connection.SenderGuid = Guid.Empty;
        _client.Connection.GetVersion();
        Assert.Equal("unable to send command GetVersion", _client.Next<RecordingServerBase.ErrorEventArgs>().Message);
        _client.Connection.GetRecorderCount();
        Assert.Equal("unable to send command GetRecorderCount", _client.Next<RecordingServerBase.ErrorEventArgs>().Message);
        _client.Connection.GetRecordingStatus();
        Assert.Equal("unable to send command GetRecordingStatus", _client.Next<RecordingServerBase.ErrorEventArgs>().Message);
        // Ask restores the client's Guid, so this failure comes from the empty job list.
        Assert.Equal("unable to send command VideoEdit", _client.Ask<RecordingServerBase.ErrorEventArgs>(c => c.VideoEdit(new List<VideoEditJob>(), false, 1)).Message);

        // A bare listener on a free loopback port acts as a server whose reply has an unknown
        // Type. The Client constructor can reach Connected before AcceptTcpClient, because the
        // listener's backlog completes the TCP handshake.
        System.Net.Sockets.TcpListener garbage = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        garbage.Start();
        using (Client unreadable = new Client(((System.Net.IPEndPoint)garbage.LocalEndpoint).Port))
        using (System.Net.Sockets.TcpClient peer = garbage.AcceptTcpClient())
        {
            byte[] response = System.Text.Encoding.UTF8.GetBytes("<Response Type=\"Unknown\" />");
            // Frame: BitConverter's 4-byte length in machine byte order, then the UTF-8 bytes, so
            // response.Length + 4 bytes in total.
            peer.GetStream().Write(BitConverter.GetBytes(response.Length).Concat(response).ToArray(), 0, response.Length + 4);
            Assert.Contains("Unknown", unreadable.Next<RecordingServerBase.ErrorEventArgs>().Message);
        }
        garbage.Stop();

        int port = _server.Port;
        // With the server stopped, connecting to its old port is refused.
        _server.Stop();
        Connection refused = new Connection();
        BlockingCollection<object> raised = new BlockingCollection<object>();
        refused.OnError += (s, e) => raised.Add(e.Message);
        refused.OnConnectionStateChanged += (s, e) => raised.Add(e.ConnectionState);
        refused.Connect("127.0.0.1", port);
        object first = null, second = null;
        // Two objects are expected in order: the error message, then the state.
        Assert.True(raised.TryTake(out first, 10000) && raised.TryTake(out second, 10000));
        Assert.Equal("ConnectionRefused", first);
        // The refusal is reported as the SocketError name ConnectionRefused, followed by the state
        // ConnectionFailed.
        Assert.Equal(ConnectionStateType.ConnectionFailed, second);
    }
}
