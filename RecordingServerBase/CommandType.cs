namespace RecordingServerBase
{
    /// <summary>
    /// Commands understood by the recording server; sent as their names in the Type attribute.
    /// </summary>
    public enum CommandType
    {
        Start,
        Stop,
        StopAll,
        GetLog,
        GetLogDetail,
        ClearLog,
        GetVersion,
        SetLogLevel,
        MountDrives,
        GetRecorderByIP,
        GetRecorderByGUID,
        GetRecordingStatus,
        GetRecorderCount,
        SendReport,
        VideoEdit
    }
}
