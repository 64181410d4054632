/*
 * Unit tests for the library's model and logging types without any network: Camera XML round
 * trips, ffmpeg arguments and URLs, unknown enum names, DriveMount, VideoEditJob, XmlLogger, and
 * Command document building. Several of these types keep static state (Resource.Logger,
 * XmlLogger.OnLogEntry, Command.SenderGuid, Command.LogLevel). The assembly therefore runs its
 * tests one at a time, and each test sets the static values it relies on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using RecordingServerBase;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CameraTests
{
    private static bool Logged(string text)
    {
        // Searches the shared Resource.Logger for Error entries only. Entries logged by earlier
        // tests stay there as well.
        return Resource.Logger.LogMessages.Any(entry => entry.LogLevel == LogLevelType.Error && entry.ToString().Contains(text));
    }

    [Fact]
    public void XmlRoundTripKeepsEveryField()
    {
        Camera camera = new Camera { ID = 7, Manufacturer = Camera.CameraManufacturerEnum.Axis, RecordingType = Camera.RecordingTypeEnum.ffmpeg,
            RecordingPath = "/videos", Filename = "hall.mp4", IP = System.Net.IPAddress.Parse("127.0.0.5"), Username = "u", Password = "p",
            EnableAudio = true, Muxer = Camera.MuxerEnum.ts, Name = "Hall", VideoCodec = Camera.VideoCodecEnum.VP8, Bitrate = 900,
            Resolution = Camera.ResolutionEnum.R720x480, FPS = 12, TimeoutInMS = 5000, RTSPProtocol = Camera.RTSPProtocolEnum.UDPMulticast };
        // The argument is a path prefix for Filename; an empty string leaves the name as stored.
        XElement element = camera.ToXElement(string.Empty);

        Camera copy = new Camera();
        Assert.True(copy.FromXElement(element));

        // After the round trip, Filename holds the path joined to the name, while RecordingPath
        // keeps "/videos".
        Assert.Equal("/videos/hall.mp4", copy.Filename);
        Assert.Equal("/videos", copy.RecordingPath);
        // The resolution is written as "720x480", without the R of the enum name.
        Assert.Equal("720x480", element.Element("Resolution").Value);
        // The copy's Filename is already full, so writing it again with an empty prefix must give
        // an identical element.
        Assert.True(XNode.DeepEquals(element, copy.ToXElement(string.Empty)));

        // A prefix is joined to the name with "/"; null leaves the name unchanged.
        Assert.Equal("/common/a.mp4", new Camera { Filename = "a.mp4" }.ToXElement("/common").Element("Filename").Value);
        Assert.Equal("a.mp4", new Camera { Filename = "a.mp4" }.ToXElement(null).Element("Filename").Value);
    }

    [Fact]
    public void FFMPEGArgumentsFollowManufacturerAudioTransportAndCredentials()
    {
        Camera bosch = new Camera { IP = System.Net.IPAddress.Parse("127.0.0.2"), Name = "Door", StreamIndex = 2, Line = 3 };
        // With the default manufacturer and transport, the argument string starts with a space and
        // carries "-stimeout 2000000". The URL uses the given inst and line.
        Assert.Equal(" -stimeout 2000000 -i \"rtsp://127.0.0.2/?inst=2&line=3\" -c:v copy -b:a 64k -bufsize 14000 -metadata title=\"Door\" \"/v/a.mp4\"",
            bosch.GetFFMPEGArguments("/v/a.mp4"));

        bosch.EnableAudio = true;
        bosch.Username = "admin";
        bosch.Password = "pw";
        bosch.RTSPProtocol = Camera.RTSPProtocolEnum.TCP;
        bosch.ConnectionTimeout = 0;
        // Audio appends "&enableaudio=1&audio_line=1" and the aac options; credentials go in as
        // user:pw@. TCP transport with ConnectionTimeout 0 gives "-rtsp_transport tcp" and no
        // -stimeout.
        Assert.Equal("-rtsp_transport tcp -i \"rtsp://admin:pw@127.0.0.2/?inst=2&line=3&enableaudio=1&audio_line=1\" -c:v copy -c:a libvo_aacenc -ac 1 -ar 44100 -b:a 64k -bufsize 14000 -metadata title=\"Door\" \"/v/a.mp4\"",
            bosch.GetFFMPEGArguments("/v/a.mp4"));

        Camera axis = new Camera { Manufacturer = Camera.CameraManufacturerEnum.Axis, Name = "say \"hi\"", FragmentedHeader = true, MinFragDuration = 40 };
        // The Axis path is used. With no IP set, the URL uses 127.0.0.1. The fragmented header
        // adds movflags and min_frag_duration 40. Quotes in the name are escaped with a backslash.
        Assert.Equal(" -stimeout 2000000 -i \"rtsp://127.0.0.1/axis-media/media.amp\" -movflags frag_keyframe -min_frag_duration 40 -c:v copy -b:a 64k -bufsize 14000 -metadata title=\"say \\\"hi\\\"\" \"a.mp4\"",
            axis.GetFFMPEGArguments("a.mp4"));
        axis.Username = "viewer";
        axis.Password = "pw";
        Assert.Contains("-i \"rtsp://viewer:pw@127.0.0.1/axis-media/media.amp\"", axis.GetFFMPEGArguments("a.mp4"));
    }

    [Fact]
    public void RecordingUrlDependsOnManufacturer()
    {
        Camera camera = new Camera { IP = System.Net.IPAddress.Parse("127.0.0.3"), IDSIndex = 4 };
        // By default the URL is the IP with inst=1&line=1; the AutoDome type gives the bare IP,
        // Axis adds its media path, and IDS gives only IDSIndex.
        Assert.Equal("127.0.0.3/?inst=1&line=1", camera.GetRecordingUrl);
        camera.RecordingType = Camera.RecordingTypeEnum.AutoDome;
        Assert.Equal("127.0.0.3", camera.GetRecordingUrl);
        camera.Manufacturer = Camera.CameraManufacturerEnum.Axis;
        Assert.Equal("127.0.0.3/axis-media/media.amp", camera.GetRecordingUrl);
        camera.Manufacturer = Camera.CameraManufacturerEnum.IDS;
        Assert.Equal("4", camera.GetRecordingUrl);
    }

    [Fact]
    public void UnknownEnumNameIsLoggedAsErrorAndKeepsValue()
    {
        Camera camera = new Camera();
        camera.MuxerName = "avi";
        camera.MuxerName = "nomuxer";
        camera.ResolutionName = "1x1";

        // The unknown name "nomuxer" keeps the earlier avi, and the resolution keeps its default
        // R1280x720. Each unknown name is logged as an Error.
        Assert.Equal(Camera.MuxerEnum.avi, camera.Muxer);
        Assert.Equal(Camera.ResolutionEnum.R1280x720, camera.Resolution);
        Assert.True(Logged("unknown muxer: nomuxer"));
        // The logged name is "R1x1", so "R" is prefixed to the given name before the lookup.
        Assert.True(Logged("unknown resolution: R1x1"));
        // An unknown manufacturer falls back to Bosch, with an error saying so.
        Assert.Equal(Camera.CameraManufacturerEnum.Bosch, Camera.GetCameraManufacturerByName("Sony"));
        Assert.True(Logged("unknown camera manufacturer: Sony - using Bosch"));
    }

    [Fact]
    public void DriveMountRoundTripEqualityAndMountType()
    {
        DriveMount mount = new DriveMount(3, @"\\store\video\", "WG", "user", "pw", 'r', 2) { Type = DriveMount.MountType.Drive };
        DriveMount copy = new DriveMount();

        Assert.True(copy.FromXElement(mount.ToXElement()));
        // The round trip drops the trailing backslash of the path and upper-cases the drive
        // letter.
        Assert.Equal(@"\\store\video", copy.Path);
        Assert.Equal('R', copy.DriveLetter);
        Assert.Equal(DriveMount.MountType.Drive, copy.Type);

        mount.Path = copy.Path;
        mount.DriveLetter = 'R';
        // The IDs differ (99 against 3), yet the mounts are expected equal with equal hash codes,
        // while a different Domain makes them unequal.
        mount.ID = 99;
        Assert.Equal(mount, copy);
        Assert.Equal(mount.GetHashCode(), copy.GetHashCode());
        copy.Domain = "other";
        Assert.NotEqual(mount, copy);

        Assert.Equal(DriveMount.MountType.Drive, DriveMount.GetMountTypeByName("Drive"));
        // An unknown type name falls back to UNC.
        Assert.Equal(DriveMount.MountType.UNC, DriveMount.GetMountTypeByName("nfs"));
        // An element with no content fails to parse.
        Assert.False(copy.FromXElement(new XElement("DriveMount")));
    }

    [Fact]
    public void VideoEditJobRoundTripPerTypeAndStatusNode()
    {
        List<VideoEditJob> jobs = new List<VideoEditJob>
        {
            new VideoEditJob(VideoEditJob.JobTypeEnum.Cut, 1) { SourceFiles = { "a" }, DestinationFile = "b", StartTimeInMS = 10, EndTimeInMS = 20 },
            new VideoEditJob(VideoEditJob.JobTypeEnum.Concat, 2) { SourceFiles = { "a", "b" }, DestinationFile = "c" },
            new VideoEditJob(VideoEditJob.JobTypeEnum.Delete, 3) { SourceFiles = { "a", "b" } },
            new VideoEditJob(VideoEditJob.JobTypeEnum.Copy, 4) { SourceFiles = { "a" }, DestinationFile = "b" },
            new VideoEditJob(VideoEditJob.JobTypeEnum.Move, 5) { SourceFiles = { "a" }, DestinationFile = "b" },
        };

        foreach (VideoEditJob job in jobs)
        {
            XElement element = VideoEditJob.ToXElement(job);
            VideoEditJob copy = VideoEditJob.FromXElement(element);
            Assert.Equal(job.JobType, copy.JobType);
            Assert.Equal(job.ID, copy.ID);
            Assert.Equal(job.SourceFiles, copy.SourceFiles);
            // Writing the parsed copy of each job type again must give an identical element.
            Assert.True(XNode.DeepEquals(element, VideoEditJob.ToXElement(copy)));
        }
        Assert.Equal(10, VideoEditJob.FromXElement(VideoEditJob.ToXElement(jobs[0])).StartTimeInMS);

        jobs[1].DurationInMS = 1234;
        // The status node holds only ID, Type and Duration.
        Assert.Equal("<Job ID=\"2\" Type=\"Concat\" Duration=\"1234\" />", jobs[1].StatusNode.ToString());
        // An unknown Type gives null rather than a job.
        Assert.Null(VideoEditJob.FromXElement(new XElement("Job", new XAttribute("Type", "Blur"))));
    }
}

public class XmlLoggerTests
{
    private static XmlLogger LoggerWithEveryLevel()
    {
        XmlLogger logger = new XmlLogger();
        // One entry per LogLevelType value, five in all, with the level name as the message.
        foreach (LogLevelType level in Enum.GetValues(typeof(LogLevelType)))
        {
            logger.Add("C", "M", level.ToString(), level);
        }
        return logger;
    }

    private static string[] Lines(XmlLogger logger, LogLevelType level)
    {
        // Keeps the text after the last space of each Log element, which is the message, that is,
        // the level name.
        return logger.GetXDocument(level, true).Root.Elements("Log").Select(e => e.Value.Substring(e.Value.LastIndexOf(' ') + 1)).ToArray();
    }

    [Fact]
    public void ResponseDocumentIsFilteredByLevel()
    {
        XmlLogger logger = LoggerWithEveryLevel();

        Assert.Equal(5, logger.LogMessages.Count);
        // Debug returns everything. Comment returns only Comment. Info and above return that level
        // and the ones listed after it, without Comment.
        Assert.Equal(new[] { "Debug", "Comment", "Info", "Warning", "Error" }, Lines(logger, LogLevelType.Debug));
        Assert.Equal(new[] { "Comment" }, Lines(logger, LogLevelType.Comment));
        Assert.Equal(new[] { "Info", "Warning", "Error" }, Lines(logger, LogLevelType.Info));
        Assert.Equal(new[] { "Warning", "Error" }, Lines(logger, LogLevelType.Warning));
        Assert.Equal(new[] { "Error" }, Lines(logger, LogLevelType.Error));

        // Passing true as the third argument gives the GetLogDetail form with LogEntry elements.
        // With false as the second argument, Succeeded reads "false".
        XDocument response = logger.GetXDocument(LogLevelType.Warning, false, true);
        Assert.Equal("GetLogDetail", response.Root.Attribute("Type").Value);
        Assert.Equal("false", response.Root.Attribute("Succeeded").Value);
        Assert.Equal(new[] { "Warning", "Error" }, response.Root.Elements("LogEntry").Select(e => e.Attribute("LogLevel").Value));
    }

    [Fact]
    public void HasErrorClearAndCapacity()
    {
        XmlLogger logger = new XmlLogger();
        logger.Add("C", "M", "fine", LogLevelType.Warning);
        Assert.False(logger.HasError);
        logger.Add("C", "M", "broken", LogLevelType.Error);
        Assert.True(logger.HasError);
        logger.Clear();
        Assert.False(logger.HasError);

        // After 1500 adds, 1001 entries remain, and the newest, 1499, is last.
        for (int i = 0; i < 1500; i++)
        {
            logger.Add("C", "M", i.ToString(), LogLevelType.Info);
        }
        Assert.Equal(1001, logger.LogMessages.Count);
        Assert.EndsWith(": 1499", logger.LogMessages.Last().ToString());
    }

    [Fact]
    public void XmlRoundTripAndLogEntryEvent()
    {
        List<string> raised = new List<string>();
        XmlLogger.LogEntryEventHandler handler = (sender, e) => raised.Add(e.Message);
        // OnLogEntry is static, so the handler is removed straight after the one Add, to avoid
        // collecting entries from other tests.
        XmlLogger.OnLogEntry += handler;
        XmlLogger logger = new XmlLogger();
        logger.Add("Camera", "Start", "line one\nline \"two\"", LogLevelType.Warning);
        XmlLogger.OnLogEntry -= handler;

        // The event's message equals the entry's ToString text.
        Assert.Equal(logger.LogMessages[0].ToString(), Assert.Single(raised));
        Assert.Contains("Warning Camera.Start: line one", raised[0]);

        XmlLogger copy = new XmlLogger();
        // Round-tripping through XML text keeps the level and the message, including the newline
        // and the quotes.
        copy.FromXElement(XElement.Parse(logger.ToXElement().ToString()));
        Assert.Equal(LogLevelType.Warning, copy.LogMessages[0].LogLevel);
        Assert.Equal(raised[0], copy.LogMessages[0].ToString());
    }
}

public class CommandTests
{
    public CommandTests()
    {
        // CreateCommand returns null for an empty sender Guid (see NoCommandWithoutSenderGuid).
        // xUnit runs this constructor before each test, so each test starts with a fresh non-empty
        // Guid.
        Command.SenderGuid = Guid.NewGuid();
    }

    [Fact]
    public void StartCommandHoldsDriveMountsCamerasAndTimeStamp()
    {
        List<Camera> cameras = new List<Camera> { new Camera { ID = 1, RecordingPath = "/v", Filename = "a.mp4" }, new Camera { ID = 2, RecordingPath = "/v", Filename = "b.mp4" } };
        // 42 is written as the TimeStamp attribute, next to one DriveMount element and one Camera
        // element per camera.
        XDocument command = Command.CreateCommand(CommandType.Start, cameras, new List<DriveMount> { new DriveMount() }, 42);

        Assert.Equal("Start", command.Root.Attribute("Type").Value);
        Assert.Equal(Command.SenderGuid.ToString(), command.Root.Attribute("SenderGUID").Value);
        Assert.Equal("42", command.Root.Attribute("TimeStamp").Value);
        Assert.Single(command.Root.Elements("DriveMount"));
        // Camera filenames are written joined to their RecordingPath.
        Assert.Equal(new[] { "/v/a.mp4", "/v/b.mp4" }, command.Root.Elements("Camera").Select(c => c.Element("Filename").Value));
        // An empty camera list gives no Start command.
        Assert.Null(Command.CreateCommand(CommandType.Start, new List<Camera>()));
    }

    [Fact]
    public void StopSetLogLevelAndVideoEditCommands()
    {
        XDocument stop = Command.CreateCommand(CommandType.Stop, new List<Camera> { new Camera { RecorderID = 5 }, new Camera { RecorderID = 6 } });
        // A Stop command lists the cameras' RecorderIDs, in order.
        Assert.Equal(new[] { "5", "6" }, stop.Root.Elements("Recorder").Select(r => r.Attribute("RecorderID").Value));

        // Command.LogLevel is static and supplies the LogLevel attribute of the SetLogLevel
        // command.
        Command.LogLevel = LogLevelType.Warning;
        Assert.Equal("Warning", Command.CreateCommand(CommandType.SetLogLevel).Root.Attribute("LogLevel").Value);

        // The job list is the fifth argument; cameras and drive mounts are not needed for
        // VideoEdit.
        XDocument edit = Command.CreateCommand(CommandType.VideoEdit, null, null, 0, new List<VideoEditJob> { new VideoEditJob(VideoEditJob.JobTypeEnum.Delete, 9) });
        Assert.Equal("9", edit.Root.Element("Job").Attribute("ID").Value);
        // An empty drive list gives no MountDrives command.
        Assert.Null(Command.CreateCommand(CommandType.MountDrives, null, new List<DriveMount>()));
        Assert.Equal(CommandType.GetRecorderByGUID, Command.CommandTypeByName("GetRecorderByGUID"));
    }

    [Fact]
    public void NoCommandWithoutSenderGuid()
    {
        Command.SenderGuid = Guid.Empty;
        Assert.Null(Command.CreateCommand(CommandType.GetLog));
    }
}
