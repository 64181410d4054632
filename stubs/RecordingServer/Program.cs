/*
 * Stand-in recording server (see Server.cs): listens on 127.0.0.1, port 4001 unless a port is given
 * as the first argument, and prints each log entry as it is added.
 */
using System;
using System.Threading;
using RecordingServerBase;

namespace RecordingServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            XmlLogger.OnLogEntry += (sender, e) => Console.WriteLine(e.Message);

            Server server = new Server(args.Length > 0 ? Int32.Parse(args[0]) : 4001);
            server.Start();
            Console.WriteLine("Recording server stand-in listening on 127.0.0.1:{0}", server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
