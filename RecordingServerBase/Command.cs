/*
 * Builds the XML command documents sent to the recording server. Every document has a Command root
 * carrying the command type and the sender's GUID, and some commands add child elements or
 * attributes. The sender GUID and log level are static settings shared by all callers, and
 * SenderGuid must be set before CreateCommand, which otherwise returns null. Cameras, drive mounts
 * and video edit jobs serialize themselves; this class only gathers their elements under the root.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace RecordingServerBase
{
    public class Command
    {
        /// <summary>
        /// Static, so one value is shared by every command built in the process; while it is empty,
        /// CreateCommand builds nothing.
        /// </summary>
        private static Guid _senderGuid = Guid.Empty;
        /// <summary>
        /// Sent by SetLogLevel commands. CreateCommand takes no level argument, so set LogLevel
        /// before asking for that command.
        /// </summary>
        private static LogLevelType _logLevel = LogLevelType.Info;

        public static Guid SenderGuid
        {
            get { return _senderGuid; }
            set { _senderGuid = value; }
        }

        public static LogLevelType LogLevel
        {
            get { return _logLevel; }
            set { _logLevel = value; }
        }

        /// <summary>
        /// Returns null when the sender GUID is unset or when Start, Stop, MountDrives or VideoEdit
        /// lack the non-empty list they need. timeStamp is used only by Start.
        /// </summary>
        public static XDocument CreateCommand(CommandType command, List<Camera> cameras = null, List<DriveMount> driveMounts = null, int timeStamp = 0, List<VideoEditJob> videoEditJobs = null)
        {
            if (_senderGuid == Guid.Empty)
            {
                return null;
            }

            switch (command)
            {
                case CommandType.Start:
                    if (cameras != null && cameras.Count > 0)
                    {
                        // Drive mounts are optional for Start and come before the cameras in the
                        // document.
                        return CreateStartCommand(driveMounts, cameras, timeStamp);
                    }
                    break;
                case CommandType.Stop:
                    if (cameras != null && cameras.Count > 0)
                    {
                        return CreateStopCommand(cameras);
                    }
                    break;
                case CommandType.SetLogLevel:
                    return CreateSetLogLevelCommand(_logLevel);
                case CommandType.MountDrives:
                    if (driveMounts != null && driveMounts.Count > 0)
                    {
                        return CreateDriveMountCommand(driveMounts);
                    }
                    break;
                case CommandType.VideoEdit:
                    if (videoEditJobs != null && videoEditJobs.Count > 0)
                    {
                        return CreateVideoEditCommand(videoEditJobs);
                    }
                    break;
                default:
                    // Covers every command type not handled above and ignores all list arguments.
                    return CreateSimpleCommand(command, _senderGuid);
            }
            return null;
        }

        private static XDocument CreateVideoEditCommand(List<VideoEditJob> videoEditJobs)
        {
            XDocument rsCommand = CreateSimpleCommand(CommandType.VideoEdit, _senderGuid);

            foreach (VideoEditJob job in videoEditJobs)
            {
                rsCommand.Root.Add(VideoEditJob.ToXElement(job));
            }

            return rsCommand;
        }

        private static XDocument CreateDriveMountCommand(List<DriveMount> driveMounts)
        {
            XDocument rsCommand = CreateSimpleCommand(CommandType.MountDrives, _senderGuid);

            foreach (DriveMount driveMount in driveMounts)
            {
                rsCommand.Root.Add(driveMount.ToXElement());
            }

            return rsCommand;
        }

        private static XDocument CreateStartCommand(List<DriveMount> driveMounts, List<Camera> cameras, int timeStamp)
        {
            XDocument rsCommand = CreateSimpleCommand(CommandType.Start, _senderGuid);

            if (driveMounts != null)
            {
                foreach (DriveMount driveMount in driveMounts)
                {
                    rsCommand.Root.Add(driveMount.ToXElement());
                }
            }
            // Each camera's own RecordingPath is also passed as the fallback path, so a camera
            // without one is written with its bare Filename. If a camera's ToXElement fails it
            // returns null, and Add ignores null, so that camera is left out.
            foreach (Camera camera in cameras)
            {
                rsCommand.Root.Add(camera.ToXElement(camera.RecordingPath));
            }
            rsCommand.Root.Add(new XAttribute("TimeStamp", timeStamp));

            return rsCommand;
        }

        private static XDocument CreateStopCommand(List<Camera> cameras)
        {
            XDocument rsCommand = CreateSimpleCommand(CommandType.Stop, _senderGuid);
            foreach (Camera camera in cameras)
            {
                // Stop needs only the recorder IDs, so each camera is reduced to a RecorderID
                // attribute.
                rsCommand.Root.Add(new XElement("Recorder", new XAttribute("RecorderID", camera.RecorderID)));
            }
            return rsCommand;
        }

        private static XDocument CreateSetLogLevelCommand(LogLevelType level)
        {
            XDocument rsCommand = CreateSimpleCommand(CommandType.SetLogLevel, _senderGuid);
            rsCommand.Root.Add(new XAttribute("LogLevel", level.ToString()));
            return rsCommand;
        }

        private static XDocument CreateSimpleCommand(CommandType type, Guid senderGuid)
        {
            XDocument rsCommand = new XDocument();
            rsCommand.Add(new XElement("Command"));
            rsCommand.Root.Add(new XAttribute("Type", type.ToString()));
            rsCommand.Root.Add(new XAttribute("SenderGUID", senderGuid));
            return rsCommand;
        }

        public static CommandType CommandTypeByName(string name)
        {
            // Case-sensitive; an unknown or null name throws instead of returning a default.
            return (CommandType)Enum.Parse(typeof(CommandType), name);
        }
    }
}
