// Stand-in for the NewTek NDI SDK .NET wrapper (NewTek.NDI, NewTek.NDIlib) and the NDI runtime: only the
// members the Studio code calls. The "network" is this process: a Sender announces its source and passes
// the frames it is sent to the receivers connected to it, counting them.
using System;
using System.Collections.Generic;

namespace NewTek
{
    public static class NDIlib
    {
        public enum FourCC_type_e { FourCC_type_UYVY }

        public enum frame_format_type_e { frame_format_type_progressive, frame_format_type_interleaved }
    }
}

namespace NewTek.NDI
{
    public class VideoFrame : IDisposable
    {
        public VideoFrame(IntPtr bufferPtr, int xres, int yres, int stride, NDIlib.FourCC_type_e fourCC, float aspectRatio,
            int frameRateNumerator, int frameRateDenominator, NDIlib.frame_format_type_e format)
        {
            BufferPtr = bufferPtr; Width = xres; Height = yres; Stride = stride; FourCC = fourCC; AspectRatio = aspectRatio;
            FrameRateNumerator = frameRateNumerator; FrameRateDenominator = frameRateDenominator; FrameFormat = format;
        }

        public IntPtr BufferPtr { get; private set; }
        public int Width { get; }
        public int Height { get; }
        public int Stride { get; }
        public NDIlib.FourCC_type_e FourCC { get; }
        public float AspectRatio { get; }
        public int FrameRateNumerator { get; }
        public int FrameRateDenominator { get; }
        public NDIlib.frame_format_type_e FrameFormat { get; }
        public long TimeStamp { get; set; }

        public void Dispose() { BufferPtr = IntPtr.Zero; }
    }

    public class AudioFrame : IDisposable
    {
        public AudioFrame(IntPtr bufferPtr, int sampleRate, int numChannels, int channelStride, int numSamples)
        {
            BufferPtr = bufferPtr; SampleRate = sampleRate; NumChannels = numChannels; ChannelStride = channelStride; NumSamples = numSamples;
        }

        public IntPtr BufferPtr { get; private set; }
        public int SampleRate { get; }
        public int NumChannels { get; }
        public int ChannelStride { get; }
        public int NumSamples { get; }

        public void Dispose() { BufferPtr = IntPtr.Zero; }
    }

    public class Sender : IDisposable
    {
        public Sender(string sourceName, bool clockVideo, bool clockAudio, string[] groups, string failoverName)
        {
            SourceName = string.Format("{0} ({1})", Environment.MachineName.ToUpperInvariant(), sourceName);
            Network.Announce(this);
        }

        public string SourceName { get; }
        public long VideoFramesSent { get; private set; }
        public long AudioFramesSent { get; private set; }
        internal event Action<VideoFrame> VideoSent;

        // A receiver gets a copy of the frame before Send returns: the caller owns the buffer.
        public void Send(VideoFrame frame)
        {
            VideoFramesSent++;
            VideoSent?.Invoke(frame);
        }

        public void Send(AudioFrame frame)
        {
            AudioFramesSent++;
        }

        public void Dispose() { Network.Withdraw(this); }
    }

    // The NDI sources of this process, as a finder on the network would list them.
    public static class Network
    {
        static readonly List<Sender> senders = new List<Sender>();

        internal static void Announce(Sender sender) { lock (senders) senders.Add(sender); }

        internal static void Withdraw(Sender sender) { lock (senders) senders.Remove(sender); }

        public static string[] Sources()
        {
            lock (senders) return senders.ConvertAll(s => s.SourceName).ToArray();
        }

        // Connects a receiver to a source by its full name; false when no such source is on the network.
        public static bool Connect(string sourceName, Action<VideoFrame> onVideo)
        {
            lock (senders)
            {
                var sender = senders.Find(s => s.SourceName == sourceName);
                if (sender == null) return false;
                sender.VideoSent += onVideo;
                return true;
            }
        }
    }
}
