/*
 * Links a camera process to a message hub and carries commands and status as JSON both ways.
 * Connect builds the outbound QLClient and the inbound QLServer, hooks their handlers, and starts
 * a thread that asks for the client list once the client is up. Inbound "camera-control" payloads
 * become a SocketCmd and pass through routeCommand: "get-info" is answered here, and everything
 * else goes to commandArrived subscribers. The Send*Command methods fill one SocketCmd and
 * serialize it through a DynamicContractResolver keyed by its type, so each message carries only
 * the fields for that type. Both QL fields are set only in Connect, so Connect must run before any
 * send method.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using QLComm;

namespace BlackMagicCamera
{
    /// <summary>
    /// Bridges the QL message layer and the camera code: it raises events for incoming requests and
    /// exposes one send method for each kind of camera status.
    /// </summary>
    internal class BlackMagicSocketClient
    {
        /// <summary>
        /// Outbound side. Every reply, peername update and status message goes through this client.
        /// It stays null until Connect runs.
        /// </summary>
        private QLClient qlclient;
        /// <summary>
        /// Inbound side. Its SocketIOReceivedEvent and PingReceivedEvent carry requests from the
        /// hub into this class.
        /// </summary>
        private QLServer qlserver;

        /// <summary>
        /// Signature for forwarding a SocketCmd that routeCommand does not answer itself. Handlers
        /// run on the worker thread that decoded the command.
        /// </summary>
        public delegate void NotifyCommandArrived(object sender, SocketCmd command);

        /// <summary>
        /// Signature for telling listeners that the hub answered an echo or a ping. The string is a
        /// fixed text built in Connect.
        /// </summary>
        public delegate void NotifyConnectionEstablished(object sender, string connectionMessage);

        /// <summary>
        /// Raised for every non-null decoded command whose type is not "get-info". The raise uses
        /// ?. so it is skipped when there are no subscribers.
        /// </summary>
        public event NotifyCommandArrived commandArrived;
        /// <summary>
        /// Raised once per echo command and once per ping, so listeners may see it many times over
        /// one session.
        /// </summary>
        public event NotifyConnectionEstablished connectionEstablished;

        /// <summary>
        /// Builds both endpoints, attaches the handlers and starts the discovery thread, then
        /// returns at once. Nothing is awaited, and each call replaces both QL objects and attaches
        /// a fresh set of handlers.
        /// </summary>
        public async void Connect()
        {
            // Created before the handlers are attached, because those handlers capture the
            // qlclient field to send their replies.
            qlclient = new QLClient("Studio-channel1");
            qlserver = new QLServer("BMBTServer");

            // One handler serves all hub commands. The checks are separate ifs, but a single
            // Command string can match at most one of them.
            qlserver.SocketIOReceivedEvent += (sender, arg) =>
            {
                var data = arg.Data;
                // An echo means the hub can reach this process. The reply is a "peername" message
                // whose body is the camera device info serialized to JSON, the same payload that
                // SendEchoBack sends.
                if (data.Command == "echo")
                {
                    connectionEstablished?.Invoke(this, "Connected to Server: https://signal.example:3000/");
                    var deviceInfo = BlackMagicCameraWatcher.GetInstance().GetCameraDeviceInfo();
                    var devicePeerName = JsonConvert.SerializeObject(deviceInfo);
                    qlclient.SendMessage(QLCommand.SendData, new SocketData("peername", devicePeerName));
                }
                // A rescan ends this process. The returned handler lets the receive path go on for
                // about a second before the kill thread fires.
                if (data.Command == "rescan")
                {
                    var t = new Thread(() =>
                    {
                        // The one-second pause happens on a separate thread, so the event thread
                        // is not blocked while the process winds down.
                        Thread.Sleep(1000);
                        Process.GetCurrentProcess().Kill();
                    });
                    t.Start();
                    // Ends the handler early. Nothing after this line needs to run for a process
                    // that is about to end.
                    return;
                }
                // Camera commands arrive as a JSON string inside data.Data. They are decoded and
                // routed on a new thread per message, so a slow subscriber does not hold up the
                // receive thread, and several commands can run at once in no set order.
                if (data.Command == "camera-control")
                {
                    var t = new Thread(() =>
                    {
                        // A JSON literal null decodes to a null SocketCmd, which routeCommand
                        // drops. Fields missing from the JSON keep their defaults: 0, false or
                        // null.
                        var command = JsonConvert.DeserializeObject<SocketCmd>(data.Data);
                        routeCommand(command);
                    });
                    t.Start();
                }
            };

            // A ping gets the same response as an echo: notify listeners, then send the current
            // device info as "peername".
            qlserver.PingReceivedEvent += (sender, arg) =>
            {
                connectionEstablished?.Invoke(this, "Connected to Server: https://signal.example:3000/");
                var deviceInfo = BlackMagicCameraWatcher.GetInstance().GetCameraDeviceInfo();
                var devicePeerName = JsonConvert.SerializeObject(deviceInfo);
                qlclient.SendMessage(QLCommand.SendData, new SocketData("peername", devicePeerName));
            };

            // Discovery thread: it polls once a second until the client reports connected, waits
            // five more seconds, then sends one RequestQLClients. If the client never connects,
            // the thread keeps polling for the life of the process.
            var t = new Thread(() =>
            {
                while (!qlclient.IsConnected())
                    Thread.Sleep(1000);
                Thread.Sleep(5000);
                qlclient.SendMessage(QLCommand.RequestQLClients);
            });
            t.Start();
        }

        /// <summary>
        /// Sends the current camera device info as a "peername" message on demand. The body matches
        /// what the echo and ping handlers send.
        /// </summary>
        public void SendEchoBack()
        {
            var deviceInfo = BlackMagicCameraWatcher.GetInstance().GetCameraDeviceInfo();
            var devicePeerName = JsonConvert.SerializeObject(deviceInfo);
            qlclient.SendMessage(QLCommand.SendData, new SocketData("peername", devicePeerName));
        }

        /// <summary>
        /// Answers "get-info" directly and hands every other type to commandArrived. A null command
        /// is ignored, so no event fires for it.
        /// </summary>
        private void routeCommand(SocketCmd command)
        {
            if (command == null)
                return;
            // For get-info, the incoming object is reused as the reply. It keeps every field the
            // sender set, gains deviceInfo, and is serialized with default settings, so all
            // properties and the public deviceInfo field are sent under the "status" key.
            if (command.type == "get-info")
            {
                var cameraInfo = BlackMagicCameraWatcher.GetInstance().GetCameraDeviceInfo();
                command.type = "get-info";
                command.deviceInfo = cameraInfo;
                qlclient.SendMessage(QLCommand.SendData,
                    new SocketData("status", JsonConvert.SerializeObject(command)));
            }
            else
                commandArrived?.Invoke(this, command);
        }

        /// <summary>
        /// Sends the same "peername" payload as SendEchoBack. It can be used to refresh the hub
        /// after the device info changes.
        /// </summary>
        public void UpdateDeviceInfoCommand()
        {
            var deviceInfo = BlackMagicCameraWatcher.GetInstance().GetCameraDeviceInfo();
            var devicePeerName = JsonConvert.SerializeObject(deviceInfo);
            qlclient.SendMessage(QLCommand.SendData, new SocketData("peername", devicePeerName));
        }

        /// <summary>
        /// Reports the aperture f-stop. The resolver trims the JSON to type and apertureFStop, for
        /// example {"type": "aperture-fstop", "apertureFStop": 28} for 28, and sends it under
        /// "status-code".
        /// </summary>
        public void SendApertureFstopCommand(short apertureNumber)
        {
            var feedback = new SocketCmd();
            feedback.type = "aperture-fstop";
            feedback.apertureFStop = apertureNumber;
            // A new resolver is built for each message. Json.NET's DefaultContractResolver caches
            // contracts per instance, so reusing one instance across type strings would keep the
            // first field filter for SocketCmd.
            var resolver = new DynamicContractResolver(feedback.type);
            // Numeric status messages go under "status-code". Formatting.Indented only changes
            // whitespace, not the fields that are sent.
            qlclient.SendMessage(QLCommand.SendData, new SocketData("status-code",
                JsonConvert.SerializeObject(feedback, Formatting.Indented,
                    new JsonSerializerSettings {ContractResolver = resolver})));
        }

        /// <summary>
        /// Reports the normalised aperture. Only type and apertureNormalised reach the JSON.
        /// </summary>
        public void SendApertureNormalizedCommand(float normalized)
        {
            var feedback = new SocketCmd();
            feedback.type = "aperture-normalised";
            feedback.apertureNormalised = normalized;
            var resolver = new DynamicContractResolver(feedback.type);
            qlclient.SendMessage(QLCommand.SendData, new SocketData("status-code",
                JsonConvert.SerializeObject(feedback, Formatting.Indented,
                    new JsonSerializerSettings {ContractResolver = resolver})));
        }

        /// <summary>
        /// Reports the absolute zoom. Only type and absoluteZoomMM are serialized.
        /// </summary>
        public void SendAbsoluteZoomCommand(short zoom)
        {
            var feedback = new SocketCmd();
            feedback.type = "absolute-zoom-mm";
            feedback.absoluteZoomMM = zoom;
            var resolver = new DynamicContractResolver(feedback.type);
            qlclient.SendMessage(QLCommand.SendData, new SocketData("status-code",
                JsonConvert.SerializeObject(feedback, Formatting.Indented,
                    new JsonSerializerSettings {ContractResolver = resolver})));
        }

        /// <summary>
        /// Reports ISO in units of 100. The integer division truncates first, so 800 becomes 8 and
        /// 150 becomes 1.
        /// </summary>
        public void SendISOValueCommand(int isoValue)
        {
            var feedback = new SocketCmd();
            feedback.type = "set-iso";
            feedback.isoValue = (uint) (isoValue / 100);
            var resolver = new DynamicContractResolver(feedback.type);
            qlclient.SendMessage(QLCommand.SendData, new SocketData("status-code",
                JsonConvert.SerializeObject(feedback, Formatting.Indented,
                    new JsonSerializerSettings {ContractResolver = resolver})));
        }

        /// <summary>
        /// Reports the dynamic range mode. The byte widens into the int rangeMode field, and only
        /// type and rangeMode are sent.
        /// </summary>
        public void SendDynamicRangeModeCommand(byte dynamicRangeMode)
        {
            var feedback = new SocketCmd();
            feedback.type = "range-mode";
            feedback.rangeMode = dynamicRangeMode;
            var resolver = new DynamicContractResolver(feedback.type);
            qlclient.SendMessage(QLCommand.SendData, new SocketData("status-code",
                JsonConvert.SerializeObject(feedback, Formatting.Indented,
                    new JsonSerializerSettings {ContractResolver = resolver})));
        }

        /// <summary>
        /// Sends the LUT selection and its enabled flag together, as selectedLUT and lutStatus.
        /// </summary>
        public void SendDisplayLUTCommand(byte selectedLUT, byte isEnabled)
        {
            var feedback = new SocketCmd();
            feedback.type = "display-lut";
            feedback.selectedLUT = selectedLUT;
            feedback.lutStatus = isEnabled;
            var resolver = new DynamicContractResolver(feedback.type);
            qlclient.SendMessage(QLCommand.SendData, new SocketData("status-code",
                JsonConvert.SerializeObject(feedback, Formatting.Indented,
                    new JsonSerializerSettings {ContractResolver = resolver})));
        }

        /// <summary>
        /// Reports the sharpen level. The byte is stored in the int sharpenLevel field, which is
        /// the only value field sent.
        /// </summary>
        public void SendSharpenLevelCommand(byte level)
        {
            var feedback = new SocketCmd();
            feedback.type = "sharpen-level";
            feedback.sharpenLevel = level;
            var resolver = new DynamicContractResolver(feedback.type);
            qlclient.SendMessage(QLCommand.SendData, new SocketData("status-code",
                JsonConvert.SerializeObject(feedback, Formatting.Indented,
                    new JsonSerializerSettings {ContractResolver = resolver})));
        }

        /// <summary>
        /// Sends the five record-format values as one message. The "record-format" filter keeps all
        /// five fields plus type.
        /// </summary>
        public void SendRecordFormatCommand(short fileFrameRate, short sensorFrameRate, short frameWidth,
            short frameHeight, short flags)
        {
            var feedback = new SocketCmd();
            feedback.type = "record-format";
            feedback.recordFrameRate = fileFrameRate;
            feedback.recordSensorFrameRate = sensorFrameRate;
            feedback.recordFrameWidth = frameWidth;
            feedback.recordFrameHeight = frameHeight;
            feedback.recordFlags = flags;
            var resolver = new DynamicContractResolver(feedback.type);
            qlclient.SendMessage(QLCommand.SendData, new SocketData("status-code",
                JsonConvert.SerializeObject(feedback, Formatting.Indented,
                    new JsonSerializerSettings {ContractResolver = resolver})));
        }

        /// <summary>
        /// Reports the shutter angle as the raw int it is given, with no scaling.
        /// </summary>
        public void SendShutterAngleCommand(int shutterAngle)
        {
            var feedback = new SocketCmd();
            feedback.type = "shutter-angle";
            feedback.shutterAngleValue = shutterAngle;
            var resolver = new DynamicContractResolver(feedback.type);
            qlclient.SendMessage(QLCommand.SendData, new SocketData("status-code",
                JsonConvert.SerializeObject(feedback, Formatting.Indented,
                    new JsonSerializerSettings {ContractResolver = resolver})));
        }

        /// <summary>
        /// Reports the auto-exposure mode byte in autoExposureValue.
        /// </summary>
        public void SendAutoExposureModeCommand(byte autoExposureMode)
        {
            var feedback = new SocketCmd();
            feedback.type = "auto-exposure";
            feedback.autoExposureValue = autoExposureMode;
            var resolver = new DynamicContractResolver(feedback.type);
            qlclient.SendMessage(QLCommand.SendData, new SocketData("status-code",
                JsonConvert.SerializeObject(feedback, Formatting.Indented,
                    new JsonSerializerSettings {ContractResolver = resolver})));
        }

        /// <summary>
        /// Sends frameRate, mRate, dimensions and interlaced under "video-mode". The resolver case
        /// for that type keeps exactly these four fields and type.
        /// </summary>
        public void SendVideoModeCommand(short frameRate, short mRate, short dimensions, short interlaced,
            short colorspace)
        {
            var feedback = new SocketCmd();
            feedback.type = "video-mode";
            feedback.frameRate = frameRate;
            feedback.mRate = mRate;
            feedback.dimensions = dimensions;
            feedback.interlaced = interlaced;
            var resolver = new DynamicContractResolver(feedback.type);
            qlclient.SendMessage(QLCommand.SendData, new SocketData("status-code",
                JsonConvert.SerializeObject(feedback, Formatting.Indented,
                    new JsonSerializerSettings {ContractResolver = resolver})));
        }

        /// <summary>
        /// Sends colour temperature and tint together as a manual white-balance status.
        /// </summary>
        public void SendManualWhiteBalanceCommand(short colorTemperature, short tint)
        {
            var feedback = new SocketCmd();
            feedback.type = "white-balance";
            feedback.colorTemperature = colorTemperature;
            feedback.tint = tint;
            var resolver = new DynamicContractResolver(feedback.type);
            qlclient.SendMessage(QLCommand.SendData, new SocketData("status-code",
                JsonConvert.SerializeObject(feedback, Formatting.Indented,
                    new JsonSerializerSettings {ContractResolver = resolver})));
        }

        /// <summary>
        /// Reports the shutter speed as the raw int it is given, in shutterSpeedValue.
        /// </summary>
        public void SendShutterSpeedCommand(int shutterSpeed)
        {
            var feedback = new SocketCmd();
            feedback.type = "shutter-speed";
            feedback.shutterSpeedValue = shutterSpeed;
            var resolver = new DynamicContractResolver(feedback.type);
            qlclient.SendMessage(QLCommand.SendData, new SocketData("status-code",
                JsonConvert.SerializeObject(feedback, Formatting.Indented,
                    new JsonSerializerSettings {ContractResolver = resolver})));
        }

        /// <summary>
        /// Sends transport mode, speed, flags and both slot storage bytes under the
        /// "set-transportmode" type. It differs from the string overload below, which uses
        /// "transport-mode".
        /// </summary>
        public void SendTransportModeCommand(byte mode, byte speed, byte flags, byte slot1, byte slot2)
        {
            var feedback = new SocketCmd();
            feedback.type = "set-transportmode";
            feedback.transportModeValue = mode;
            feedback.transportSpeedValue = speed;
            feedback.transportFlagsValue = flags;
            feedback.slot1StorageValue = slot1;
            feedback.slot2StorageValue = slot2;
            var resolver = new DynamicContractResolver(feedback.type);
            qlclient.SendMessage(QLCommand.SendData, new SocketData("status-code",
                JsonConvert.SerializeObject(feedback, Formatting.Indented,
                    new JsonSerializerSettings {ContractResolver = resolver})));
        }

        /// <summary>
        /// Reports the codec as its basic value and variant, the two fields that the "set-codec"
        /// filter keeps.
        /// </summary>
        public void SendMediaCodecCommand(byte basicCodec, byte codeVariant)
        {
            var feedback = new SocketCmd();
            feedback.type = "set-codec";
            feedback.basicCodecValue = basicCodec;
            feedback.codeVariantValue = codeVariant;
            var resolver = new DynamicContractResolver(feedback.type);
            qlclient.SendMessage(QLCommand.SendData, new SocketData("status-code",
                JsonConvert.SerializeObject(feedback, Formatting.Indented,
                    new JsonSerializerSettings {ContractResolver = resolver})));
        }

        /// <summary>
        /// Sends a free-text camera status. Unlike the numeric reports, it goes under the "status"
        /// key.
        /// </summary>
        public void SendCameraStatusCommand(string message)
        {
            var feedback = new SocketCmd();
            feedback.type = "camera-status";
            feedback.cameraStatusMessage = message;
            var resolver = new DynamicContractResolver(feedback.type);
            // The "camera-status" filter keeps only type and cameraStatusMessage. A null message
            // is still written as a null property.
            qlclient.SendMessage(QLCommand.SendData, new SocketData("status",
                JsonConvert.SerializeObject(feedback, Formatting.Indented,
                    new JsonSerializerSettings {ContractResolver = resolver})));
        }

        /// <summary>
        /// String overload for transport state. It is sent under "status" with only type and
        /// transportMode, and the call to GetCameraDeviceInfo before it does not change the
        /// payload.
        /// </summary>
        public void SendTransportModeCommand(string transportMode)
        {
            var feedback = new SocketCmd();
            BlackMagicCameraWatcher.GetInstance().GetCameraDeviceInfo();
            feedback.type = "transport-mode";
            feedback.transportMode = transportMode;
            var resolver = new DynamicContractResolver(feedback.type);
            qlclient.SendMessage(QLCommand.SendData, new SocketData("status",
                JsonConvert.SerializeObject(feedback, Formatting.Indented,
                    new JsonSerializerSettings {ContractResolver = resolver})));
        }

        /// <summary>
        /// Sends the remaining recording time as text under "status", trimmed to type and
        /// remainingTimeString.
        /// </summary>
        public void SendRemainingTimeCommand(string remainTimeString)
        {
            var feedback = new SocketCmd();
            BlackMagicCameraWatcher.GetInstance().GetCameraDeviceInfo();
            feedback.type = "remaining-time";
            feedback.remainingTimeString = remainTimeString;
            var resolver = new DynamicContractResolver(feedback.type);
            qlclient.SendMessage(QLCommand.SendData, new SocketData("status",
                JsonConvert.SerializeObject(feedback, Formatting.Indented,
                    new JsonSerializerSettings {ContractResolver = resolver})));
        }

        /// <summary>
        /// Contract resolver that narrows SocketCmd serialization to the fields that belong to one
        /// message type.
        /// </summary>
        public class DynamicContractResolver : DefaultContractResolver
        {
            /// <summary>
            /// Chooses the switch case in CreateProperties. It is fixed for the life of the
            /// resolver.
            /// </summary>
            private readonly string typeString;

            public DynamicContractResolver(string typeString)
            {
                this.typeString = typeString;
            }

            /// <summary>
            /// Json.NET calls this to get the member list for each object type it serializes. The
            /// base list contains every public property and field, which is then filtered by JSON
            /// name.
            /// </summary>
            protected override System.Collections.Generic.IList<JsonProperty> CreateProperties(Type type,
                MemberSerialization memberSerialization)
            {
                // Holds all serializable members of SocketCmd, including the public deviceInfo
                // field. Every filter below leaves deviceInfo out.
                var props = base.CreateProperties(type, memberSerialization);

                // Each case keeps "type" plus its own fields. Matching is on PropertyName, the
                // JSON name, so renaming a SocketCmd member or giving it a JsonProperty name means
                // updating the string here too.
                switch (typeString)
                {
                    case "camera-status":
                        props = props.Where(p => p.PropertyName == "type" || p.PropertyName == "cameraStatusMessage")
                            .ToList();
                        break;
                    case "transport-mode":
                        props = props.Where(p => p.PropertyName == "type" || p.PropertyName == "transportMode")
                            .ToList();
                        break;
                    case "remaining-time":
                        props = props.Where(p => p.PropertyName == "type" || p.PropertyName == "remainingTimeString")
                            .ToList();
                        break;
                    case "aperture-fstop":
                        props = props.Where(p => p.PropertyName == "type" || p.PropertyName == "apertureFStop")
                            .ToList();
                        break;
                    case "aperture-normalised":
                        props = props.Where(p => p.PropertyName == "type" || p.PropertyName == "apertureNormalised")
                            .ToList();
                        break;
                    case "absolute-zoom-mm":
                        props = props.Where(p => p.PropertyName == "type" || p.PropertyName == "absoluteZoomMM")
                            .ToList();
                        break;
                    case "set-iso":
                        props = props.Where(p => p.PropertyName == "type" || p.PropertyName == "isoValue")
                            .ToList();
                        break;
                    case "range-mode":
                        props = props.Where(p => p.PropertyName == "type" || p.PropertyName == "rangeMode")
                            .ToList();
                        break;
                    // For "display-lut", three names survive, so a display-lut message has exactly
                    // three JSON properties.
                    case "display-lut":
                        props = props.Where(p =>
                                p.PropertyName == "type" || p.PropertyName == "selectedLUT" ||
                                p.PropertyName == "lutStatus")
                            .ToList();
                        break;
                    case "sharpen-level":
                        props = props.Where(p => p.PropertyName == "type" || p.PropertyName == "sharpenLevel")
                            .ToList();
                        break;
                    // For "record-format", type and the five record* fields survive, matching what
                    // SendRecordFormatCommand fills.
                    case "record-format":
                        props = props.Where(p =>
                                p.PropertyName == "type" || p.PropertyName == "recordFrameRate" ||
                                p.PropertyName == "recordSensorFrameRate" ||
                                p.PropertyName == "recordFrameWidth" ||
                                p.PropertyName == "recordFrameHeight" ||
                                p.PropertyName == "recordFlags")
                            .ToList();
                        break;
                    case "shutter-angle":
                        props = props.Where(p => p.PropertyName == "type" || p.PropertyName == "shutterAngleValue")
                            .ToList();
                        break;
                    case "auto-exposure":
                        props = props.Where(p => p.PropertyName == "type" || p.PropertyName == "autoExposureValue")
                            .ToList();
                        break;
                    case "video-mode":
                        props = props.Where(p =>
                                p.PropertyName == "type" || p.PropertyName == "frameRate" ||
                                p.PropertyName == "mRate" || p.PropertyName == "dimensions" ||
                                p.PropertyName == "interlaced")
                            .ToList();
                        break;
                    case "white-balance":
                        props = props.Where(p =>
                                p.PropertyName == "type" || p.PropertyName == "colorTemperature" ||
                                p.PropertyName == "tint")
                            .ToList();
                        break;
                    case "shutter-speed":
                        props = props.Where(p => p.PropertyName == "type" || p.PropertyName == "shutterSpeedValue")
                            .ToList();
                        break;
                    case "set-transportmode":
                        props = props.Where(p =>
                                p.PropertyName == "type" || p.PropertyName == "transportModeValue" ||
                                p.PropertyName == "transportSpeedValue" || p.PropertyName == "transportFlagsValue" ||
                                p.PropertyName == "slot1StorageValue" || p.PropertyName == "slot2StorageValue")
                            .ToList();
                        break;
                    case "set-codec":
                        props = props.Where(p => p.PropertyName == "type" || p.PropertyName == "basicCodecValue" ||
                                                 p.PropertyName == "codeVariantValue")
                            .ToList();
                        break;
                }

                // A typeString with no matching case falls through unchanged, so the message
                // carries every SocketCmd member, deviceInfo included.
                return props;
            }
        }

        /// <summary>
        /// One flat shape for every command in both directions. The type field decides which other
        /// members matter, and unused members keep their defaults.
        /// </summary>
        public class SocketCmd
        {
            /// <summary>
            /// A public field, not a property. Json.NET still serializes it by default, so get-info
            /// replies include it, while every resolver filter drops it.
            /// </summary>
            public BlackMagicCameraDeviceInfo deviceInfo;

            /// <summary>
            /// Picks the action: routeCommand checks it for "get-info", and DynamicContractResolver
            /// uses it as the filter key. Receivers of commandArrived also dispatch on it.
            /// </summary>
            public string type { get; set; }

            /// <summary>
            /// The members below are the possible command and status values. Any member missing
            /// from incoming JSON keeps its default, 0, false or null, so a receiver cannot tell a
            /// sent zero from an absent field.
            /// </summary>
            public float manualFocus { get; set; }
            public bool isRelativeFocus { get; set; }
            public short apertureFStop { get; set; }
            public float apertureNormalised { get; set; }
            public float apertureOrdinal { get; set; }
            public short absoluteZoomMM { get; set; }
            public float absoluteZoomNormalised { get; set; }
            public float continuousZoomSpeed { get; set; }
            public int frameRate { get; set; }
            public int mRate { get; set; }
            public int dimensions { get; set; }
            public int interlaced { get; set; }
            public short colorTemperature { get; set; }
            public short tint { get; set; }
            public int rangeMode { get; set; }
            public int sharpenLevel { get; set; }
            public short recordFrameRate { get; set; }
            public short recordSensorFrameRate { get; set; }
            public short recordFrameWidth { get; set; }
            public short recordFrameHeight { get; set; }
            public short recordFlags { get; set; }
            public uint isoValue { get; set; }
            public int shutterSpeedValue { get; set; }
            public int shutterAngleValue { get; set; }
            public int exposureUSValue { get; set; }
            public short exposureOrdinalValue { get; set; }
            public byte autoExposureValue { get; set; }
            public byte selectedLUT { get; set; }
            public byte lutStatus { get; set; }
            public float micLevelValue { get; set; }
            public float headphoneLevelValue { get; set; }
            public float headphoneMixValue { get; set; }
            public float speakerLevelValue { get; set; }
            public byte inputTypeValue { get; set; }
            public float inputLevelCh0Value { get; set; }
            public float inputLevelCh1Value { get; set; }
            public byte phantomPowerValue { get; set; }
            public float brightnessValue { get; set; }
            public short exposureFocusValue { get; set; }
            public float zebraLevelValue { get; set; }
            public float peakingLevelValue { get; set; }
            public byte colorbarEnableValue { get; set; }
            public byte focusAssistMethod { get; set; }
            public byte focusLineColor { get; set; }
            public byte returnFeedEnableValue { get; set; }
            public byte frameGuidesStyle3xValue { get; set; }
            public float frameGuidesOpacity3xValue { get; set; }
            public byte frameGuidesStyle4xValue { get; set; }
            public byte frameGuideOpacity4xValue { get; set; }
            public byte safeAreaPercentageValue { get; set; }
            public byte gridStyleValue { get; set; }
            public float tallyBrightnessValue { get; set; }
            public float frontTallyBrightnessValue { get; set; }
            public float rearTallyBrightnessValue { get; set; }
            public string rtcDateValue { get; set; }
            public string rtcTimeValue { get; set; }
            public string systemLanguageValue { get; set; }
            public int timeZoneValue { get; set; }
            public float liftAdjustRedValue { get; set; }
            public float liftAdjustGreenValue { get; set; }
            public float liftAdjustBlueValue { get; set; }
            public float liftAdjustLumaValue { get; set; }
            public float gammaAdjustRedValue { get; set; }
            public float gammaAdjustGreenValue { get; set; }
            public float gammaAdjustBlueValue { get; set; }
            public float gammaAdjustLumaValue { get; set; }
            public float gainAdjustRedValue { get; set; }
            public float gainAdjustGreenValue { get; set; }
            public float gainAdjustBlueValue { get; set; }
            public float gainAdjustLumaValue { get; set; }
            public float offsetAdjustRedValue { get; set; }
            public float offsetAdjustGreenValue { get; set; }
            public float offsetAdjustBlueValue { get; set; }
            public float offsetAdjustLumaValue { get; set; }
            public float contrastAdjustPivotValue { get; set; }
            public float contrastAdjustValue { get; set; }
            public float lumaMixValue { get; set; }
            public float hueColorAdjustValue { get; set; }
            public float satColorAdjustValue { get; set; }
            public byte basicCodecValue { get; set; }
            public byte codeVariantValue { get; set; }
            public byte transportModeValue { get; set; }
            public byte transportSpeedValue { get; set; }
            public byte transportFlagsValue { get; set; }
            public byte slot1StorageValue { get; set; }
            public byte slot2StorageValue { get; set; }
            public float panVelocityValue { get; set; }
            public float tiltVelocityValue { get; set; }
            public byte presetCommandValue { get; set; }
            public byte presetSlotValue { get; set; }
            public string cameraStatusMessage { get; set; }
            public string transportMode { get; set; }
            public string remainingTimeString { get; set; }
        }
    }
}
