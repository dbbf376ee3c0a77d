/*
 * Accepts connections on a background thread. Each pass creates a new server instance of the named
 * pipe, waits for a client, wraps the stream in a PipeClient through Open and adds that client to
 * clients. Each client's messages are raised again as this server's MessageReceivedEvent, and its
 * disconnect removes it from the list before ClientDisconnectedEvent fires. The clients lock also
 * guards running and listener, so Stop and the accept loop cannot cross; Stop disposes the waiting
 * listener, which ends the loop.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Threading;

namespace RemoteStudioComm
{
    //the Studio end: takes every client that connects to the pipe named ServerId
    public class PipeServer : ICommunicationServer
    {
        readonly List<PipeClient> clients = new List<PipeClient>();
        NamedPipeServerStream listener;
        bool running;

        public event EventHandler<MessageReceivedEventArgs> MessageReceivedEvent;
        public event EventHandler<ClientConnectedEventArgs> ClientConnectedEvent;
        public event EventHandler<ClientDisconnectedEventArgs> ClientDisconnectedEvent;

        public string ServerId { get; }

        public PipeServer(string serverId)
        {
            ServerId = serverId;
        }

        public void Start()
        {
            running = true;
            var thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            lock (clients)
            {
                running = false;
                listener?.Dispose();
                foreach (var client in clients)
                    client.Stop();
            }
        }

        void Listen()
        {
            while (true)
            {
                NamedPipeServerStream stream;
                lock (clients)
                {
                    if (!running)
                        return;
                    // MaxAllowedServerInstances lets a fresh instance be created while earlier
                    // connections stay open on their own instances.
                    stream = listener = new NamedPipeServerStream(ServerId, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                }

                try
                {
                    stream.WaitForConnection();
                }
                catch (Exception)
                {
                    stream.Dispose();
                    // WaitForConnection fails once Stop disposes the listener, and the thread then
                    // ends.
                    return;
                }

                var client = new PipeClient(ServerId);
                client.MessageReceivedEvent += (sender, e) => MessageReceivedEvent?.Invoke(this, e);
                client.DisconnectEvent += (sender, e) =>
                {
                    // This runs on the client's reader thread. While Stop holds the lock and stops
                    // clients, the removal waits until that loop is done instead of changing the
                    // list under it.
                    lock (clients)
                        clients.Remove(client);
                    ClientDisconnectedEvent?.Invoke(this, e);
                };
                lock (clients)
                {
                    // A connection accepted just as Stop ran is closed here rather than added
                    // after the clients were already stopped.
                    if (!running)
                    {
                        stream.Dispose();
                        return;
                    }
                    // The client is added before Open starts its reader, so a client that
                    // disconnects at once is still removed and not left in the list.
                    clients.Add(client);
                    client.Open(stream);
                }

                // Raised after Open, so MessageReceivedEvent from the new client can fire before
                // this event does.
                if (ClientConnectedEvent != null)
                {
                    ClientConnectedEvent(this, new ClientConnectedEventArgs(client));
                }
            }
        }
    }
}
