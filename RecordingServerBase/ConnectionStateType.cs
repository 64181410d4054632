/*
 * Connection states: connected, failed to connect, or not connected.
 */
namespace RecordingServerBase
{
    public enum ConnectionStateType
    {
        Connected,
        ConnectionFailed,
        NotConnected
    }
}
