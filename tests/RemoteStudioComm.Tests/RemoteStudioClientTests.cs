/*
 * Tests RemoteStudioClient over a named pipe against a fake Studio. The first test checks that
 * replies arrive in order as the matching typed events. The second stops the server and checks
 * that the client reports the drop and then connects again to a new server on the same pipe name.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using RemoteStudioComm;
using Xunit;

// Runs under Mono (dotnet test starts the net48 test host with mono). The test plays the Studio end of the
// pipe with the library's PipeServer, answering from its own state.
public class RemoteStudioClientTests
{
    static PipeServer Studio(string name)
    {
        var studio = new PipeServer(name);
        // The handler captures this flag, so each server has its own flag and each Studio call
        // starts with it false.
        bool recording = false;
        studio.MessageReceivedEvent += (s, e) =>
        {
            switch (e.Msg.command)
            {
                case RemoteStudioCommand.StartRecording: recording = true; break;
                case RemoteStudioCommand.StopRecordingAndSave: recording = false; break;
                case RemoteStudioCommand.IsRecording:
                    e.Pipe.SendMessage(RemoteStudioCommand.IsRecording, RemoteStudioClient.ObjectToByteArray(recording));
                    break;
                case RemoteStudioCommand.GetRecordingStats:
                    var stats = new RecordStats { frames = 250, fps = 25, duration = "00:00:10" };
                    e.Pipe.SendMessage(RemoteStudioCommand.GetRecordingStats, RemoteStudioClient.ObjectToByteArray(stats));
                    break;
            }
        };
        studio.Start();
        return studio;
    }

    /// <summary>
    /// A new GUID for each call gives each test its own pipe, so tests never reach each other's
    /// server.
    /// </summary>
    static string PipeName() => "studio-" + Guid.NewGuid().ToString("N");

    [Fact]
    public void CommandsComeBackAsTheMatchingTypedEvents()
    {
        var name = PipeName();
        Studio(name);

        var client = new RemoteStudioClient(name);
        var seen = new BlockingCollection<string>();
        client.IsRecordingReceivedEvent += (s, e) => seen.Add("recording " + e.Status);
        client.RecordingStatsReceivedEvent += (s, e) => seen.Add($"stats {e.Statistics.frames} frames, {e.Statistics.duration}");
        Assert.True(SpinWait.SpinUntil(client.IsConnected, 5000));

        client.SendMessage(RemoteStudioCommand.StartRecording);
        client.SendMessage(RemoteStudioCommand.IsRecording);
        client.SendMessage(RemoteStudioCommand.GetRecordingStats);
        client.SendMessage(RemoteStudioCommand.StopRecordingAndSave);
        client.SendMessage(RemoteStudioCommand.IsRecording);

        // Five commands give three events, because StartRecording and StopRecordingAndSave get no
        // reply; each event is awaited for up to five seconds, in the order the commands were
        // sent.
        foreach (var expected in new[] { "recording True", "stats 250 frames, 00:00:10", "recording False" })
        {
            Assert.True(seen.TryTake(out var got, 5000), "no event for: " + expected);
            Assert.Equal(expected, got);
        }
    }

    [Fact]
    public void DroppedPipeRaisesDisconnectedAndTheClientReconnects()
    {
        var name = PipeName();
        var studio = Studio(name);
        var accepted = new ManualResetEventSlim();
        studio.ClientConnectedEvent += (s, e) => accepted.Set();
        var client = new RemoteStudioClient(name);
        Assert.True(accepted.Wait(5000));
        var disconnected = new ManualResetEventSlim();
        // This is attached only after the server has accepted the client, so the event it waits
        // for comes from the Stop below.
        client.DisconnectedEvent += (s, e) => disconnected.Set();

        studio.Stop();
        Assert.True(disconnected.Wait(5000));
        Assert.False(client.IsConnected());

        // the worker that raised the first ConnectedEvent has ended before DisconnectedEvent
        var connected = new ManualResetEventSlim();
        // This is subscribed after the drop, so only the new connection to the second server
        // started below can set it.
        client.ConnectedEvent += (s, e) => connected.Set();
        Studio(name);
        Assert.True(connected.Wait(5000));
        Assert.True(client.IsConnected());
    }
}
