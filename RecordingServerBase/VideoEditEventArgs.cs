/*
 * Describes a video-edit reply. VideoEditJobEntry holds one job's id, type and duration, and
 * VideoEditEventArgs bundles those jobs with the success flag, the command and the edit id.
 */
using System;
using System.Collections.Generic;

namespace RecordingServerBase
{
    public class VideoEditJobEntry
    {
        public int ID { get; internal set; }
        public VideoEditJob.JobTypeEnum Type { get; internal set; }
        public int Duration { get; internal set; }

        public VideoEditJobEntry(int id, VideoEditJob.JobTypeEnum type, int duration)
        {
            ID = id;
            Type = type;
            Duration = duration;
        }
    }

    public class VideoEditEventArgs : EventArgs
    {
        public CommandType Command { get; internal set; }
        /// <summary>
        /// Unlike the other values, VideoEditID has a public setter, so event handlers can change
        /// it.
        /// </summary>
        public int VideoEditID { get; set; }
        public bool Succeeded { get; internal set; }
        public List<VideoEditJobEntry> Jobs { get; internal set; }

        public VideoEditEventArgs(bool succeeded, CommandType command, int videoEditID, List<VideoEditJobEntry> jobs)
        {
            Succeeded = succeeded;
            VideoEditID = videoEditID;
            Command = command;
            Jobs = jobs;
        }
    }
}
