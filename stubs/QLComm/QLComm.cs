// Stand-in for QLComm, the Studio message bus (not served), written from BlackMagicSocketClient's calls.
// A QLServer listens on 127.0.0.1 and writes its port to a file named after it in the folder QLCOMM_DIR
// (default: QLComm under the temp folder); a QLClient connects to the server of its name. A message is one
// line of JSON: the command and, for SendData, the SocketData. The server raises SocketIOReceivedEvent for
// a message that carries data and PingReceivedEvent for one that does not.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;

namespace QLComm
{
    public enum QLCommand
    {
        SendData,
        RequestQLClients
    }

    public class SocketData
    {
        public SocketData(string command, string data)
        {
            Command = command;
            Data = data;
        }

        public string Command { get; set; }
        public string Data { get; set; }
    }

    public class SocketIOEventArgs : EventArgs
    {
        public SocketIOEventArgs(SocketData data)
        {
            Data = data;
        }

        public SocketData Data { get; }
    }

    internal class Message
    {
        public QLCommand Command { get; set; }
        public SocketData Data { get; set; }

        internal static string PortFile(string name)
        {
            var dir = Environment.GetEnvironmentVariable("QLCOMM_DIR");
            if (string.IsNullOrEmpty(dir))
                dir = Path.Combine(Path.GetTempPath(), "QLComm");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }
    }

    public class QLServer
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public event EventHandler<SocketIOEventArgs> SocketIOReceivedEvent;
        public event EventHandler PingReceivedEvent;

        public QLServer(string name)
        {
            listener.Start();
            File.WriteAllText(Message.PortFile(name), ((IPEndPoint) listener.LocalEndpoint).Port.ToString());
            new Thread(Accept) {IsBackground = true}.Start();
        }

        private void Accept()
        {
            while (true)
            {
                var connection = listener.AcceptTcpClient();
                new Thread(() => Receive(connection)) {IsBackground = true}.Start();
            }
        }

        private void Receive(TcpClient connection)
        {
            using (var reader = new StreamReader(connection.GetStream()))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var message = JsonConvert.DeserializeObject<Message>(line);
                    if (message.Data != null)
                        SocketIOReceivedEvent?.Invoke(this, new SocketIOEventArgs(message.Data));
                    else
                        PingReceivedEvent?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }

    public class QLClient
    {
        private readonly string name;
        private readonly object sync = new object();
        private StreamWriter writer;

        public QLClient(string name)
        {
            this.name = name;
            if (!TryConnect())
                new Thread(() =>
                {
                    while (!TryConnect())
                        Thread.Sleep(1000);
                }) {IsBackground = true}.Start();
        }

        private bool TryConnect()
        {
            lock (sync)
            {
                if (writer != null)
                    return true;
                try
                {
                    var port = int.Parse(File.ReadAllText(Message.PortFile(name)));
                    var connection = new TcpClient();
                    connection.Connect(IPAddress.Loopback, port);
                    writer = new StreamWriter(connection.GetStream()) {AutoFlush = true};
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public bool IsConnected()
        {
            lock (sync)
                return writer != null;
        }

        public void SendMessage(QLCommand command, SocketData data = null)
        {
            lock (sync)
            {
                if (writer == null)
                    return;
                try
                {
                    writer.WriteLine(JsonConvert.SerializeObject(new Message {Command = command, Data = data}));
                }
                catch (IOException)
                {
                    writer = null;
                }
            }
        }
    }
}
