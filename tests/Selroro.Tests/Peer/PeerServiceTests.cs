/*
 * Starts the built peer.exe under Mono as a separate process and drives it over WCF through
 * IPeerService, a client copy of the contract the server calls IWebService. PeerHost, an xUnit
 * class fixture, locates the solution root and picks a free loopback port. It starts the process
 * with HOME set to a fresh temp directory, waits for its first output line, and then opens a
 * BasicHttpBinding channel. Both tests share that one process, so state left behind by one test is
 * visible to the next. The tests check the call signalling state and the recording path, which
 * reports through a log file and reacts to a registry value that Mono keeps under HOME.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.ServiceModel;
using Xunit;

namespace Selroro.Tests.Peer
{
    // The client side of 018's IWebService, for the operations the tests call.
    [ServiceContract(Name = "IWebService")]
    public interface IPeerService
    {
        /// <summary>
        /// The operations keep the server's names and parameter types; the contract Name above
        /// makes the SOAP actions match those of the server, even though this interface has a
        /// different name.
        /// </summary>
        [OperationContract] void SetHostId(int id, int channel);
        [OperationContract] void Initialize();
        [OperationContract] void Call();
        [OperationContract] void EndCall();
        [OperationContract] void SetOfferedSDP(string sdp);
        [OperationContract] void SetUpdatedLocalSDP(string sdp);
        [OperationContract] void AddIceCandidate(string candidate);
        [OperationContract] string GetOfferSDP();
        [OperationContract] string GetAnswerSDP();
        [OperationContract] string GetIceCandidate(int index);
        [OperationContract] bool IsInACall();
        [OperationContract] string GetStats();
        /// <summary>
        /// When nothing is queued, the peer answers with EventCode -1, as the call test checks.
        /// </summary>
        [OperationContract] DLLMessage GetMessageForHost();
        [OperationContract] void SinkToNDIMP4(string streamname, string recordpath, eMVideoFormat format);
        [OperationContract] string GetRecordingStatus();
        [OperationContract] void ExitPeer();
    }

    /// <summary>
    /// The data contract serializer maps the reply only if the type name and this namespace match
    /// the ones the service uses.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/peer")]
    public class DLLMessage
    {
        [DataMember] public int EventCode;
        [DataMember] public string Message;
    }

    /// <summary>
    /// The same applies to the enum, whose single member travels by name.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/MFORMATSLib")]
    public enum eMVideoFormat { [EnumMember] MFVideoFormat_1080p30_AAC }

    /// <summary>The built peer.exe under Mono, in a directory of its own (its HOME holds Mono's registry).</summary>
    public sealed class PeerHost : IDisposable
    {
        /// <summary>
        /// A temp directory per fixture serves as working directory and HOME, and as the root for
        /// the log and registry files the recording test reads and writes.
        /// </summary>
        public readonly string Dir = Directory.CreateTempSubdirectory("peer").FullName;
        public readonly IPeerService Service;
        readonly Process process;

        public PeerHost()
        {
            // Trimming the trailing separator makes GetDirectoryName drop only the framework
            // folder: from bin/Debug/<tfm>/ it yields bin/Debug, whose last name (the
            // configuration) is reused for peer.exe.
            var build = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory));
            // The loop below walks up parent folders until it reaches the one that holds
            // Backend.sln.
            var root = new DirectoryInfo(build);
            while (!File.Exists(Path.Combine(root.FullName, "Backend.sln"))) root = root.Parent;
            // The peer's build output, under the same configuration name and its net48 folder.
            var exe = Path.Combine(root.FullName, "018_part", "bin", Path.GetFileName(build), "net48", "peer.exe");

            // Port 0 lets the OS choose a free port; the port is read and the listener stopped so
            // that the peer can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var address = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/peer";
            listener.Stop();

            // The exe path is quoted in case it contains spaces; the address is the peer's only
            // argument.
            var start = new ProcessStartInfo("mono", $"\"{exe}\" {address}") { WorkingDirectory = Dir, RedirectStandardOutput = true };
            // Mono keeps its registry under HOME, so the values.xml the recording test writes
            // inside Dir is the one the peer reads.
            start.Environment["HOME"] = Dir;
            process = Process.Start(start);
            // Blocking on the first output line ensures the service is up before the channel is
            // created, and fails fast if it reports anything else.
            Assert.StartsWith("peer service on", process.StandardOutput.ReadLine());
            // The rest of the output is drained in the background so the peer never stalls on a
            // full pipe; the result is discarded.
            _ = process.StandardOutput.ReadToEndAsync();

            Service = new ChannelFactory<IPeerService>(new BasicHttpBinding(), new EndpointAddress(address)).CreateChannel();
            // Registers this test process as the host on channel 1 before any test runs.
            Service.SetHostId(Environment.ProcessId, 1);
        }

        public void Dispose()
        {
            // The peer may drop the connection while exiting, so a CommunicationException here is
            // expected and ignored.
            try { Service.ExitPeer(); } catch (CommunicationException) { }
            // Waits up to 10 seconds for a clean exit, then kills the process.
            if (!process.WaitForExit(10000)) process.Kill();
        }
    }

    /// <summary>Job P2: the WebRTC peer service (018) hosted under Mono and called through its WCF contract.</summary>
    public class PeerServiceTests : IClassFixture<PeerHost>
    {
        readonly PeerHost host;
        /// <summary>
        /// Every test goes through the fixture's single channel.
        /// </summary>
        IPeerService Peer => host.Service;

        public PeerServiceTests(PeerHost host) => this.host = host;

        [Fact]
        public void Call_keeps_offer_answer_and_ice_candidates_in_order_and_tells_the_host()
        {
            // Initialize, then Call, then the SDPs and candidates: the assertions below read back
            // each of these in the order it was set.
            Peer.Initialize();
            Peer.Call();
            Peer.SetOfferedSDP("v=0\r\no=remote 1 1 IN IP4 127.0.0.1\r\n");
            Peer.SetUpdatedLocalSDP("v=0\r\no=local 2 2 IN IP4 127.0.0.1\r\n");
            Peer.AddIceCandidate("candidate:1 1 udp 2122260223 127.0.0.1 50000 typ host");
            Peer.AddIceCandidate("candidate:2 1 udp 2122260222 127.0.0.1 50001 typ host");

            // Mono's WCF writes the CRLF of a reply as LF.
            Assert.Equal("v=0\no=remote 1 1 IN IP4 127.0.0.1\n", Peer.GetOfferSDP());
            Assert.Equal("v=0\no=local 2 2 IN IP4 127.0.0.1\n", Peer.GetAnswerSDP());
            // Candidates come back by index in the order they were added.
            Assert.Equal("candidate:1 1 udp 2122260223 127.0.0.1 50000 typ host", Peer.GetIceCandidate(0));
            Assert.Equal("candidate:2 1 udp 2122260222 127.0.0.1 50001 typ host", Peer.GetIceCandidate(1));
            // An index past the last candidate gives an empty string rather than an error.
            Assert.Equal("", Peer.GetIceCandidate(2));
            Assert.True(Peer.IsInACall());
            // GetStats is called twice, and each call is checked for a separate fragment.
            Assert.Contains("in_call=True", Peer.GetStats());
            Assert.Contains("offer=True answer=True candidates=2", Peer.GetStats());

            // Call queued exactly one message, (0, "call"); a second read finds the queue empty.
            var started = Peer.GetMessageForHost();
            Assert.Equal((0, "call"), (started.EventCode, started.Message));
            Assert.Equal(-1, Peer.GetMessageForHost().EventCode);

            // EndCall clears the call state and queues (1, "call").
            Peer.EndCall();
            Assert.False(Peer.IsInACall());
            var ended = Peer.GetMessageForHost();
            Assert.Equal((1, "call"), (ended.EventCode, ended.Message));
        }

        [Fact]
        public void SinkToNDIMP4_readies_the_writer_and_records_once_the_studio_sets_JanusRecord()
        {
            // The peer is expected to create this folder itself, as the Directory.Exists check
            // shows.
            var record = Path.Combine(host.Dir, "recordings");
            // On Linux the backslash path is not rooted, so Combine appends it to Dir as one file
            // name containing backslashes, which is the file that appears in the peer's working
            // directory.
            var log = Path.Combine(host.Dir, @"C:\ProgramData\Veltefen\Studio\cam1_record.txt");

            Peer.SinkToNDIMP4("cam1", record, eMVideoFormat.MFVideoFormat_1080p30_AAC);
            // The writer is reported ready before any recording starts, with the 1920x1080@30
            // format found.
            WaitFor(log, "Writer (MFVideoFormat_1080p30_AAC) ready");

            Assert.True(Directory.Exists(record));
            Assert.Contains("Found: 1920x1080@30", File.ReadAllText(log));
            // The status has two lines, here "00:00:00" and "0", while nothing is recording.
            Assert.Equal(new[] { "00:00:00", "0" }, Peer.GetRecordingStatus().Split('\n'));
            Assert.DoesNotContain("Recording Enabled", File.ReadAllText(log));

            // Mono's registry layout under HOME: .mono/registry/CurrentUser/ followed by the key
            // path in lower case, with its values in values.xml.
            var key = Directory.CreateDirectory(Path.Combine(host.Dir, ".mono/registry/CurrentUser/software/veltefen/studio"));
            // Sets JanusRecord to the string "true"; the peer is expected to notice it and log
            // that recording is enabled.
            File.WriteAllText(Path.Combine(key.FullName, "values.xml"), "<values><value name=\"JanusRecord\" type=\"string\">true</value></values>");
            WaitFor(log, "Recording Enabled");
        }

        static void WaitFor(string file, string text)
        {
            // Up to 300 tries, 100 ms apart (about 30 seconds), stopping as soon as the file
            // exists and holds the text.
            for (var i = 0; i < 300 && !(File.Exists(file) && File.ReadAllText(file).Contains(text)); i++) Thread.Sleep(100);
            // On timeout this assertion shows the file's contents; if the file never appeared,
            // ReadAllText throws instead.
            Assert.Contains(text, File.ReadAllText(file));
        }
    }
}
