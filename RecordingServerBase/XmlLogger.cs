/*
 * Keeps an in-memory, size-limited list of log entries guarded by one lock and reports it as XML.
 * Add appends entries and raises the static OnLogEntry event; GetXDocument filters the list by
 * level into a Response document, while ToXElement and FromXElement save and replace the whole
 * list. HasError lets callers check whether any retained entry is an error.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;


namespace RecordingServerBase
{
    public class XmlLogger
    {
        /// <summary>
        /// Returns the same list instance that Add, Clear and FromXElement change, not a copy, and
        /// reading it does not take _lockObject.
        /// </summary>
        public List<LogEntry> LogMessages
        {
            get { return _logMessages; }
        }
        private List<LogEntry> _logMessages = new List<LogEntry>();


        /// <summary>
        /// Every method of this class that touches _logMessages locks on this object.
        /// </summary>
        private Object _lockObject = new object();

        #region Events

        /// <summary>
        /// The event using this delegate is static, so its handlers receive entries from every
        /// XmlLogger instance, always with a null sender.
        /// </summary>
        public delegate void LogEntryEventHandler(object sender, LogEntryEventArgs e);

        /// <summary>
        /// Occurs when a log entry is added.
        /// </summary>
        public static event LogEntryEventHandler OnLogEntry;

        #endregion


        public XmlLogger()
        {}


        /// <summary>
        /// Scans only the retained entries, so an error trimmed from the front by Add's limit no
        /// longer counts.
        /// </summary>
        public bool HasError
        {
            get
            {
                lock (_lockObject)
                {
                    foreach (LogEntry logEntry in _logMessages)
                    {
                        if (logEntry.LogLevel == LogLevelType.Error)
                        {
                            return true;
                        }
                    }

                    return false;
                }
            }
        }



        public void Add(string className, string methodName, string message, LogLevelType logLevel)
        {
            try
            {
                // Entries with level None are dropped without storing them or raising the event.
                if (logLevel != LogLevelType.None)
                {
                    lock (_lockObject)
                    {
                        // Drops the oldest entry once the count exceeds 1000, so the list holds at
                        // most 1001 entries: at 1001 one is removed and the new entry brings it
                        // back to 1001.
                        if (_logMessages.Count > 1000)
                        {
                            _logMessages.RemoveAt(0);
                        }

                        LogEntry logEntry = new LogEntry(DateTime.Now, className, methodName, message, logLevel);
                        _logMessages.Add(logEntry);

                        #region Call Event Handler

                        if (OnLogEntry != null)
                        {
                            // Handlers run while the lock is held, and any exception they throw is
                            // swallowed by the outer catch after the entry is already stored.
                            OnLogEntry(null, new LogEntryEventArgs(logEntry.ToString()));
                        }

                        #endregion
                    }
                }
            }
            catch { }
        }

        public XDocument GetXDocument(LogLevelType logLevel, bool succeded, bool detailed = false)
        {
            lock (_lockObject)
            {
                XDocument result = new XDocument();
                result.Add(new XElement("Response"));

                if (detailed)
                {
                    result.Root.Add(new XAttribute("Type", "GetLogDetail"));
                }
                else
                {
                    result.Root.Add(new XAttribute("Type", "GetLog"));
                }

                result.Root.Add(new XAttribute("Succeeded", succeded));

                bool addLogLine;

                foreach (LogEntry logEntry in _logMessages)
                {
                    addLogLine = false;

                    // Info selects Info, Warning and Error, Warning selects Warning and Error,
                    // while Comment and Error match only themselves; any other level, such as
                    // None, selects every entry.
                    switch (logLevel)
                    {
                        case LogLevelType.Comment:
                            if (logEntry.LogLevel == LogLevelType.Comment)
                            {
                                addLogLine = true;
                            }
                            break;
                        case LogLevelType.Info:
                            if (logEntry.LogLevel == LogLevelType.Info || logEntry.LogLevel == LogLevelType.Warning || logEntry.LogLevel == LogLevelType.Error)
                            {
                                addLogLine = true;
                            }
                            break;
                        case LogLevelType.Warning:
                            if (logEntry.LogLevel == LogLevelType.Warning || logEntry.LogLevel == LogLevelType.Error)
                            {
                                addLogLine = true;
                            }
                            break;
                        case LogLevelType.Error:
                            if (logEntry.LogLevel == LogLevelType.Error)
                            {
                                addLogLine = true;
                            }
                            break;
                        default:
                            addLogLine = true;
                            break;
                    }

                    if (addLogLine)
                    {
                        if (detailed)
                        {
                            result.Root.Add(logEntry.ToXElement());
                        }
                        else
                        {
                            // Non-detailed output puts the entry's string form into a <Log>
                            // element; detailed output uses the entry's own XML.
                            result.Root.Add(new XElement("Log", logEntry));
                        }
                    }
                }

                return result;
            }
        }


        public void Clear()
        {
            lock (_lockObject)
            {
                _logMessages.Clear();
            }
        }


        public XElement ToXElement()
        {
            XElement x = new XElement("Log");

            lock (_lockObject)
            {
                foreach (LogEntry le in _logMessages)
                {
                    x.Add(le.ToXElement());
                }
            }

            return x;
        }

        /// <summary>
        /// Replaces the whole list with the LogEntry children of the element; the 1000-entry limit
        /// is not applied here and OnLogEntry is not raised.
        /// </summary>
        public void FromXElement(XElement log)
        {
            lock (_lockObject)
            {
                _logMessages.Clear();
                LogEntry logEntry;
                foreach (XElement element in log.Elements("LogEntry"))
                {
                    logEntry = new LogEntry();
                    logEntry.FromXElement(element);
                    _logMessages.Add(logEntry);
                }
            }
        }

        /// <summary>
        /// Throws for any name that is not an exact LogLevelType member.
        /// </summary>
        public static LogLevelType LogLevelTypeByName(string name)
        {
            return (LogLevelType)Enum.Parse(typeof(LogLevelType), name);
        }

    }

    public class LogEntryEventArgs : EventArgs
    {
        public string Message { get; internal set; }

        public LogEntryEventArgs()
        { }

        public LogEntryEventArgs(string message)
        {
            Message = message;
        }
    }

}
