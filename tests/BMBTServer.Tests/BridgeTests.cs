/*
 * Runs the BMBTServer bridge end to end over the QLComm bus, with the test acting as the Studio
 * endpoint that queues every SocketData the bridge sends. xUnit builds a new instance for each
 * test, so each test sets QLCOMM_DIR to a new temp path and opens its own endpoint before any
 * bridge object exists. One test runs Form1 and checks both the bus replies and its ListBox lines;
 * the other checks the JSON shape of a status.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BlackMagicCamera;
using BluezWinTest;
using Newtonsoft.Json.Linq;
using QLComm;
using Xunit;

namespace BMBTServer.Tests
{
    // The test plays the Studio: it holds the bus endpoint "Studio-channel1" and talks to "BMBTServer".
    public class BridgeTests
    {
        private readonly BlockingCollection<SocketData> toStudio = new BlockingCollection<SocketData>();

        public BridgeTests()
        {
            Environment.SetEnvironmentVariable("QLCOMM_DIR", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            new QLServer("Studio-channel1").SocketIOReceivedEvent += (s, e) => toStudio.Add(e.Data);
        }

        private SocketData NextToStudio()
        {
            // Waits up to ten seconds for the next message, so a missing reply fails the test
            // instead of hanging it.
            Assert.True(toStudio.TryTake(out var data, 10000));
            return data;
        }

        [Fact]
        public void Form1_shows_the_bus_commands_and_get_info_comes_back()
        {
            Form1 form = null;
            var ui = new Thread(() => Application.Run(form = new Form1()));
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            var bus = new QLClient("BMBTServer");
            // Polls for up to about ten seconds (100 tries of 100 ms), then goes on whether or not
            // the client connected.
            for (var i = 0; i < 100 && !bus.IsConnected(); i++)
                Thread.Sleep(100);

            bus.SendMessage(QLCommand.SendData, new SocketData("echo", ""));
            Assert.Equal("peername", NextToStudio().Command);
            bus.SendMessage(QLCommand.SendData, new SocketData("camera-control", "{\"type\":\"aperture-fstop\",\"apertureFStop\":8}"));
            bus.SendMessage(QLCommand.SendData, new SocketData("camera-control", "{\"type\":\"get-info\"}"));
            // The aperture command must send nothing to the Studio, because the next message taken
            // has to be the get-info status.
            var status = NextToStudio();
            Assert.Equal("status", status.Command);
            Assert.Equal("get-info", (string) JObject.Parse(status.Data)["type"]);
            Assert.NotNull(JObject.Parse(status.Data)["deviceInfo"]);

            string[] shown = null;
            // Reads the items on the UI thread through Invoke until two lines show or ten seconds
            // pass; Single requires exactly one ListBox on the form.
            for (var i = 0; i < 100 && (shown == null || shown.Length < 2); i++, Thread.Sleep(100))
                shown = (string[]) form.Invoke(new Func<string[]>(() =>
                    form.Controls.OfType<ListBox>().Single().Items.Cast<string>().ToArray()));
            form.Invoke(new Action(form.Close));
            ui.Join();
            Assert.Equal(new[] {"Connected to Server: https://signal.example:3000/",
                "{\"type\":\"aperture-fstop\",\"apertureFStop\":8}"}, shown);
        }

        [Fact]
        public void Status_json_holds_only_the_fields_of_its_type()
        {
            var client = new BlackMagicSocketClient();
            client.Connect();
            client.SendDisplayLUTCommand(2, 1);
            var status = NextToStudio();
            Assert.Equal("status-code", status.Command);
            // Names are compared in order and as a full list, so any extra field fails the test.
            Assert.Equal(new[] {"type", "selectedLUT", "lutStatus"},
                JObject.Parse(status.Data).Properties().Select(p => p.Name).ToArray());
        }
    }
}
