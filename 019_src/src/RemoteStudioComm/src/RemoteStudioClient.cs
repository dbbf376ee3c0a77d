/*
 * Client side of the remote studio link: it wraps a PipeClient for one host, keeps it connected
 * from a background thread, and turns incoming messages into typed events. A received Message
 * carries a RemoteStudioCommand plus a byte payload that BinaryFormatter decodes into a bool,
 * UploadState, RecordStats, string or int, depending on the command. Outgoing calls serialize the
 * object argument the same way before handing it to the pipe. On disconnect, the polling thread is
 * stopped, joined and replaced with a fresh one, and only then is DisconnectedEvent raised.
 */
using System;
using System.Linq;

using System.Runtime.InteropServices;
using System.Threading;
using System.IO;

namespace RemoteStudioComm
{
    public class RemoteStudioClient
    {
        PipeClient client;
        /// <summary>
        /// Background thread running Worker; it is replaced, not restarted, after each disconnect.
        /// </summary>
        Thread worker;
        string hostname = "";
        /// <summary>
        /// Loop flag shared between Worker and Client_DisconnectEvent; clearing it lets the current
        /// Worker leave its loop so Join can return.
        /// </summary>
        bool runworker = true;

        [DllImport("kernel32.dll", EntryPoint = "CopyMemory", SetLastError = false)]
        unsafe static extern void CopyMemory(void* dest, void* src, int count);


        public event EventHandler<RecordingStatsEventArgs> RecordingStatsReceivedEvent;
        public event EventHandler<IsRecordingEventArgs> IsRecordingReceivedEvent;
        public event EventHandler<IsUploadingEventArgs> IsUploadingReceivedEvent;

        public event EventHandler<VideoConfModeFocusEventArgs> VideoConfFocusReceivedEvent;
        public event EventHandler<VideoConfModeViewEventArgs> VideoConfViewReceivedEvent;
        public event EventHandler<VideoConfModeRestartEventArgs> VideoConfRestartReceivedEvent;
        public event EventHandler<VideoConfModeCountEventArgs> VideoConfCountReceivedEvent;

        public event EventHandler<GeneralEventArgs> MuteAudioReceivedEvent;
        public event EventHandler<GeneralEventArgs> UnmuteAudioReceivedEvent;
        public event EventHandler<GeneralEventArgs> MuteVideoReceivedEvent;
        public event EventHandler<GeneralEventArgs> UnmuteVideoReceivedEvent;

        public event EventHandler<EventArgs> ConnectedEvent;
        public event EventHandler<EventArgs> DisconnectedEvent;


        /// <summary>
        /// Subscribes to the pipe's events before the worker starts, so a connection made on the
        /// first Start already reaches these handlers.
        /// </summary>
        public RemoteStudioClient(string host)
        {
            hostname = host;
            client = new PipeClient(hostname);

            client.MessageReceivedEvent += Client_MessageReceivedEvent;
            client.ConnectEvent += Client_ConnectEvent;
            client.DisconnectEvent += Client_DisconnectEvent;

            worker = new Thread(Worker);
            worker.IsBackground = true;
            worker.Start();
        }

        

