/*
 * Holds one recorder's state as reported by the server, including its camera, ids, recording flag,
 * counters, output file and timing values. Code outside this assembly can read the values but
 * cannot change them, except FFMPEGDuration, whose setter is public.
 */
namespace RecordingServerBase
{
    public class RecorderEntry
    {
        public string SenderIP { get; internal set; }
        public string CameraIP { get; internal set; }
        public int CameraID { get; internal set; }
        public int RecorderID { get; internal set; }
        public long TimeRemaining { get; internal set; }
        public bool IsRecording { get; internal set; }
        public long Frame { get; internal set; }
        public int FPS { get; internal set; }
        public long Size { get; internal set; }
        public int Bitrate { get; internal set; }
        public string FileName { get; internal set; }
        public long FFMPEGStartDelay { get; internal set; }
        public long FFMPEGDuration { get; set; }

        /// <summary>
        /// The parameter order differs from the property order: senderIP comes eleventh, after
        /// fileName, so positional calls must follow this signature.
        /// </summary>
        public RecorderEntry(string cameraIP, int cameraID, int recorderID, long timeRemaining, bool isRecording, long frame,
            int fps, long size, int bitrate, string fileName, string senderIP, long ffmpegStartDelay, long ffmpegDuration)
        {
            SenderIP = senderIP;
            CameraIP = cameraIP;
            CameraID = cameraID;
            RecorderID = recorderID;
            TimeRemaining = timeRemaining;
            IsRecording = isRecording;
            Frame = frame;
            FPS = fps;
            Size = size;
            Bitrate = bitrate;
            FileName = fileName;
            FFMPEGStartDelay = ffmpegStartDelay;
            FFMPEGDuration = ffmpegDuration;
        }

    }
}
