/*
 * Turns a server response document into the event-argument object for one command. Each Create
 * method reads the root's Succeeded attribute and its child elements. The caller passes the
 * command in, except for the log, version and count methods, which fix it themselves. The methods
 * keep no state between calls. They differ on bad input: a Recorder element that fails to parse is
 * dropped, whereas a bad Job or LogEntry element throws and the whole response is lost. Succeeded
 * defaults to false everywhere except log details, where it defaults to true.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;


namespace RecordingServerBase
{
    internal class ResponseParser
    {
        public ResponseParser()
        { }

        public RecorderEventArgs CreateRecorderEventArgs(XDocument doc, CommandType command)
        {
            // A missing Succeeded attribute gives false. A value other than "true" or "false"
            // (Boolean.Parse ignores case and surrounding spaces) throws FormatException to the
            // caller.
            bool succeeded = false;
            if (doc.Root.Attribute("Succeeded") != null)
            {
                succeeded = Boolean.Parse(doc.Root.Attribute("Succeeded").Value);
            }

            List<RecorderEntry> recorders = new List<RecorderEntry>();
            // CameraID, RecorderID and TimeRemaining are required. Any missing or unparsable value
            // inside the try drops only that recorder through the empty catch, so the list can
            // hold fewer entries than there are Recorder elements.
            foreach (XElement element in doc.Root.Elements("Recorder"))
            {
                try
                {
                    string cameraIP = String.Empty;
                    if (element.Attribute("CameraIP") != null)
                    {
                        cameraIP = element.Attribute("CameraIP").Value;
                    }                    

                    int cameraID = Int32.Parse(element.Attribute("CameraID").Value);
                    int recorderID = Int32.Parse(element.Attribute("RecorderID").Value);
                    long timeRemaining = Int64.Parse(element.Attribute("TimeRemaining").Value); 

                    // Defaults to true when absent. XmlConvert.ToBoolean takes the XML forms
                    // "true", "false", "1" and "0", and unlike Boolean.Parse it rejects "True".
                    bool isRecording = true;
                    if (element.Attribute("IsRecording") != null)
                    {
                        isRecording = XmlConvert.ToBoolean(element.Attribute("IsRecording").Value);
                    }

                    long frame = 0;
                    if (element.Attribute("Frame") != null)
                    {
                        frame = Int64.Parse(element.Attribute("Frame").Value);
                    }
                    
                    int fps = 0;
                    if (element.Attribute("FPS") != null)
                    {
                        fps = Int32.Parse(element.Attribute("FPS").Value);
                    }

                    long videoSize = 0;
                    if (element.Attribute("Size") != null)
                    {
                        videoSize = Int64.Parse(element.Attribute("Size").Value);
                    }

                    int bitrate = 0;
                    if (element.Attribute("Bitrate") != null)
                    {
                        bitrate = Int32.Parse(element.Attribute("Bitrate").Value);
                    }

                    string fileName = String.Empty;
                    if (element.Attribute("FileName") != null)
                    {
                        fileName = element.Attribute("FileName").Value;
                    }
                    
                    string senderIP = String.Empty;
                    if (element.Attribute("SenderIP") != null)
                    {
                        senderIP = element.Attribute("SenderIP").Value;
                    }
                    
                    // The value comes from the StartDelay attribute and the duration from
                    // Duration; both default to 0.
                    long streamDelay = 0;
                    if (element.Attribute("StartDelay") != null)
                    {
                        streamDelay = Int64.Parse(element.Attribute("StartDelay").Value);
                    }

                    long recorderDuration = 0;
                    if (element.Attribute("Duration") != null)
                    {
                        recorderDuration = Int64.Parse(element.Attribute("Duration").Value);
                    }
                    
                    recorders.Add(new RecorderEntry(cameraIP, cameraID, recorderID, timeRemaining, isRecording, frame, fps, videoSize, bitrate, fileName, senderIP, streamDelay, recorderDuration));
                }
                catch { }
            }

            // The command is not read from the document but taken from the caller, so the result
            // is labelled with whatever request the caller says it answers.
            return new RecorderEventArgs(recorders, succeeded, command);
        }

        public ResponseEventArgs CreateResponseEventArgs(XDocument doc, CommandType command)
        {
            bool succeeded = false;
            if (doc.Root.Attribute("Succeeded") != null)
            {
                succeeded = Boolean.Parse(doc.Root.Attribute("Succeeded").Value);
            }
            
            return new ResponseEventArgs(succeeded, command);
        }

        public VideoEditEventArgs CreateVideoEditEventArgs(XDocument doc, CommandType command)
        {
            // Here TryParse is used instead: a malformed Succeeded or VideoEditID leaves false or
            // 0, since TryParse writes the default on failure, and nothing throws.
            bool succeeded = false;
            if (doc.Root.Attribute("Succeeded") != null)
            {
                Boolean.TryParse(doc.Root.Attribute("Succeeded").Value, out succeeded);
            }

            int videoEditID = 0;
            if (doc.Root.Attribute("VideoEditID") != null)
            {
                Int32.TryParse(doc.Root.Attribute("VideoEditID").Value, out videoEditID);
            }
            
            List<VideoEditJobEntry> jobs = new List<VideoEditJobEntry>();
            // Unlike the recorder loop, there is no try here. A Job lacking ID, Type or Duration,
            // or holding a non-integer, throws out of the method. A Duration above Int32.MaxValue
            // ms throws OverflowException.
            foreach (XElement element in doc.Root.Elements("Job"))
            {
                int id = Int32.Parse(element.Attribute("ID").Value);
                VideoEditJob.JobTypeEnum jobType = VideoEditJob.JobTypeByName( element.Attribute("Type").Value );
                int durationInMS = Int32.Parse(element.Attribute("Duration").Value);

                jobs.Add(new VideoEditJobEntry(id, jobType, durationInMS));
            }

            return new VideoEditEventArgs(succeeded, command, videoEditID, jobs);
        }

        public LogEventArgs CreateGetLogEventArgs(XDocument doc)
        {
            bool succeeded = false;
            if (doc.Root.Attribute("Succeeded") != null)
            {
                succeeded = Boolean.Parse(doc.Root.Attribute("Succeeded").Value);
            }

            List<string> messages = new List<string>();
            // Each Log element contributes its text content, in document order.
            foreach (XElement element in doc.Root.Elements("Log"))
            {
                try
                {
                    messages.Add(element.Value);
                }
                catch { }
            }

            return new LogEventArgs(messages, succeeded, CommandType.GetLog);
        }

        public LogDetailEventArgs CreateGetLogDetailEventArgs(XDocument doc)
        {
            // This method defaults to true, so a reply without Succeeded counts as success.
            bool succeeded = true;
            if (doc.Root.Attribute("Succeeded") != null)
            {
                succeeded = Boolean.Parse(doc.Root.Attribute("Succeeded").Value);
            }

            List<LogEntry> messages = new List<LogEntry>();
            LogEntry logEntry;
            // LogEntry.FromXElement throws on a missing attribute, and with no catch here one bad
            // entry aborts the whole list.
            foreach (XElement element in doc.Root.Elements("LogEntry"))
            {               
                logEntry = new LogEntry();
                logEntry.FromXElement(element);
                messages.Add(logEntry);
            }

            return new LogDetailEventArgs(messages, succeeded, CommandType.GetLogDetail);
        }

        public VersionEventArgs CreateGetVersionEventArgs(XDocument doc)
        {
            // The Version element is required; without it .Value throws NullReferenceException.
            // The raw text is passed on unparsed.
            return new VersionEventArgs(doc.Root.Element("Version").Value, CommandType.GetVersion);
        }

        public RecorderCountEventArgs CreateRecorderCountEventArgs(XDocument doc)
        {
            int count = 0;
            // A missing RecorderCount gives 0. A present but non-integer value throws
            // FormatException.
            if (doc.Root.Element("RecorderCount") != null)
            {
                count = Int32.Parse(doc.Root.Element("RecorderCount").Value);
            }

            return new RecorderCountEventArgs(count, CommandType.GetRecorderCount);
        }

  
    }

}
