/*
 * Event argument types that carry the outcome of a TcpLib command to listeners: log lines as
 * strings or as LogEntry objects, a version string split into numbers, a recorder count, and a
 * connection state translated from TcpLib's own state values. Their setters are internal, so only
 * code in this assembly can change them after construction.
 */
using System;
using System.Collections.Generic;
using TcpLib;

namespace RecordingServerBase
{
    public class LogEventArgs : EventArgs
    {        
        public CommandType Command { get; internal set; } 
        public List<string> Messages { get; internal set; } 
        public bool Succeeded { get; internal set; }

        public LogEventArgs(List<string> messages, bool succeeded, CommandType command)
        {            
            Command = command;
            // The list is stored as passed, so later changes to the caller's list show through
            // Messages.
            Messages = messages;
            Succeeded = succeeded;
        }
    }

    public class LogDetailEventArgs : EventArgs
    {        
        public CommandType Command { get; internal set; }
        public List<LogEntry> Messages { get; internal set; }
        public bool Succeeded { get; internal set; }

        public LogDetailEventArgs(List<LogEntry> messages, bool succeeded, CommandType command)
        {            
            Command = command;
            Messages = messages;
            Succeeded = succeeded;
        }
    }

    public class VersionEventArgs : EventArgs
    {
        public CommandType Command { get; internal set; }        

        public string Version { get; internal set; }
        public int Major { get; internal set; }
        public int Minor { get; internal set; }
        public int Build { get; internal set; }

        /// <summary>
        /// Major, Minor and Build start at 0 and are only replaced when parsing succeeds, so a
        /// malformed version never makes the constructor throw.
        /// </summary>
        public VersionEventArgs(string version, CommandType command)
        {               
            Command = command;
            
            Version = version;
            Major = 0;
            Minor = 0;
            Build = 0;
            
            try
            {
                // A null version or a non-numeric part throws and is swallowed; numbers parsed
                // before the failing part stay set, so "2.x.17.0" leaves Major 2 with Minor and
                // Build 0.
                string[] parts = version.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

                if (parts.Length == 4)
                {
                    Major = Int32.Parse(parts[0]);
                    Minor = Int32.Parse(parts[1]);
                    Build = Int32.Parse(parts[2]);
                }
            }
            catch { }

        }
    }

    public class RecorderCountEventArgs : EventArgs
    {
        public CommandType Command { get; internal set; }

        public int Count { get; internal set; }

        public RecorderCountEventArgs(int count, CommandType command)
        {
            Command = command;
            Count = count;
        }
    }

    public class ConnectionStateChangedEventArgs : EventArgs
    {
        public ConnectionStateType ConnectionState { get; internal set; }

        public ConnectionStateChangedEventArgs(ConnectionStates state)
        {
            // Connecting is reported as ConnectionFailed; any other unlisted state leaves
            // ConnectionState at the default value of ConnectionStateType.
            switch (state)
            {
                case ConnectionStates.Connected:
                    ConnectionState = ConnectionStateType.Connected;
                    break;
                case ConnectionStates.Connecting:
                    ConnectionState = ConnectionStateType.ConnectionFailed;
                    break;
                case ConnectionStates.Disconnected:
                    ConnectionState = ConnectionStateType.NotConnected;
                    break;
                default:
                    break;
            }
        }
    }
}
