/*
 * Wraps one named pipe connection. Start opens it by dialing the server's pipe, or PipeServer
 * opens it with an accepted stream through Open. Open swaps in the stream and its writer under
 * writeLock and starts a background thread. That thread reads frames until the stream fails,
 * raising MessageReceivedEvent for each frame and DisconnectEvent at the end, all on the reader
 * thread. SendMessage writes under the same lock, so frames from several threads never interleave,
 * and it reports failure in its TaskResult instead of throwing.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace RemoteStudioComm
{
    //one end of the pipe: a message is the command (int), the payload length (int) and the payload
    public class PipeClient : ICommunicationClient
    {
        readonly string serverId;
        readonly object writeLock = new object();
        /// <summary>
        /// volatile, so IsConnected sees the stream that Open set on another thread without taking
        /// writeLock.
        /// </summary>
        volatile PipeStream pipe;
        BinaryWriter writer;

        public event EventHandler<MessageReceivedEventArgs> MessageReceivedEvent;
        public event EventHandler<ClientConnectedEventArgs> ConnectEvent;
        public event EventHandler<ClientDisconnectedEventArgs> DisconnectEvent;

        public PipeClient(string serverId)
        {
            this.serverId = serverId;
        }

        //tries the pipe of the server once; RemoteStudioClient's worker calls it again while not connected
        public void Start()
        {
            if (IsConnected())
                return;

            var stream = new NamedPipeClientStream(".", serverId, PipeDirection.InOut, PipeOptions.Asynchronous);
            try
            {
                // Waits at most 100 ms; a missing or busy server ends this attempt quietly, with
                // the stream disposed and no event raised.
                stream.Connect(100);
            }
            catch (Exception)
            {
                stream.Dispose();
                return;
            }

            Open(stream);

            if (ConnectEvent != null)
            {
                ConnectEvent(this, new ClientConnectedEventArgs(this));
            }
        }

        public void Stop()
        {
            pipe?.Dispose();
        }

        public bool IsConnected()
        {
            // Read once into a local so that a concurrent Open cannot swap the stream between the
            // null check and IsConnected.
            var stream = pipe;
            return stream != null && stream.IsConnected;
        }

        internal void Open(PipeStream stream)
        {
            // pipe and writer are replaced together under the lock, so SendMessage never pairs a
            // new stream with the old writer.
            lock (writeLock)
            {
                pipe = stream;
                writer = new BinaryWriter(stream);
            }

            var reader = new Thread(() => Read(stream));
            // A background thread does not keep the process alive once the foreground threads end.
            reader.IsBackground = true;
            reader.Start();
        }

        void Read(PipeStream stream)
        {
            var reader = new BinaryReader(stream);
            while (true)
            {
                Message m;
                try
                {
                    // The frame layout matches SendMessage: a 4-byte little-endian command, a
                    // 4-byte length, then that many bytes. For example, command 3 with a 5-byte
                    // payload takes 13 bytes.
                    var command = (RemoteStudioCommand)reader.ReadInt32();
                    m = new Message(command, reader.ReadBytes(reader.ReadInt32()));
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    // End of stream shows up as EndOfStreamException, which is an IOException, and
                    // reads after Stop fail with ObjectDisposedException; either one ends the
                    // loop.
                    break;
                }

                if (MessageReceivedEvent != null)
                {
                    MessageReceivedEvent(this, new MessageReceivedEventArgs(m, this));
                }
            }

            // Handlers of DisconnectEvent run with this stream already disposed.
            stream.Dispose();

            if (DisconnectEvent != null)
            {
                DisconnectEvent(this, new ClientDisconnectedEventArgs(this));
            }
        }

        public Task<TaskResult> SendMessage(RemoteStudioCommand command, byte[] data)
        {
            return SendMessage(new Message(command, data));
        }

        public Task<TaskResult> SendMessage(Message message)
        {
            try
            {
                lock (writeLock)
                {
                    writer.Write((int)message.command);
                    // A null payload is written as length 0 with no bytes after it, which the
                    // reader turns into an empty array.
                    writer.Write(message.obj == null ? 0 : message.obj.Length);
                    if (message.obj != null)
                        writer.Write(message.obj);
                    writer.Flush();
                }
                // The write is synchronous and the returned task is already complete. Any
                // exception, including one from a writer not yet opened, comes back as IsSuccess
                // false with its message.
                return Task.FromResult(new TaskResult { IsSuccess = true });
            }
            catch (Exception e)
            {
                return Task.FromResult(new TaskResult { IsSuccess = false, ErrorMessage = e.Message });
            }
        }
    }
}
