using System;

namespace RecordingServerBase
{
    public class ResponseEventArgs : EventArgs
    {
        /// <summary>
        /// get or set the command for which the response is generated
        /// </summary>
        public CommandType Command { get; internal set; }
        public bool Succeeded { get; internal set; }

        public ResponseEventArgs(bool succeeded, CommandType command)
        {
            Command = command;
            Succeeded = succeeded;
        }
    }
}
