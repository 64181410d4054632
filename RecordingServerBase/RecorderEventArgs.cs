/*
 * Carries the recorder entries and success flag of a server reply, along with the command it
 * answers. Connection uses it for start, stop, stop-all, lookup and status replies.
 */
using System;
using System.Collections.Generic;

namespace RecordingServerBase
{
    public class RecorderEventArgs : EventArgs
    {
        public CommandType Command { get; internal set; }
        public List<RecorderEntry> Recorder { get; internal set; }
        public bool Succeeded { get; internal set; }

        public RecorderEventArgs(List<RecorderEntry> recorder, bool succeeded, CommandType command)
        {
            Command = command;
            Recorder = recorder;
            Succeeded = succeeded;
        }

    }
}
