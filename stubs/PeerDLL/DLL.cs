// Stand-in for the native WebRTC/Janus peer library, its static wrapper DLL and the message type it hands the
// host (DLLMessage). It has no media engine, signalling or ICE agent: it keeps each call's offer and answer SDP
// and the ICE candidates it is given, in order, and queues a message for the host when a call starts or ends.
// The first description set on a call is its offer, one from the other side is the answer. No media flows, so
// the packet and frame counters stay 0.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace peer
{
    public class DLLMessage
    {
        public int EventCode;
        public string Message;
    }

    public static class DLL
    {
        public const int CallStarted = 0, CallEnded = 1;

        // What the wrapper's callers allocate for an SDP or a candidate.
        const int SdpSize = 10000;
        const string P2P = "call", Janus2 = "janus2", Audio = "audio";

        class PeerCall
        {
            public string Offer, Answer;
            public bool RemoteOffer;
            public readonly List<string> Candidates = new List<string>();
            public DateTime? Started;
        }

        static readonly object gate = new object();
        static readonly Dictionary<string, PeerCall> calls = new Dictionary<string, PeerCall>();
        static readonly Queue<DLLMessage> messages = new Queue<DLLMessage>();
        static int receiveBuffer;

        public static void Initialize()
        {
            lock (gate) { calls.Clear(); messages.Clear(); }
        }

        // Signalling, IPC, logging and ICE server settings belong to the native library's engine.
        public static void Login() { }
        public static void ConnectToAnyPeer() { }
        public static void SetupIPCComms() { }
        public static void Debug(int channel, int level, int logtofile) { }
        public static void DebugSend(int channel, int level, int logtofile) { }
        public static void DebugReceive(int channel, int subchannel, int level, int logtofile) { }
        public static void PropSet(IntPtr prop, IntPtr propval) { }
        public static void SetTURNCredentials(IntPtr url, IntPtr user, IntPtr pass) { }
        public static void ClearAndSetTURNCredentials(IntPtr url, IntPtr user, IntPtr pass) { }
        public static void SetSTUNServer(IntPtr url) { }

        public static void Call() { Start(P2P); }
        public static void JanusCall(IntPtr streamname) { Start(JanusKey(streamname)); }
        public static void JanusCall2() { Start(Janus2); }
        public static void JanusAudioCall() { Start(Audio); }

        public static void EndCall() { End(P2P); }
        public static void JanusEndRecvCall(IntPtr streamname) { End(JanusKey(streamname)); }
        public static void JanusEndRecvCall2() { End(Janus2); }
        public static void JanusEndAudioCall() { End(Audio); }

        public static void SendOffer() { NewOffer(P2P); }
        public static void SendAudioOffer() { NewOffer(Audio); }

        public static void SetOfferedSDP(IntPtr sdp) { SetRemote(P2P, sdp); }
        public static void SetJanusOfferedSDP(IntPtr streamname, IntPtr sdp) { SetRemote(JanusKey(streamname), sdp); }
        public static void SetJanusOfferedSDP2(IntPtr sdp) { SetRemote(Janus2, sdp); }
        public static void SetJanusOfferedAudioSDP(IntPtr sdp) { SetRemote(Audio, sdp); }

        public static void SetUpdatedLocalSDP(IntPtr sdp) { SetLocal(P2P, sdp); }
        public static void SetUpdatedJanusLocalSDP(IntPtr streamname, IntPtr sdp) { SetLocal(JanusKey(streamname), sdp); }
        public static void SetUpdatedJanusLocalSDP2(IntPtr sdp) { SetLocal(Janus2, sdp); }
        public static void SetUpdatedJanusAudioLocalSDP(IntPtr sdp) { SetLocal(Audio, sdp); }

        public static void AddIceCandidate(IntPtr candidate)
        {
            lock (gate) Get(P2P).Candidates.Add(Marshal.PtrToStringAnsi(candidate));
        }

        public static void GetOfferSDP(IntPtr sdp) { Read(P2P, c => c.Offer, sdp); }
        public static void GetJanusOfferSDP(IntPtr streamname, IntPtr sdp) { Read(JanusKey(streamname), c => c.Offer, sdp); }
        public static void GetJanusOfferSDP2(IntPtr sdp) { Read(Janus2, c => c.Offer, sdp); }
        public static void GetJanusAudioOfferSDP(IntPtr sdp) { Read(Audio, c => c.Offer, sdp); }

        public static void GetAnswerSDP(IntPtr sdp) { Read(P2P, c => c.Answer, sdp); }
        public static void GetJanusAnswerSDP(IntPtr streamname, IntPtr sdp) { Read(JanusKey(streamname), c => c.Answer, sdp); }
        public static void GetJanusAnswerSDP2(IntPtr sdp) { Read(Janus2, c => c.Answer, sdp); }

        public static void GetIceCandidate(IntPtr cand, int index) { Read(P2P, c => c.Candidates.ElementAtOrDefault(index), cand); }
        public static void GetJanusIceCandidate(IntPtr streamname, IntPtr cand, int index) { Read(JanusKey(streamname), c => c.Candidates.ElementAtOrDefault(index), cand); }
        public static void GetJanusIceCandidate2(IntPtr cand, int index) { Read(Janus2, c => c.Candidates.ElementAtOrDefault(index), cand); }
        public static void GetJanusAudioIceCandidate(IntPtr cand, int index) { Read(Audio, c => c.Candidates.ElementAtOrDefault(index), cand); }

        public static bool IsInACall()
        {
            lock (gate) return calls.Values.Any(c => c.Started != null);
        }

        public static int GetCallDuration()
        {
            lock (gate) return (int)Duration(Find(P2P)).TotalSeconds;
        }

        public static void SetReceiveBuffer(int buffer) { receiveBuffer = buffer; }

        // The delay the peer holds received media for: the receive buffer it was set to.
        public static int GetCurrentDelay() { return receiveBuffer; }

        public static int GetPacketLoss() { return 0; }
        public static int GetPacketCount() { return 0; }
        public static long GetAudioPacketsReceived() { return 0; }
        public static long GetVideoFramesReceived() { return 0; }

        public static void GetStats(IntPtr stats, int size)
        {
            lock (gate) Write(stats, size, Stats(P2P));
        }

        public static void GetJanusStats(IntPtr stats, int size)
        {
            lock (gate) Write(stats, size, string.Join("\n", calls.Keys.Where(k => k == Janus2 || k.StartsWith("janus/")).Select(Stats)));
        }

        // The next message for the host, or event code -1 and an empty message when there is none.
        public static int GetMessageForHost(IntPtr message, int size, IntPtr eventcode)
        {
            DLLMessage m;
            lock (gate) m = messages.Count > 0 ? messages.Dequeue() : new DLLMessage { EventCode = -1, Message = "" };
            Marshal.WriteInt32(eventcode, m.EventCode);
            Write(message, size, m.Message);
            return m.EventCode < 0 ? 0 : 1;
        }

        static string JanusKey(IntPtr streamname) { return "janus/" + Marshal.PtrToStringAnsi(streamname); }

        static PeerCall Get(string key)
        {
            PeerCall c;
            if (!calls.TryGetValue(key, out c)) calls[key] = c = new PeerCall();
            return c;
        }

        // Reading a call that was never set up gives an empty one.
        static PeerCall Find(string key)
        {
            PeerCall c;
            return calls.TryGetValue(key, out c) ? c : new PeerCall();
        }

        static TimeSpan Duration(PeerCall c) { return c.Started == null ? TimeSpan.Zero : DateTime.UtcNow - c.Started.Value; }

        static void Start(string key)
        {
            lock (gate)
            {
                Get(key).Started = DateTime.UtcNow;
                messages.Enqueue(new DLLMessage { EventCode = CallStarted, Message = key });
            }
        }

        static void End(string key)
        {
            lock (gate)
            {
                if (!calls.Remove(key)) return;
                messages.Enqueue(new DLLMessage { EventCode = CallEnded, Message = key });
            }
        }

        static void NewOffer(string key)
        {
            lock (gate)
            {
                var c = Get(key);
                c.Offer = c.Answer = null;
                c.RemoteOffer = false;
                c.Candidates.Clear();
            }
        }

        static void SetRemote(string key, IntPtr sdp) { Describe(key, Marshal.PtrToStringAnsi(sdp), true); }

        static void SetLocal(string key, IntPtr sdp) { Describe(key, Marshal.PtrToStringAnsi(sdp), false); }

        static void Describe(string key, string sdp, bool remote)
        {
            lock (gate)
            {
                var c = Get(key);
                if (c.Offer != null && c.RemoteOffer != remote)
                {
                    c.Answer = sdp;
                    return;
                }
                c.Offer = sdp;
                c.RemoteOffer = remote;
                c.Answer = null;
            }
        }

        static void Read(string key, Func<PeerCall, string> field, IntPtr buffer)
        {
            lock (gate) Write(buffer, SdpSize, field(Find(key)));
        }

        static string Stats(string key)
        {
            var c = Find(key);
            return string.Format("call={0} in_call={1} duration={2} offer={3} answer={4} candidates={5} delay={6} packets={7} packet_loss={8} audio_packets={9} video_frames={10}",
                key, c.Started != null, (int)Duration(c).TotalSeconds, c.Offer != null, c.Answer != null, c.Candidates.Count,
                receiveBuffer, GetPacketCount(), GetPacketLoss(), GetAudioPacketsReceived(), GetVideoFramesReceived());
        }

        // Writes s as a NUL-terminated ANSI string, cut to fit size bytes.
        static void Write(IntPtr buffer, int size, string s)
        {
            IntPtr ansi = Marshal.StringToHGlobalAnsi(s ?? "");
            try
            {
                int n = 0;
                while (n < size - 1 && Marshal.ReadByte(ansi, n) != 0) n++;
                var bytes = new byte[n + 1];
                Marshal.Copy(ansi, bytes, 0, n);
                Marshal.Copy(bytes, 0, buffer, n + 1);
            }
            finally
            {
                Marshal.FreeHGlobal(ansi);
            }
        }
    }
}