        /// <summary>
        /// Reconnect loop: it starts the pipe once, then every 500 ms restarts it whenever
        /// IsConnected reports false, until runworker is cleared.
        /// </summary>
        void Worker()
        {
            // Reset here because Client_DisconnectEvent clears the flag before it starts a new
            // thread on this method.
            runworker = true;
            client.Start();

            while (runworker)
            {
                if(!client.IsConnected())
                {
                    client.Start();
                }
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Stops the old worker, waiting up to one 500 ms sleep for it to notice the cleared flag,
        /// then launches a new Worker that sets the flag again and reconnects.
        /// </summary>
        private void Client_DisconnectEvent(object sender, EventArgs e)
        {
            this.runworker = false;
            this.worker.Join();
            this.worker = new Thread(Worker);
            this.worker.IsBackground = true;
            this.worker.Start();

            if(DisconnectedEvent!=null)
            {
                DisconnectedEvent(this, new EventArgs());
            }
        }

        private void Client_ConnectEvent(object sender, EventArgs e)
        {
            if (ConnectedEvent != null)
            {
                ConnectedEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// Payload types must match what the sender serialized per command; a mismatch throws
        /// InvalidCastException from the cast.
        /// </summary>
        private void Client_MessageReceivedEvent(object sender, MessageReceivedEventArgs e)
        {
            // This test stands alone, so an IsRecording message also runs through the else-if
            // chain below, where no branch matches it.
            if(e.Msg.command == RemoteStudioCommand.IsRecording)
            {
                bool status = (bool)ByteArrayToObject(e.Msg.obj);

                if(IsRecordingReceivedEvent!=null)
                {
                    IsRecordingReceivedEvent(this, new IsRecordingEventArgs() { Status = status });
                }
            }

            if (e.Msg.command == RemoteStudioCommand.IsUploading)
            {
                UploadState status = (UploadState)ByteArrayToObject(e.Msg.obj);

                if (IsUploadingReceivedEvent != null)
                {
                    IsUploadingReceivedEvent(this, new IsUploadingEventArgs() { Status = status });
                }
            }
            else if (e.Msg.command == RemoteStudioCommand.GetRecordingStats)
            {
                RecordStats ms = (RecordStats)ByteArrayToObject(e.Msg.obj);

                if (RecordingStatsReceivedEvent != null)
                {
                    RecordingStatsReceivedEvent(this, new RecordingStatsEventArgs() { Statistics = ms });
                }
            }

            else if (e.Msg.command == RemoteStudioCommand.VideoConfView)
            {
                string id = (string)ByteArrayToObject(e.Msg.obj);

                if (VideoConfViewReceivedEvent != null)
                {
                    VideoConfViewReceivedEvent(this, new VideoConfModeViewEventArgs(e.Pipe, id));
                }
            }

            else if (e.Msg.command == RemoteStudioCommand.VideoConfFocusPerson)
            {
                string id = (string)ByteArrayToObject(e.Msg.obj);

                if (VideoConfFocusReceivedEvent != null)
                {
                    VideoConfFocusReceivedEvent(this, new VideoConfModeFocusEventArgs(e.Pipe, id));
                }
            }

            else if (e.Msg.command == RemoteStudioCommand.VideoConfRestartStream)
            {
                string id = (string)ByteArrayToObject(e.Msg.obj);

                if (VideoConfRestartReceivedEvent != null)
                {
                    VideoConfRestartReceivedEvent(this, new VideoConfModeRestartEventArgs(e.Pipe, id));
                }
            }
            else if (e.Msg.command == RemoteStudioCommand.VideoConfCountPersons)
            {
                // Unlike the three string-carrying VideoConf commands above, the person count
                // arrives as a boxed int.
                int id = (int)ByteArrayToObject(e.Msg.obj);

                if (VideoConfCountReceivedEvent != null)
                {
                    VideoConfCountReceivedEvent(this, new VideoConfModeCountEventArgs(e.Pipe, id));
                }
            }
            else if (e.Msg.command == RemoteStudioCommand.StudioUnmuteVideo)
            {
                if (UnmuteVideoReceivedEvent != null)
                {
                    UnmuteVideoReceivedEvent(this, new GeneralEventArgs ());
                }
            }
            else if(e.Msg.command == RemoteStudioCommand.StudioMuteVideo)
            {
                if (MuteVideoReceivedEvent != null)
                {
                    MuteVideoReceivedEvent(this, new GeneralEventArgs());
                }
            }
            else if (e.Msg.command == RemoteStudioCommand.StudioUnmuteAudio)
            {
                if (UnmuteAudioReceivedEvent != null)
                {
                    UnmuteAudioReceivedEvent(this, new GeneralEventArgs());
                }
            }
            else if (e.Msg.command == RemoteStudioCommand.StudioMuteAudio)
            {
                if (MuteAudioReceivedEvent != null)
                {
                    MuteAudioReceivedEvent(this, new GeneralEventArgs());
                }
            }
        }

        /// <summary>
        /// Copies the whole array into a stream, then starts deserializing at offset; for example,
        /// offset 4 skips the first four bytes. A null array throws before any reading.
        /// </summary>
        public static object ByteArrayToObject(byte[] arrBytes, int offset=0)
        {
            using (var memStream = new MemoryStream())
            {
                var binForm = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                memStream.Write(arrBytes, 0, arrBytes.Length);
                memStream.Seek(offset, System.IO.SeekOrigin.Begin);
                return  binForm.Deserialize(memStream);
            }
        }

        /// <summary>
        /// If Serialize throws, the exception is swallowed and whatever bytes were written,
        /// possibly none, are returned instead of an error.
        /// </summary>
        public static byte[] ObjectToByteArray(object obj)
	    {
		    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf= new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		    using (var ms = new MemoryStream())
		    {
			    try
			    {
				    bf.Serialize(ms, obj);
			    }
			    catch (Exception)
			    {
			    }

		        return ms.ToArray();
		    }
	    }

        public bool IsConnected()
        {
            return client.IsConnected();
        }


        /// <summary>
        /// Sends the command with a null payload, for commands that need no argument.
        /// </summary>
        public void SendMessage(RemoteStudioCommand command)
        {
            Message m = new Message(command, null);
            client.SendMessage(m);
        }

        /// <summary>
        /// The object must be serializable by BinaryFormatter; otherwise the message goes out with
        /// the partial or empty bytes from ObjectToByteArray.
        /// </summary>
        public void SendMessage(RemoteStudioCommand command, object obj)
        {
            Message m = new Message(command, ObjectToByteArray(obj));

            client.SendMessage(m);
        }

        /// <summary>
        /// Produces the raw marshalled layout of a struct: it marshals into unmanaged memory of
        /// Marshal.SizeOf bytes, then copies that into a pinned managed array of the same length.
        /// </summary>
        unsafe byte[] StructureToByteArray(object obj)
	    {
		    int len = Marshal.SizeOf(obj);

		    byte[] arr = new byte[len];

            GCHandle bufferHandle = GCHandle.Alloc(arr, GCHandleType.Pinned);

		    IntPtr ptr = Marshal.AllocHGlobal(len);

		    Marshal.StructureToPtr(obj, ptr, true);

		    CopyMemory(bufferHandle.AddrOfPinnedObject().ToPointer(), ptr.ToPointer(), len);

		    Marshal.FreeHGlobal(ptr);

            bufferHandle.Free();

            return arr;
	    }

        /// <summary>
        /// Reads Marshal.SizeOf(obj) bytes from bytearray, so the array must be at least that long.
        /// The result is a new boxed instance of obj's type assigned back through ref, replacing
        /// the caller's reference.
        /// </summary>
        unsafe void ByteArrayToStructure(byte[] bytearray, ref object obj)
        {
            int len = Marshal.SizeOf(obj);

            IntPtr i = Marshal.AllocHGlobal(len);

            GCHandle bufferHandle = GCHandle.Alloc(bytearray, GCHandleType.Pinned);

            CopyMemory(i.ToPointer (), bufferHandle.AddrOfPinnedObject().ToPointer(), len);

            Marshal.Copy(bytearray, 0, i, len);

            obj = Marshal.PtrToStructure(i, obj.GetType());

            bufferHandle.Free();

            Marshal.FreeHGlobal(i);

        }
    }
}
