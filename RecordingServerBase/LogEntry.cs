/*
 * Holds one logged record and converts it to a one-line text form and to and from an XML element
 * with Time, LogLevel, Class, Method and Message attributes. FromXElement overwrites an existing
 * instance, so a reader first builds an empty entry with the parameterless constructor and then
 * fills it.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace RecordingServerBase
{
    /// <summary>
    /// One line of the XmlLogger: when, where and what was logged, at which level.
    /// </summary>
    public class LogEntry
    {
        public LogLevelType LogLevel { get; set; }

        private DateTime _time;
        private string _className;
        private string _methodName;
        private string _message;

        /// <summary>
        /// Defaults are the current local time, empty strings and level None.
        /// </summary>
        public LogEntry()
            : this(DateTime.Now, string.Empty, string.Empty, string.Empty, LogLevelType.None)
        { }

        public LogEntry(DateTime time, string className, string methodName, string message, LogLevelType logLevel)
        {
            _time = time;
            _className = className;
            _methodName = methodName;
            _message = message;
            LogLevel = logLevel;
        }

        public override string ToString()
        {
            // Gives a millisecond timestamp, then the level name, then Class.Method and the
            // message, as in "... Info Server.Handle: done".
            return string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}.{3}: {4}", _time, LogLevel, _className, _methodName, _message);
        }

        public XElement ToXElement()
        {
            // The "o" round-trip format keeps the full precision and the DateTime Kind, which
            // FromXElement restores with RoundtripKind. Null strings become empty attributes
            // because XAttribute rejects a null value.
            return new XElement("LogEntry",
                new XAttribute("Time", _time.ToString("o", CultureInfo.InvariantCulture)),
                new XAttribute("LogLevel", LogLevel),
                new XAttribute("Class", _className ?? string.Empty),
                new XAttribute("Method", _methodName ?? string.Empty),
                new XAttribute("Message", _message ?? string.Empty));
        }

        public void FromXElement(XElement element)
        {
            // Every attribute must be present: a missing one throws a NullReferenceException at
            // .Value. The fields that were set before the failing attribute keep their new values.
            _time = DateTime.Parse(element.Attribute("Time").Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            LogLevel = XmlLogger.LogLevelTypeByName(element.Attribute("LogLevel").Value);
            _className = element.Attribute("Class").Value;
            _methodName = element.Attribute("Method").Value;
            _message = element.Attribute("Message").Value;
        }
    }
}
