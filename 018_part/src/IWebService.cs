/*
 * Declares the WCF contract of the peer process, which Program hosts on a BasicHttpBinding
 * endpoint. Every method carries [OperationContract], so each one is callable remotely. The
 * operations cover call setup by exchanging SDP offers, answers and ICE candidates, TURN and STUN
 * server settings, statistics, debug levels, recording through SinkToNDIMP4, and exit. Methods
 * ending in 2 pair with the ones that take a streamname but drop that parameter, and the
 * audio-named methods form a parallel set of offer, answer and candidate calls.
 */
using System.ServiceModel;
using MFORMATSLib;

namespace peer
{
    /// <summary>
    /// No operation sets IsOneWay, so over BasicHttpBinding even a void call waits for the
    /// service's reply or fault before it returns.
    /// </summary>
    [ServiceContract]
    public interface IWebService
    {
        [OperationContract]
        void SetHostId(int id, int channel);
        [OperationContract]
        void Call();
        [OperationContract]
        void JanusCall(string streamname);
        [OperationContract]
        void JanusCall2();
        [OperationContract]
        void JanusAudioCall();
        [OperationContract]
        void ConnectToAnyPeer();
        /// <summary>
        /// The send and receive variants take the same level and logtofile ints, and DebugReceive
        /// also takes a subchannel.
        /// </summary>
        [OperationContract]
        void Debug(int channel, int level, int logtofile);
        [OperationContract]
        void DebugSend(int channel, int level, int logtofile);
        [OperationContract]
        void DebugReceive(int channel, int subchannel, int level, int logtofile);
        [OperationContract]
        void EndCall();
        [OperationContract]
        void JanusEndRecvCall(string streamname);
        [OperationContract]
        void JanusEndRecvCall2();
        [OperationContract]
        int GetCurrentDelay();
        [OperationContract]
        string GetStats();
        [OperationContract]
        string GetJanusStats(string streamname);
        [OperationContract]
        void Initialize();
        [OperationContract]
        bool IsInACall();
        [OperationContract]
        void Login();
        [OperationContract]
        void PropSet(string prop, string propval);
        [OperationContract]
        void SendOffer();
        [OperationContract]
        void SetOfferedSDP(string sdp);
        [OperationContract]
        void SetJanusOfferedSDP(string streamname, string sdp);
        [OperationContract]
        void SetJanusOfferedSDP2(string sdp);
        [OperationContract]
        void SetReceiveBuffer(int buffer);
        [OperationContract]
        void SetupIPCComms();
        /// <summary>
        /// DLLMessage crosses the wire as the return value, so it must stay serializable by WCF for
        /// this operation to work.
        /// </summary>
        [OperationContract]
        DLLMessage GetMessageForHost();
        [OperationContract]
        void AddIceCandidate(string candidate);
        [OperationContract]
        void SetUpdatedLocalSDP(string sdp);
        [OperationContract]
        void SetUpdatedJanusLocalSDP(string streamname, string sdp);
        [OperationContract]
        void SetUpdatedJanusLocalSDP2(string sdp);
        [OperationContract]
        int GetCallDuration();
        /// <summary>
        /// Both credential calls take the same url, user and password strings; only the name tells
        /// them apart.
        /// </summary>
        [OperationContract]
        void SetTURNCredentials(string url, string user, string pass);
        [OperationContract]
        void ClearAndSetTURNCredentials(string url, string user, string pass);
        [OperationContract]
        void SetSTUNServer(string url);
        [OperationContract]
        string GetOfferSDP();
        [OperationContract]
        string GetJanusOfferSDP(string streamname);
        [OperationContract]
        string GetJanusOfferSDP2();
        /// <summary>
        /// Candidates are fetched one per call by index rather than as a list, and the Janus and
        /// audio variants follow the same pattern.
        /// </summary>
        [OperationContract]
        string GetIceCandidate(int index);
        [OperationContract]
        string GetJanusIceCandidate(string streamname, int index);
        [OperationContract]
        string GetJanusIceCandidate2(int index);
        [OperationContract]
        string GetAnswerSDP();
        [OperationContract]
        string GetJanusAnswerSDP(string streamname);
        [OperationContract]
        string GetJanusAnswerSDP2();
        [OperationContract]
        int GetPacketLoss();
        [OperationContract]
        int GetPacketCount();
        /// <summary>
        /// These two counters return long, while packet loss and packet count return int.
        /// </summary>
        [OperationContract]
        long GetAudioPacketsReceived();
        [OperationContract]
        long GetVideoFramesReceived();
        [OperationContract]
        int GetPeerPid();
        [OperationContract]
        void ExitInternal();
        [OperationContract]
        void ExitPeer();
        /// <summary>
        /// The format is an eMVideoFormat value from MFORMATSLib sent inside the request, and
        /// GetRecordingStatus reports back as a string.
        /// </summary>
        [OperationContract]
        void SinkToNDIMP4(string streamname, string recordpath, eMVideoFormat format);
        [OperationContract]
        string GetRecordingStatus();
        [OperationContract]
        void SendAudioOffer();
        [OperationContract]
        void JanusEndAudioCall();
        [OperationContract]
        void SetUpdatedJanusAudioLocalSDP(string sdp);
        [OperationContract]
        string GetJanusAudioOfferSDP();
        [OperationContract]
        string GetJanusAudioIceCandidate(int index);
        [OperationContract]
        void SetJanusOfferedAudioSDP(string sdp);
    }
}
