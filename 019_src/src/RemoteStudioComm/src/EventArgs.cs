/*
 * Defines the event payloads for the pipe layer. PipeClient raises its message, connect and
 * disconnect events with itself as Pipe. PipeServer forwards a connection's message and disconnect
 * arguments unchanged, so a handler can answer through e.Pipe on that same connection. The
 * connection classes fix their values in the constructor, while the recording, uploading and
 * general ones have settable properties or none and are filled after construction.
 */
using System;

namespace RemoteStudioComm
{
    public class MessageReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Under PipeServer this Pipe is the per-connection client, not the server, so replies sent
        /// through it reach only the sender.
        /// </summary>
        public MessageReceivedEventArgs(Message msg, PipeClient pipe)
        {
            Msg = msg;
            Pipe = pipe;
        }

        public Message Msg { get; }
        public PipeClient Pipe { get; }
    }

    public class ClientConnectedEventArgs : EventArgs
    {
        public ClientConnectedEventArgs(PipeClient pipe)
        {
            Pipe = pipe;
        }

        public PipeClient Pipe { get; }
    }

    public class ClientDisconnectedEventArgs : EventArgs
    {
        public ClientDisconnectedEventArgs(PipeClient pipe)
        {
            Pipe = pipe;
        }

        public PipeClient Pipe { get; }
    }

    public class RecordingStatsEventArgs : EventArgs
    {
        public RecordStats Statistics { get; set; }
    }

    public class IsRecordingEventArgs : EventArgs
    {
        public bool Status { get; set; }
    }

    public class IsUploadingEventArgs : EventArgs
    {
        public UploadState Status { get; set; }
    }

    public class GeneralEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The video conference arguments each pair the pipe with a string id, or, in the count class,
    /// an int.
    /// </summary>
    public class VideoConfModeViewEventArgs : EventArgs
    {
        public VideoConfModeViewEventArgs(PipeClient pipe, string id)
        {
            Pipe = pipe;
            Id = id;
        }

        public PipeClient Pipe { get; }
        public string Id { get; }
    }

    public class VideoConfModeFocusEventArgs : EventArgs
    {
        public VideoConfModeFocusEventArgs(PipeClient pipe, string id)
        {
            Pipe = pipe;
            Id = id;
        }

        public PipeClient Pipe { get; }
        public string Id { get; }
    }

    public class VideoConfModeRestartEventArgs : EventArgs
    {
        public VideoConfModeRestartEventArgs(PipeClient pipe, string id)
        {
            Pipe = pipe;
            Id = id;
        }

        public PipeClient Pipe { get; }
        public string Id { get; }
    }

    public class VideoConfModeCountEventArgs : EventArgs
    {
        public VideoConfModeCountEventArgs(PipeClient pipe, int count)
        {
            Pipe = pipe;
            Count = count;
        }

        public PipeClient Pipe { get; }
        public int Count { get; }
    }
}
