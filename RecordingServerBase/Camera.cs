/*
 * Holds the settings of one recording camera and turns them into a stream address, an ffmpeg
 * command line for recording, and an XML element that can be read back. The constructor gives
 * every setting a default, so FromXElement only overwrites the settings whose elements are
 * present. The string *Name properties wrap the enum properties, so text from XML passes through
 * them in both directions; an unknown name is logged instead of thrown. ToXElement may assign
 * Filename as a side effect, so a camera serialized twice keeps the same file name.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace RecordingServerBase
{
    /// <summary>
    /// Most values here are computed on read from the public properties, so a changed property
    /// takes effect at the next call of GetFFMPEGArguments, GetRecordingUrl or ToXElement.
    /// </summary>
    public class Camera
    {
        #region enums

        /// <summary>
        /// Parsed from XML text by name in RecordingTypeName and GetRecordingTypeByName, so
        /// renaming a member stops older settings text from parsing.
        /// </summary>
        public enum RecordingTypeEnum
        {
            AutoDome,
            VlcVideo,
            IDSuEye,
            ffmpeg
        }

        /// <summary>
        /// Selects the address layout in GetRecordingUrl: Bosch gets inst/line query parameters,
        /// Axis gets the fixed media path, and IDS uses a device index instead of an address.
        /// </summary>
        public enum CameraManufacturerEnum
        {
            Bosch,
            Axis,
            IDS
        }

        public enum MuxerEnum  //Muxers for Transcoding
        {
            mpeg1,
            ts,
            ps,
            mp4,
            avi,
            asf,
            ogg
        }

        /// <summary>
        /// Member names are written as they are into XML and read back through VideoCodecName with
        /// a case-sensitive parse, so spelling and case matter.
        /// </summary>
        public enum VideoCodecEnum  //Video Codecs for Transcoding
        {
            mp1v,
            mp2v,
            mp4v,
            SVQ1,
            SVQ3,
            DVDv,
            WMV1,
            WMV2,
            WMV3,
            DVSD,
            MJPG,
            H263,
            h264,
            theo,
            IV20,
            IV40,
            RV10,
            cvid,
            VP31,
            FLV1,
            CYUV,
            HFYU,
            MSVC,
            MRLE,
            AASC,
            FLIC,
            QPEG,
            VP8
        }

        public enum AudioCodecEnum //Audio Codecs for Transcoding
        {
            mpga,
            mp3,
            mp4a,
            a52,
            vorb,
            spx,
            flac
        }

        /// <summary>
        /// Identifiers cannot start with a digit, so each name carries an R prefix that
        /// ResolutionName strips and adds back. Width and height come from
        /// GetWidthFromResolutionEnum and GetHeightFromResolutionEnum.
        /// </summary>
        public enum ResolutionEnum  //Resolution for Transcoding
        {
            R1920x1080,
            R1600x900,
            R1366x768,
            R1280x720,
            R720x480
        }

        /// <summary>
        /// Default means no transport flag is passed to ffmpeg. The other members map to the
        /// strings in RTSPProtocolFFMPEGParam, as noted beside each.
        /// </summary>
        public enum RTSPProtocolEnum //RTSP Transport Protocol
        {
            UDP, //"udp"
            TCP, //"tcp"
            UDPMulticast, //"udp_multicast"
            HTTP, //"http"
            Default
        }

        #endregion

        public int ID { get; set; } //DB ID of Cam

        /// <summary>
        /// These defaults matter because FromXElement skips missing elements: a camera read from
        /// XML that lacks a setting keeps the value set here. RecordingPath, Filename and Name stay
        /// null, and RecorderID stays 0.
        /// </summary>
        public Camera()
        {
            //Set Default Values of Camera
            ID = 0;
            IP = IPAddress.Loopback; //127.0.0.1
            IDSIndex = 0;
            Manufacturer = CameraManufacturerEnum.Bosch;
            RecordingType = RecordingTypeEnum.VlcVideo;
            Username = string.Empty;
            Password = string.Empty;
            StreamIndex = 1;
            Line = 1;
            BoschPTZEnabled = false;
            IDSUndistortEnabled = false;
            IDSFPS = 30;
            IDSExposureTime = -1;
            // -1 makes IsLocal true.
            RecordingServerID = -1;
            IsRecording = false;
            RecordingIndex = 0;
            EnableAudio = false;
            Muxer = MuxerEnum.mp4;
            Record = true;
            Show = false;

            //Transcoding
            EnableTranscoding = false;
            VideoCodec = VideoCodecEnum.h264;
            AudioCodec = AudioCodecEnum.mp3;
            Bitrate = 3500;
            Resolution = ResolutionEnum.R1280x720;
            FPS = 30;
            //
            TimeoutInMS = 18000000;
            //
            FragmentedHeader = false;
            // -1 keeps -min_frag_duration out of the ffmpeg arguments, which add it only for
            // values above zero.
            MinFragDuration = -1;
            //
            RTSPProtocol = RTSPProtocolEnum.Default;
            // Any value above zero adds -stimeout to the ffmpeg arguments. ffmpeg reads that
            // option in microseconds, so this default is 2 seconds.
            ConnectionTimeout = 2000000;
        }

        #region ffmpeg

        public string GetFFMPEGArguments(string fullPath)
        {
            string args = string.Empty;
            string rtsp = string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password) ? string.Format("rtsp://{0}/", IP) : string.Format("rtsp://{0}:{1}@{2}/", Username, Password, IP);
            string rtspUrl = string.Empty;
            if (Manufacturer == CameraManufacturerEnum.Bosch)
            {
                rtspUrl = EnableAudio ? string.Format("{0}?inst={1}&line={2}&enableaudio=1&audio_line=1", rtsp, StreamIndex, Line) :
                                        string.Format("{0}?inst={1}&line={2}", rtsp, StreamIndex, Line);
            }
            else
            {
                rtspUrl = string.Format("{0}{1}", rtsp.TrimEnd('/'), AXIS_STREAM);
            }

            // For Default no transport flag is written and ffmpeg picks its own. args then stays
            // empty, and the later Format steps leave a leading space.
            if (RTSPProtocol != RTSPProtocolEnum.Default)
            {
                args = string.Format("-rtsp_transport {0}", RTSPProtocolFFMPEGParam);
            }

            if (ConnectionTimeout > 0)
            {
                args = string.Format("{0} -stimeout {1}", args, ConnectionTimeout);
            }

            // The URL is escaped and quoted because the user name and password are placed in it as
            // they are and may contain spaces or quotes.
            args = string.Format("{0} -i \"{1}\"", args, EscapeArgument(rtspUrl));

            // frag_keyframe makes ffmpeg write fragmented MP4 that starts a new fragment at each
            // keyframe.
            if (FragmentedHeader)
            {
                args = string.Format("{0} -movflags frag_keyframe", args);
            }

            if (MinFragDuration > 0)
            {
                args = string.Format("{0} -min_frag_duration {1}", args, MinFragDuration);
            }

            // With audio, video is still copied but audio is re-encoded to mono 44.1 kHz AAC at 64
            // kbit/s; without audio no audio codec is named. Name and fullPath are escaped and
            // quoted so spaces or quotes in them stay inside one argument.
            if (EnableAudio)
            {
                args = string.Format("{0} -c:v copy -c:a libvo_aacenc -ac 1 -ar 44100 -b:a 64k -bufsize 14000 -metadata title=\"{1}\" \"{2}\"", args, EscapeArgument(Name), EscapeArgument(fullPath));
            }
            else
            {
                args = string.Format("{0} -c:v copy -b:a 64k -bufsize 14000 -metadata title=\"{1}\" \"{2}\"", args, EscapeArgument(Name), EscapeArgument(fullPath));
            }
            return args;
        }

        /// <summary>
        /// Escapes a value for use inside double quotes on a command line split by the usual
        /// Windows rules. Each quote becomes backslash-quote, and the backslashes directly before
        /// it are doubled so they stay literal: a\"b becomes a\\\"b. Trailing backslashes are
        /// doubled so they do not escape the closing quote the caller adds: C:\dir\ becomes
        /// C:\dir\\. Null or empty input is returned unchanged.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            return Regex.Replace(escaped, @"(\\+)$", "$1$1");
        }

        #endregion

        /// <summary>
        /// Enum.Parse here is case-sensitive and also accepts numeric text such as "1". An unknown
        /// or null name is logged and RecordingType keeps its previous value instead of throwing,
        /// which lets FromXElement go on reading.
        /// </summary>
        public string RecordingTypeName
        {
            get
            {
                return RecordingType.ToString();
            }
            set
            {
                try
                {
                    RecordingType = (RecordingTypeEnum)Enum.Parse(typeof(RecordingTypeEnum), value);
                }
                catch
                {
                    Resource.Logger.Add("Camera", "RecordingTypeName", string.Format("unknown recording type: {0}", value), LogLevelType.Error);
                }
            }
        }

        /// <summary>
        /// Same pattern as RecordingTypeName: a bad name is logged and Manufacturer is left
        /// unchanged.
        /// </summary>
        public string CameraManufacturerName
        {
            get
            {
                return Manufacturer.ToString();
            }
            set
            {
                try
                {
                    Manufacturer = (CameraManufacturerEnum)Enum.Parse(typeof(CameraManufacturerEnum), value);
                }
                catch
                {
                    Resource.Logger.Add("Camera", "CameraManufacturerName", string.Format("unknown camera manufacturer: {0}", value), LogLevelType.Error);
                }
            }
        }


        /// <summary>
        /// Same pattern. The enum name, such as UDPMulticast, is what goes into XML, while
        /// RTSPProtocolFFMPEGParam gives the ffmpeg spelling.
        /// </summary>
        public string RTSPProtocolName
        {
            get
            {
                return RTSPProtocol.ToString();
            }
            set
            {
                try
                {
                    RTSPProtocol = (RTSPProtocolEnum)Enum.Parse(typeof(RTSPProtocolEnum), value);
                }
                catch
                {
                    Resource.Logger.Add("Camera", "RTSPProtocolName", string.Format("unknown rtsp protocol: {0}", value), LogLevelType.Error);
                }
            }
        }

        /// <summary>
        /// Maps the transport to ffmpeg's -rtsp_transport value. Default gives an empty string,
        /// which GetFFMPEGArguments never uses because it asks for this value only when the
        /// protocol is not Default.
        /// </summary>
        public string RTSPProtocolFFMPEGParam
        {
            get
            {
                switch (RTSPProtocol)
                {
                    case RTSPProtocolEnum.HTTP:
                        return "http";
                    case RTSPProtocolEnum.TCP:
                        return "tcp";
                    case RTSPProtocolEnum.UDP:
                        return "udp";
                    case RTSPProtocolEnum.UDPMulticast:
                        return "udp_multicast";
                    default:
                        return string.Empty;
                }
            }
        }


        /// <summary>
        /// Same log-and-keep pattern as RecordingTypeName.
        /// </summary>
        public string VideoCodecName
        {
            get
            {
                return VideoCodec.ToString();
            }
            set
            {
                try
                {
                    VideoCodec = (VideoCodecEnum)Enum.Parse(typeof(VideoCodecEnum), value);
                }
                catch
                {
                    Resource.Logger.Add("Camera", "VideoCodecName", string.Format("unknown video codec: {0}", value), LogLevelType.Error);
                }
            }
        }

        public string AudioCodecName
        {
            get
            {
                return AudioCodec.ToString();
            }
            set
            {
                try
                {
                    AudioCodec = (AudioCodecEnum)Enum.Parse(typeof(AudioCodecEnum), value);
                }
                catch
                {
                    Resource.Logger.Add("Camera", "AudioCodecName", string.Format("unknown audio codec: {0}", value), LogLevelType.Error);
                }
            }
        }

        public string MuxerName
        {
            get
            {
                return Muxer.ToString();
            }
            set
            {
                try
                {
                    Muxer = (MuxerEnum)Enum.Parse(typeof(MuxerEnum), value);
                }
                catch
                {
                    Resource.Logger.Add("Camera", "MuxerName", string.Format("unknown muxer: {0}", value), LogLevelType.Error);
                }
            }
        }

        /// <summary>
        /// Exposes the resolution without its R prefix, so "1280x720" maps to R1280x720 and back.
        /// The setter adds the prefix before parsing and logs the prefixed name on failure.
        /// </summary>
        public string ResolutionName
        {
            get
            {
                return Resolution.ToString().TrimStart('R');
            }
            set
            {
                try
                {
                    Resolution = (ResolutionEnum)Enum.Parse(typeof(ResolutionEnum), "R" + value);
                }
                catch
                {
                    Resource.Logger.Add("Camera", "ResolutionName", string.Format("unknown resolution: {0}", "R" + value), LogLevelType.Error);
                }
            }
        }

        /// <summary>
        /// True while RecordingServerID keeps its -1 default, meaning no recording server relation
        /// is assigned.
        /// </summary>
        public bool IsLocal { get { return RecordingServerID == -1; } }

        public IPAddress IP { get; set; } //IP for IP-Camera rtsp://<IP> or USB IDS uEye Camera <index>
        public int IDSIndex { get; set; } //DeviceID for IDS uEye Camera
        public RecordingTypeEnum RecordingType { get; set; } //VLC or Bosch AutoDome
        public CameraManufacturerEnum Manufacturer { get; set; } //Brand/Manufacturer of IP Camera
        public string RecordingPath { get; set; } //Absolut path for recording
        /// <summary>
        /// After FromXElement this holds the full path read from XML, while CreateFilename sets
        /// only a bare name. ToXElement combines it with RecordingPath in both cases.
        /// </summary>
        public string Filename { get; set; } //Current Recording Filename (including absolut path)
        public string Username { get; set; } //Login for IP Camera
        public string Password { get; set; } //Login for IP Camera
        public int StreamIndex { get; set; } //Index of Bosch Camera INST=
        public int Line { get; set; } //Index of Bosch Camera line=

        public bool BoschPTZEnabled { get; set; }
        public bool IDSUndistortEnabled { get; set; }
        public int IDSFPS { get; set; }
        public int IDSExposureTime { get; set; }

        public int RecordingServerID { get; set; } //Index of Camera<->RecordingServer Relation in TVDatabase, -1 = local recording

        /// <summary>
        /// Stream URL for Bosch and Axis Cameras
        /// </summary>
        public string GetRecordingUrl
        {
            get
            {
                switch (Manufacturer)
                {
                    case CameraManufacturerEnum.Bosch:
                        if (RecordingType == RecordingTypeEnum.AutoDome) { return IP.ToString(); }
                        else { return string.Format("{0}/?inst={1}&line={2}", IP.ToString(), StreamIndex, Line); }
                    case CameraManufacturerEnum.Axis:
                        return String.Format("{0}{1}",IP, AXIS_STREAM);
                    case CameraManufacturerEnum.IDS:
                        return IDSIndex.ToString();
                    // Reached only for values outside the declared manufacturers, such as a cast
                    // integer.
                    default: return IP.ToString();
                }
            }
        }

        public bool Record { get; set; }  //generell record a Stream
        public bool Show { get; set; }  //generell show Stream
        public bool IsRecording { get; set; }
        public int RecordingIndex { get; set; }  //index for multiple recordings
        public int RecorderID { get; set; } //DB ID of recorder
        public bool EnableAudio { get; set; }
        public string Name { get; set; }

        public MuxerEnum Muxer { get; set; }

        public bool EnableTranscoding { get; set; }
        public VideoCodecEnum VideoCodec { get; set; }
        public AudioCodecEnum AudioCodec { get; set; }
        public int Bitrate { get; set; }
        public ResolutionEnum Resolution { get; set; }
        public int FPS { get; set; }
        public long TimeoutInMS { get; set; }

        public bool FragmentedHeader { get; set; }
        public int MinFragDuration { get; set; }

        public RTSPProtocolEnum RTSPProtocol { get; set; }
        public int ConnectionTimeout { get; set; }

        /// <summary>
        /// Unknown values fall back to 1280, matching the constructor's default R1280x720.
        /// </summary>
        public static int GetWidthFromResolutionEnum(ResolutionEnum res)
        {
            switch (res)
            {
                case ResolutionEnum.R1920x1080:
                    return 1920;
                case ResolutionEnum.R1600x900:
                    return 1600;
                case ResolutionEnum.R1366x768:
                    return 1366;
                case ResolutionEnum.R1280x720:
                    return 1280;
                case ResolutionEnum.R720x480:
                    return 720;
                default: return 1280;
            }
        }

        /// <summary>
        /// Pairs with GetWidthFromResolutionEnum, falling back to 720. Both switches need a new
        /// case when a member is added to ResolutionEnum.
        /// </summary>
        public static int GetHeightFromResolutionEnum(ResolutionEnum res)
        {
            switch (res)
            {
                case ResolutionEnum.R1920x1080:
                    return 1080;
                case ResolutionEnum.R1600x900:
                    return 900;
                case ResolutionEnum.R1366x768:
                    return 768;
                case ResolutionEnum.R1280x720:
                    return 720;
                case ResolutionEnum.R720x480:
                    return 480;
                default: return 720;
            }
        }

        /// <summary>
        /// An IDS camera has no network address, so its device index is shown instead. For example:
        /// "3 - IDSuEye", then a tab, then "0".
        /// </summary>
        public override string ToString()
        {
            if (Manufacturer == CameraManufacturerEnum.IDS)
                return ID + " - " + RecordingTypeName + "\t" + IDSIndex.ToString();
            else
                return ID + " - " + RecordingTypeName + "\t" + IP.ToString();
        }

        #region Serialization

        /// <summary>
        /// Serializes every setting into a Camera element, with enum values written by name and the
        /// resolution without its R prefix, so FromXElement can read them back. Any exception is
        /// logged and null is returned instead of a partial element.
        /// </summary>
        public XElement ToXElement(string commonRecordingPath)
        {
            XElement element = new XElement("Camera");
            try
            {
                // A missing file name is generated here, so serializing fixes Filename for later
                // calls.
                if (string.IsNullOrEmpty(Filename))
                {
                    CreateFilename();
                }
                element.Add(new XElement("ID", ID));
                element.Add(new XElement("Manufacturer", CameraManufacturerName));
                element.Add(new XElement("Type", RecordingTypeName));
                if (!string.IsNullOrEmpty(RecordingPath))
                {
                    // Path.Combine returns the second part unchanged when it is already rooted, so
                    // a full path read back by FromXElement is not prefixed again.
                    element.Add(new XElement("Filename", Path.Combine(RecordingPath, Filename)));
                }
                else
                {
                    // Without a RecordingPath the caller's common path is used; a null one is
                    // treated as empty, so only the bare file name is written.
                    element.Add(new XElement("Filename", Path.Combine(commonRecordingPath ?? string.Empty, Filename)));
                }
                element.Add(new XElement("IP", IP));
                element.Add(new XElement("IDSIndex", IDSIndex));
                element.Add(new XElement("Username", Username));
                element.Add(new XElement("Password", Password));
                element.Add(new XElement("StreamIndex", StreamIndex));
                element.Add(new XElement("Line", Line));
                element.Add(new XElement("IDSFPS", IDSFPS));
                element.Add(new XElement("IDSExposureTime", IDSExposureTime));
                element.Add(new XElement("IDSUndistortEnabled", IDSUndistortEnabled));
                element.Add(new XElement("EnableAudio", EnableAudio));
                element.Add(new XElement("Muxer", MuxerName));
                element.Add(new XElement("BoschPTZEnabled", BoschPTZEnabled));
                element.Add(new XElement("RecordingServerID", RecordingServerID));
                element.Add(new XElement("Record", Record));
                element.Add(new XElement("Show", Show));
                element.Add(new XElement("IsRecording", IsRecording));
                element.Add(new XElement("RecordingIndex", RecordingIndex));
                element.Add(new XElement("Name", Name));
                element.Add(new XElement("EnableTranscoding", EnableTranscoding));
                element.Add(new XElement("VideoCodec", VideoCodec));
                element.Add(new XElement("AudioCodec", AudioCodec));
                element.Add(new XElement("Bitrate", Bitrate));
                element.Add(new XElement("Resolution", ResolutionName));
                element.Add(new XElement("FPS", FPS));
                element.Add(new XElement("TimeoutInMS", TimeoutInMS));
                element.Add(new XElement("FragmentedHeader", FragmentedHeader));
                element.Add(new XElement("MinFragDuration", MinFragDuration));
                element.Add(new XElement("RTSPProtocol", RTSPProtocolName));
                element.Add(new XElement("ConnectionTimeout", ConnectionTimeout));
            }
            catch (Exception ex)
            {
                Resource.Logger.Add("Camera", "ToXElement", ex.ToString(), LogLevelType.Error);
                return null;
            }
            return element;
        }

        /// <summary>
        /// Names the file after local time and RecordingIndex: date as yyyyMMdd, a space, time as
        /// HHmmss, then _dome and the index. The name has no extension and second resolution, so
        /// two calls in the same second with the same index give the same name.
        /// </summary>
        public void CreateFilename()
        {
            Filename = string.Format(@"{0}_dome{1}", DateTime.Now.ToString("yyyyMMdd HHmmss"), RecordingIndex);
        }

        /// <summary>
        /// Reads a Camera element in the form ToXElement writes. Each element is optional, and a
        /// missing one leaves the current value, normally the constructor default. The enum-name
        /// properties log bad text without throwing, but a malformed number, boolean or IP address
        /// throws; that is logged and the method returns false. Settings assigned before the
        /// failing element stay changed.
        /// </summary>
        public bool FromXElement(XElement camera)
        {
            try
            {
                if (camera.Element("ID") != null) { ID = int.Parse(camera.Element("ID").Value); }
                if (camera.Element("Manufacturer") != null) { CameraManufacturerName = camera.Element("Manufacturer").Value; }
                if (camera.Element("Type") != null) { RecordingTypeName = camera.Element("Type").Value; }
                if (camera.Element("Filename") != null)
                {
                    Filename = camera.Element("Filename").Value;
                    // Filename keeps the full path while RecordingPath becomes its directory, e.g.
                    // C:\rec\cam1 gives C:\rec.
                    RecordingPath = Path.GetDirectoryName(Filename);
                }
                if (camera.Element("IP") != null) { IP = IPAddress.Parse(camera.Element("IP").Value); }
                if (camera.Element("IDSIndex") != null) { IDSIndex = int.Parse(camera.Element("IDSIndex").Value); }
                if (camera.Element("Username") != null) { Username = camera.Element("Username").Value; }
                if (camera.Element("Password") != null) { Password = camera.Element("Password").Value; }
                if (camera.Element("StreamIndex") != null) { StreamIndex = int.Parse(camera.Element("StreamIndex").Value); }
                if (camera.Element("Line") != null) { Line = int.Parse(camera.Element("Line").Value); }
                if (camera.Element("IDSFPS") != null) { IDSFPS = int.Parse(camera.Element("IDSFPS").Value); }
                if (camera.Element("IDSExposureTime") != null) { IDSExposureTime = int.Parse(camera.Element("IDSExposureTime").Value); }
                // bool.Parse ignores case, so the lowercase true/false that XElement writes for
                // booleans is accepted.
                if (camera.Element("IDSUndistortEnabled") != null) { IDSUndistortEnabled = bool.Parse(camera.Element("IDSUndistortEnabled").Value); }
                if (camera.Element("EnableAudio") != null) { EnableAudio = bool.Parse(camera.Element("EnableAudio").Value); }
                if (camera.Element("Muxer") != null) { MuxerName = camera.Element("Muxer").Value; }
                if (camera.Element("BoschPTZEnabled") != null) { BoschPTZEnabled = bool.Parse(camera.Element("BoschPTZEnabled").Value); }
                if (camera.Element("RecordingServerID") != null) { RecordingServerID = int.Parse(camera.Element("RecordingServerID").Value); }
                if (camera.Element("Record") != null) { Record = bool.Parse(camera.Element("Record").Value); }
                if (camera.Element("Show") != null) { Show = bool.Parse(camera.Element("Show").Value); }
                if (camera.Element("IsRecording") != null) { IsRecording = bool.Parse(camera.Element("IsRecording").Value); }
                if (camera.Element("RecordingIndex") != null) { RecordingIndex = int.Parse(camera.Element("RecordingIndex").Value); }
                if (camera.Element("Name") != null) { Name = camera.Element("Name").Value; }
                if (camera.Element("EnableTranscoding") != null) { EnableTranscoding = Boolean.Parse(camera.Element("EnableTranscoding").Value); }
                if (camera.Element("VideoCodec") != null) { VideoCodecName = camera.Element("VideoCodec").Value; }
                if (camera.Element("AudioCodec") != null) { AudioCodecName = camera.Element("AudioCodec").Value; }
                if (camera.Element("Bitrate") != null) { Bitrate = Int32.Parse(camera.Element("Bitrate").Value); }
                if (camera.Element("Resolution") != null) { ResolutionName = camera.Element("Resolution").Value; }
                if (camera.Element("FPS") != null) { FPS = Int32.Parse(camera.Element("FPS").Value); }
                if (camera.Element("TimeoutInMS") != null) { TimeoutInMS = Int64.Parse(camera.Element("TimeoutInMS").Value); }
                if (camera.Element("FragmentedHeader") != null) { FragmentedHeader = Boolean.Parse(camera.Element("FragmentedHeader").Value); }
                if (camera.Element("MinFragDuration") != null) { MinFragDuration = Int32.Parse(camera.Element("MinFragDuration").Value); }
                if (camera.Element("RTSPProtocol") != null) { RTSPProtocolName = camera.Element("RTSPProtocol").Value; }
                if (camera.Element("ConnectionTimeout") != null) { ConnectionTimeout = Int32.Parse(camera.Element("ConnectionTimeout").Value); }
            }
            catch (Exception ex)
            {
                Resource.Logger.Add("Camera", "FromXElement", ex.ToString(), LogLevelType.Error);
                return false;
            }
            return true;
        }

        #endregion

        #region methods

        /// <summary>
        /// Unlike RecordingTypeName, this returns a value instead of keeping an old one: an unknown
        /// or null name yields VlcVideo, the constructor default.
        /// </summary>
        public static RecordingTypeEnum GetRecordingTypeByName(string name)
        {
            try
            {
                return (RecordingTypeEnum)Enum.Parse(typeof(RecordingTypeEnum), name);
            }
            catch
            {
                Resource.Logger.Add("Camera", "GetRecordingTypeByName", string.Format("unknown recording type: {0} - using VlcVideo", name), LogLevelType.Error);
                return RecordingTypeEnum.VlcVideo;
            }
        }

        /// <summary>
        /// An unknown or null name yields Bosch, which is also the constructor default.
        /// </summary>
        public static CameraManufacturerEnum GetCameraManufacturerByName(string name)
        {
            try
            {
                return (CameraManufacturerEnum)Enum.Parse(typeof(CameraManufacturerEnum), name);
            }
            catch
            {
                Resource.Logger.Add("Camera", "GetCameraManufacturerByName", string.Format("unknown camera manufacturer: {0} - using Bosch", name), LogLevelType.Error);
                return CameraManufacturerEnum.Bosch;
            }
        }

        #endregion

        #region Constants

        /// <summary>
        /// Appended to the camera address by GetFFMPEGArguments and GetRecordingUrl for Axis
        /// cameras.
        /// </summary>
        private const string AXIS_STREAM = @"/axis-media/media.amp"; //the known axis media streaming url for RTSP

        #endregion
    }
}
