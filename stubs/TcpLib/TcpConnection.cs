/*
 * Stand-in for the outside library TcpLib: a small TCP packet connection with only what the
 * recording server client uses. Each packet on the wire is the Header, with the payload's byte
 * length written little-endian into it at the configured offset and size, followed by the payload.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TcpLib
{
    /// <summary>
    /// Connect opens the socket in the background and reports the result only through events, which
    /// fire on background threads. SendPacket copies Header, writes the payload length into it
    /// least significant byte first, and writes header and payload under a lock. AutoReceive starts
    /// the receive loop only when it is set after Connected; set before that, it stays true and
    /// never starts the loop. The loop decodes each length from the same offset, reads exactly that
    /// many bytes, raises OnPacketReceived and calls Close when the stream ends or fails.
    /// MarkDisconnected lets only the first Close raise Disconnected.
    /// </summary>
    public enum ConnectionStates
    {
        Disconnected,
        Connecting,
        Connected
    }

    public class ConnectionStateChangeEventArgs : EventArgs
    {
        public ConnectionStates State { get; private set; }

        public ConnectionStateChangeEventArgs(ConnectionStates state)
        {
            State = state;
        }
    }

    public class ErrorEventArgs : EventArgs
    {
        public SocketError TcpError { get; private set; }

        public ErrorEventArgs(SocketError tcpError)
        {
            TcpError = tcpError;
        }
    }

    public class PacketReceivedEventArgs : EventArgs
    {
        public byte[] Data { get; private set; }

        public PacketReceivedEventArgs(byte[] data)
        {
            Data = data;
        }
    }

    public class TcpConnection
    {
        public event EventHandler<ConnectionStateChangeEventArgs> OnConnectionStateChanged;
        public event EventHandler<ErrorEventArgs> OnError;
        public event EventHandler<PacketReceivedEventArgs> OnPacketReceived;

        /// <summary>
        /// Template of the packet header; the payload length is written into a copy of it.
        /// </summary>
        public byte[] Header { get; set; }

        private readonly int _lengthOffset;
        private readonly int _lengthSize;
        private readonly object _sendLock = new object();
        private Socket _socket;
        private NetworkStream _stream;
        private bool _connected;
        private bool _autoReceive;
        private string _remoteIPAddress = string.Empty;

        public TcpConnection(int lengthOffset, int lengthSize)
        {
            _lengthOffset = lengthOffset;
            _lengthSize = lengthSize;
        }

        public bool IsConnected
        {
            get { return _connected; }
        }

        public string RemoteIPAddress
        {
            get { return _remoteIPAddress; }
        }

        /// <summary>
        /// Setting it true starts the background loop that raises OnPacketReceived per packet.
        /// </summary>
        public bool AutoReceive
        {
            get { return _autoReceive; }
            set
            {
                if (value && !_autoReceive && _connected)
                {
                    Thread thread = new Thread(ReceiveLoop);
                    thread.IsBackground = true;
                    thread.Start();
                }
                _autoReceive = value;
            }
        }

        /// <summary>
        /// Connects in the background; the outcome arrives as Connected, or as OnError followed by
        /// the state Connecting.
        /// </summary>
        public void Connect(string ip, int port)
        {
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                _socket.BeginConnect(ip, port, ConnectCallback, _socket);
            }
            catch (SocketException exc)
            {
                ConnectFailed(exc.SocketErrorCode);
            }
        }

        private void ConnectCallback(IAsyncResult result)
        {
            try
            {
                ((Socket)result.AsyncState).EndConnect(result);
            }
            catch (SocketException exc)
            {
                ConnectFailed(exc.SocketErrorCode);
                return;
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            _remoteIPAddress = ((IPEndPoint)_socket.RemoteEndPoint).Address.ToString();
            _stream = new NetworkStream(_socket, true);
            _connected = true;
            RaiseState(ConnectionStates.Connected);
        }

        private void ConnectFailed(SocketError error)
        {
            _socket.Close();
            RaiseError(error);
            RaiseState(ConnectionStates.Connecting);
        }

        public void SendPacket(byte[] data)
        {
            byte[] packet = new byte[Header.Length + data.Length];
            Array.Copy(Header, packet, Header.Length);
            for (int i = 0; i < _lengthSize; i++)
            {
                packet[_lengthOffset + i] = (byte)((long)data.Length >> (8 * i));
            }
            Array.Copy(data, 0, packet, Header.Length, data.Length);

            try
            {
                lock (_sendLock)
                {
                    _stream.Write(packet, 0, packet.Length);
                }
            }
            catch (IOException exc)
            {
                SocketException socketException = exc.InnerException as SocketException;
                RaiseError(socketException != null ? socketException.SocketErrorCode : SocketError.SocketError);
            }
        }

        /// <summary>
        /// Closes the connection; raises Disconnected once, and no error.
        /// </summary>
        public void Close()
        {
            if (MarkDisconnected())
            {
                _stream.Close();
                RaiseState(ConnectionStates.Disconnected);
            }
        }

        private bool MarkDisconnected()
        {
            lock (_sendLock)
            {
                bool wasConnected = _connected;
                _connected = false;
                return wasConnected;
            }
        }

        private void ReceiveLoop()
        {
            try
            {
                byte[] header = new byte[Header.Length];
                while (ReadFully(header))
                {
                    long length = 0;
                    for (int i = 0; i < _lengthSize; i++)
                    {
                        length |= (long)header[_lengthOffset + i] << (8 * i);
                    }

                    byte[] data = new byte[length];
                    if (!ReadFully(data))
                    {
                        break;
                    }

                    EventHandler<PacketReceivedEventArgs> handler = OnPacketReceived;
                    if (handler != null)
                    {
                        handler(this, new PacketReceivedEventArgs(data));
                    }
                }
            }
            catch (Exception)
            {
                // A local Close ends the read with an exception; the peer's end is reported below.
            }

            Close();
        }

        private bool ReadFully(byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                int read = _stream.Read(buffer, offset, buffer.Length - offset);
                if (read == 0)
                {
                    return false;
                }
                offset += read;
            }
            return true;
        }

        private void RaiseState(ConnectionStates state)
        {
            EventHandler<ConnectionStateChangeEventArgs> handler = OnConnectionStateChanged;
            if (handler != null)
            {
                handler(this, new ConnectionStateChangeEventArgs(state));
            }
        }

        private void RaiseError(SocketError error)
        {
            EventHandler<ErrorEventArgs> handler = OnError;
            if (handler != null)
            {
                handler(this, new ErrorEventArgs(error));
            }
        }
    }
}
