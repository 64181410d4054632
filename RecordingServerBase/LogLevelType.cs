/*
 * Levels a log entry can carry, from None up to Error.
 */
namespace RecordingServerBase
{
    public enum LogLevelType
    {
        None,
        Debug,
        Comment,
        Info,
        Warning,
        Error
    }
}
