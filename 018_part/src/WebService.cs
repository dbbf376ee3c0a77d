/*
 * Exposes one shared WCF service object that forwards host commands for call setup, SDP and ICE
 * exchange, TURN/STUN settings and statistics to native functions on DLL. Strings go out as ANSI
 * copies, and text results are read back from fixed-size unmanaged buffers. Most commands also
 * queue a line for an optional log file. A watcher started by SetHostId ends this process when the
 * host process disappears. SinkToNDIMP4 starts a recording pipeline: two threads relay video and
 * audio from MFormats senders named after this process id to an NDI sender, while a worker selects
 * the matching NDI source and configures an MP4 writer. Once a registry flag turns on, the worker
 * writes frames until the flag turns off or exiting is set, then kills the process.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MFORMATSLib;
using NewTek;
using System.ServiceModel;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using System.IO;
using Microsoft.Win32;

namespace peer
{
    /// <summary>
    /// Single instance with Multiple concurrency means every client call reaches this same object
    /// on its own thread, so all fields below are shared between concurrent calls.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]

    public class WebService : IWebService
    {
        /// <summary>
        /// Process id of the host to follow; a value of zero or less makes the watcher idle without
        /// exiting.
        /// </summary>
        public int HostPid;
        private Thread recworker;
        /// <summary>
        /// Stores the host id and starts a background watcher thread; each call starts one more
        /// watcher.
        /// </summary>
        public void SetHostId(int id, int channel)
        {
            this.HostPid = id;
            Thread t1 = new Thread(new ThreadStart(ExitWithHost));
            t1.IsBackground = true;
            t1.Start();
        }
        /// <summary>
        /// Polls once per second. Process.GetProcessById throws ArgumentException when no process
        /// has that id, and that case exits this process with code 0. Any other exception is
        /// ignored and polling continues.
        /// </summary>
        private void ExitWithHost()
        {
            while (true)
            {
                if (this.HostPid > 0)
                {
                    try
                    {
                        // Only the throw matters here; the returned Process object is not used.
                        Process p = Process.GetProcessById(this.HostPid);
                    }
                    catch (ArgumentException e)
                    {
                        // Environment.Exit does not return, so the following break is never
                        // reached.
                        Environment.Exit(0);
                        break;
                    }
                    catch (Exception e)
                    {
                    }
                }
                Thread.Sleep(1000);
            }
        }
        public int channel = 1;
        public string logfile = "";
        public string logsubdir = "";
        public bool firstlog = true;

        /// <summary>
        /// When false, LogToFile writes nothing, so logfile may stay empty.
        /// </summary>
        public bool logging = false;
        /// <summary>
        /// Runs on pool threads through Task.Run, so lines from separate calls may land in a
        /// different order than the calls were made. Any file error is swallowed, so logging can
        /// never break a command.
        /// </summary>
        private void LogToFile(string line)
        {

            if (this.logging)
            {
                // The first logged line after start recreates the file with WriteAllText, dropping
                // lines from an earlier run; later lines go through AppendAllText.
                if (firstlog)
                {
                    firstlog = false;
                    try
                    {
                        System.IO.File.WriteAllText(this.logfile, line + "\r\n");
                    }
                    catch
                    {
                    }
                }
                try
                {
                    System.IO.File.AppendAllText(this.logfile, line + "\r\n");
                }
                catch
                {
                }
            }
        }
        public bool exiting = false;
        /// <summary>
        /// Pattern shared by the command wrappers: the log line is queued on a pool thread and the
        /// native call runs right away on the caller's thread, so a slow log file never delays the
        /// DLL.
        /// </summary>
        public void Call()
        {
            Task.Run(() =>
            {
                LogToFile("Call");
            });
            DLL.Call();
        }
        public void JanusCall(string streamname)
        {
            Task.Run(() =>
            {
                LogToFile("JanusCall");
            });
            // StringToCoTaskMemAnsi hands the native side an ANSI copy in COM task memory, so
            // characters outside the ANSI code page do not survive the trip.
            DLL.JanusCall(Marshal.StringToCoTaskMemAnsi(streamname));
        }
        public void JanusCall2()
        {
            Task.Run(() =>
            {
                LogToFile("JanusCall");
            });
            DLL.JanusCall2();
        }
        public void JanusAudioCall()
        {
            Task.Run(() =>
            {
                LogToFile("JanusAudioCall");
            });
            DLL.JanusAudioCall();
        }

        public void ConnectToAnyPeer()
        {
            DLL.ConnectToAnyPeer();
        }
        public void Debug(int channel, int level, int logtofile)
        {
            DLL.Debug(channel, level, logtofile);
        }
        public void DebugSend(int channel, int level, int logtofile)
        {
            DLL.DebugSend(channel, level, logtofile);
        }
        public void DebugReceive(int channel, int subchannel, int level, int logtofile)
        {
            DLL.DebugReceive(channel, subchannel, level, logtofile);
        }
        public void EndCall()
        {
            Task.Run(() =>
            {
                LogToFile("EndCall");
            });
            DLL.EndCall();
        }
        public void JanusEndRecvCall(string streamname)
        {
            Task.Run(() =>
            {
                LogToFile("JanusEndRecvCall");
            });
            DLL.JanusEndRecvCall(Marshal.StringToCoTaskMemAnsi(streamname));
        }
        public void JanusEndRecvCall2()
        {
            Task.Run(() =>
            {
                LogToFile("JanusEndRecvCall");
            });
            DLL.JanusEndRecvCall2();
        }
        public int GetCurrentDelay()
        {
            return DLL.GetCurrentDelay();
        }
        /// <summary>
        /// Allocates a 20000-byte unmanaged buffer and passes its size so the native side knows the
        /// limit. The buffer is then read as a NUL-terminated ANSI string.
        /// </summary>
        public string GetStats()
        {
            var size = 20000;
            IntPtr unmanagedPointer = Marshal.AllocCoTaskMem(size);
            try
            {
                DLL.GetStats(unmanagedPointer, size);
                String stats = Marshal.PtrToStringAnsi(unmanagedPointer);
                Marshal.FreeCoTaskMem(unmanagedPointer);
                return stats;
            }
            catch (Exception e)
            {
            }
            // Reached only when the native call or the string read throws. The buffer is freed
            // here instead, and an empty string stands for failure.
            Marshal.FreeCoTaskMem(unmanagedPointer);
            return "";
        }
        public string GetJanusStats(string streamname)
        {
            var size = 20000;
            IntPtr unmanagedPointer = Marshal.AllocCoTaskMem(size);
            try
            {
                String stats = "";
                DLL.GetJanusStats(unmanagedPointer, size);
                stats = Marshal.PtrToStringAnsi(unmanagedPointer);
                Marshal.FreeCoTaskMem(unmanagedPointer);
                return stats;
            }
            catch (Exception e)
            {
            }
            Marshal.FreeCoTaskMem(unmanagedPointer);
            return "";
        }
        public void Initialize()
        {
            DLL.Initialize();
        }
        public bool IsInACall()
        {
            return DLL.IsInACall();
        }
        public void Login()
        {
            DLL.Login();
        }
        public void PropSet(string prop, string propval)
        {
            DLL.PropSet(Marshal.StringToCoTaskMemAnsi(prop), Marshal.StringToCoTaskMemAnsi(propval));
            Task.Run(() =>
            {
                LogToFile(string.Format("Propset({0}, {1})", prop, propval));
            });
        }
        public void SendOffer()
        {
            DLL.SendOffer();
            Task.Run(() =>
            {
                LogToFile("SendOffer");
            });
        }
        public void SetOfferedSDP(string sdp)
        {
            Task.Run(() =>
            {
                LogToFile("SetOfferedSDP: " + sdp);
            });
            DLL.SetOfferedSDP(Marshal.StringToCoTaskMemAnsi(sdp));
        }
        public void SetJanusOfferedSDP(string streamname, string sdp)
        {
            Task.Run(() =>
            {
                LogToFile("SetJanusOfferedSDP: " + sdp);
            });
            try
            {
                DLL.SetJanusOfferedSDP(Marshal.StringToCoTaskMemAnsi(streamname), Marshal.StringToCoTaskMemAnsi(sdp));
            }
            catch
            {
            }
        }
        public void SetJanusOfferedSDP2(string sdp)
        {
            Task.Run(() =>
            {
                LogToFile("SetJanusOfferedSDP: " + sdp);
            });
            try
            {
                DLL.SetJanusOfferedSDP2(Marshal.StringToCoTaskMemAnsi(sdp));
            }
            catch
            {
            }
        }
        public void SetReceiveBuffer(int buffer)
        {
            DLL.SetReceiveBuffer(buffer);
        }
        public void SetupIPCComms()
        {
            DLL.SetupIPCComms();
        }

        /// <summary>
        /// Allocates a 4096-byte text buffer and a 4-byte slot for an int event code. Both are read
        /// and freed before building the DLLMessage, so the caller gets only managed copies.
        /// </summary>
        public DLLMessage GetMessageForHost()
        {
            var size = 4096;
            IntPtr unmanagedPointer = Marshal.AllocCoTaskMem(size);
            IntPtr unmanagedEventCodePointer = Marshal.AllocCoTaskMem(4);

            int result = DLL.GetMessageForHost(unmanagedPointer, size, unmanagedEventCodePointer);
            // The 4-byte slot is read back as a 32-bit int, which is why exactly 4 bytes were
            // allocated.
            int _event = (int)Marshal.PtrToStructure(unmanagedEventCodePointer, typeof(int));
            string message = Marshal.PtrToStringAnsi(unmanagedPointer);
            Marshal.FreeCoTaskMem(unmanagedPointer);
            Marshal.FreeCoTaskMem(unmanagedEventCodePointer);
            DLLMessage result2 = new DLLMessage();
            result2.EventCode = _event;
            result2.Message = message;
            // Only event codes of zero or above are logged; negative codes are still returned to
            // the caller.
            if (_event > -1)
            {
                Task.Run(() =>
                {
                    LogToFile("GetMessageForHost: " + message);
                });
            }
            return result2;
        }

        public void AddIceCandidate(string candidate)
        {
            Task.Run(() =>
            {
                LogToFile("AddIceCandidate: " + candidate);
            });
            DLL.AddIceCandidate(Marshal.StringToCoTaskMemAnsi(candidate));
        }

        public void SetUpdatedLocalSDP(string sdp)
        {
            Task.Run(() =>
            {
                LogToFile("SetUpdatedLocalSDP: " + sdp);
            });
            DLL.SetUpdatedLocalSDP(Marshal.StringToCoTaskMemAnsi(sdp));
        }

        public void SetUpdatedJanusLocalSDP(string streamname, string sdp)
        {
            Task.Run(() =>
            {
                LogToFile("SetUpdatedJanusLocalSDP: " + sdp);
            });
            DLL.SetUpdatedJanusLocalSDP(Marshal.StringToCoTaskMemAnsi(streamname), Marshal.StringToCoTaskMemAnsi(sdp));
        }
        public void SetUpdatedJanusLocalSDP2(string sdp)
        {
            Task.Run(() =>
            {
                LogToFile("SetUpdatedJanusLocalSDP: " + sdp);
            });
            DLL.SetUpdatedJanusLocalSDP2(Marshal.StringToCoTaskMemAnsi(sdp));
        }
        public int GetCallDuration()
        {
            return DLL.GetCallDuration();
        }

        public void SetTURNCredentials(string url, string user, string pass)
        {
            Task.Run(() =>
            {
                // The password is masked with asterisks in the log line; only url and user appear
                // in plain text.
                LogToFile("SetTURNCredentials(" + url + ", " + user + ", **********)");
            });
            DLL.SetTURNCredentials(Marshal.StringToCoTaskMemAnsi(url), Marshal.StringToCoTaskMemAnsi(user), Marshal.StringToCoTaskMemAnsi(pass));
        }

        public void ClearAndSetTURNCredentials(string url, string user, string pass)
        {
            Task.Run(() =>
            {
                LogToFile("ClearAndSetTURNCredentials(" + url + ", " + user + ", **********)");
            });
            DLL.ClearAndSetTURNCredentials(Marshal.StringToCoTaskMemAnsi(url), Marshal.StringToCoTaskMemAnsi(user), Marshal.StringToCoTaskMemAnsi(pass));
        }

        public void SetSTUNServer(string url)
        {
            Task.Run(() =>
            {
                LogToFile("SetSTUNServer(" + url + ")");
            });
            DLL.SetSTUNServer(Marshal.StringToCoTaskMemAnsi(url));
        }
        /// <summary>
        /// The SDP and ICE getters share one shape: a 10000-byte buffer with no size passed to DLL,
        /// a NUL-terminated ANSI read, and an empty string if anything throws.
        /// </summary>
        public string GetOfferSDP()
        {
            IntPtr sdp = Marshal.AllocCoTaskMem(10000);
            try
            {
                DLL.GetOfferSDP(sdp);
                String offer = Marshal.PtrToStringAnsi(sdp);
                Marshal.FreeCoTaskMem(sdp);
                return offer;
            }
            catch (Exception e)
            {
            }
            Marshal.FreeCoTaskMem(sdp);
            return "";
        }
        public string GetJanusOfferSDP(string streamname)
        {
            IntPtr sdp = Marshal.AllocCoTaskMem(10000);
            try
            {
                DLL.GetJanusOfferSDP(Marshal.StringToCoTaskMemAnsi(streamname), sdp);
                String offer = Marshal.PtrToStringAnsi(sdp);
                Marshal.FreeCoTaskMem(sdp);
                return offer;
            }
            catch (Exception e)
            {
            }
            Marshal.FreeCoTaskMem(sdp);
            return "";
        }
        public string GetJanusOfferSDP2()
        {
            IntPtr sdp = Marshal.AllocCoTaskMem(10000);
            try
            {
                DLL.GetJanusOfferSDP2(sdp);
                String offer = Marshal.PtrToStringAnsi(sdp);
                Marshal.FreeCoTaskMem(sdp);
                return offer;
            }
            catch (Exception e)
            {
            }
            Marshal.FreeCoTaskMem(sdp);
            return "";
        }

        public string GetIceCandidate(int index)
        {
            IntPtr cand = Marshal.AllocCoTaskMem(10000);
            try
            {
                DLL.GetIceCandidate(cand, index);
                String candidate = Marshal.PtrToStringAnsi(cand);
                Marshal.FreeCoTaskMem(cand);
                return candidate;
            }
            catch (Exception e)
            {
            }
            Marshal.FreeCoTaskMem(cand);
            return "";
        }

        public string GetJanusIceCandidate(string streamname, int index)
        {
            IntPtr cand = Marshal.AllocCoTaskMem(10000);
            try
            {
                DLL.GetJanusIceCandidate(Marshal.StringToCoTaskMemAnsi(streamname), cand, index);
                String candidate = Marshal.PtrToStringAnsi(cand);
                Marshal.FreeCoTaskMem(cand);
                return candidate;
            }
            catch (Exception e)
            {
            }
            Marshal.FreeCoTaskMem(cand);
            return "";
        }
        public string GetJanusIceCandidate2(int index)
        {
            IntPtr cand = Marshal.AllocCoTaskMem(10000);
            try
            {
                DLL.GetJanusIceCandidate2(cand, index);
                String candidate = Marshal.PtrToStringAnsi(cand);
                Marshal.FreeCoTaskMem(cand);
                return candidate;
            }
            catch (Exception e)
            {
            }
            Marshal.FreeCoTaskMem(cand);
            return "";
        }

        public string GetAnswerSDP()
        {
            IntPtr sdp = Marshal.AllocCoTaskMem(10000);
            try
            {
                DLL.GetAnswerSDP(sdp);
                String offer = Marshal.PtrToStringAnsi(sdp);
                Marshal.FreeCoTaskMem(sdp);
                return offer;
            }
            catch (Exception e)
            {
            }
            Marshal.FreeCoTaskMem(sdp);
            return "";
        }
        public string GetJanusAnswerSDP(string streamname)
        {
            IntPtr sdp = Marshal.AllocCoTaskMem(10000);
            try
            {
                DLL.GetJanusAnswerSDP(Marshal.StringToCoTaskMemAnsi(streamname), sdp);
                String answer = Marshal.PtrToStringAnsi(sdp);
                Marshal.FreeCoTaskMem(sdp);
                return answer;
            }
            catch (Exception e)
            {
            }
            Marshal.FreeCoTaskMem(sdp);
            return "";
        }
        public string GetJanusAnswerSDP2()
        {
            IntPtr sdp = Marshal.AllocCoTaskMem(10000);
            try
            {
                DLL.GetJanusAnswerSDP2(sdp);
                String answer = Marshal.PtrToStringAnsi(sdp);
                Marshal.FreeCoTaskMem(sdp);
                return answer;
            }
            catch (Exception e)
            {
            }
            Marshal.FreeCoTaskMem(sdp);
            return "";
        }
        public int GetPacketLoss()
        {
            return DLL.GetPacketLoss();
        }
        public int GetPacketCount()
        {
            return DLL.GetPacketCount();
        }
        public long GetAudioPacketsReceived()
        {
            return DLL.GetAudioPacketsReceived();
        }
        public long GetVideoFramesReceived()
        {
            return DLL.GetVideoFramesReceived();
        }
        /// <summary>
        /// Returns this peer's own process id. RecordWorker looks for senders whose names start
        /// with this same id, so a host can use it to name the matching outputs.
        /// </summary>
        public int GetPeerPid()
        {
            return Process.GetCurrentProcess().Id;
        }
        /// <summary>
        /// Blocks the caller until the record worker thread ends; the worker ends itself by killing
        /// the process, so this returns only if the worker leaves some other way. Returns at once
        /// when no recording was started.
        /// </summary>
        public void ExitInternal()
        {
            if (recworker != null)
            {
                recworker.Join();
            }
        }
        /// <summary>
        /// Setting exiting makes every recording loop stop. If a recorder is running, it closes the
        /// writer and kills the process itself. Otherwise a helper thread kills the process after
        /// 100 ms, which lets this call return to the client first.
        /// </summary>
        public void ExitPeer()
        {
            this.exiting = true;
            if (recworker == null)
            {
                Thread _th = new Thread(() =>
                {
                    Thread.Sleep(100);
                    try
                    {
                        Process.GetCurrentProcess().Kill();
                    }
                    catch
                    {
                    }

                });
                _th.Start();
            }
        }
        /// <summary>
        /// Recording state shared between SinkToNDIMP4, the registry watcher and RecordWorker. The
        /// default record folder sits under the user's Videos folder.
        /// </summary>
        private string ndi_streamname = "";
        private string record_path = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos) + "\\Studio";

        public eMVideoFormat videoFormat = eMVideoFormat.MFVideoFormat_1080p30_AAC;

        /// <summary>
        /// Set and cleared only by the registry watcher thread. RecordWorker waits for it to turn
        /// true, then stops writing when it turns false.
        /// </summary>
        private bool start_record = false;

        /// <summary>
        /// The first call starts RecordWorker and the registry watcher. Later calls only overwrite
        /// the stream name, path and format fields, which the running worker may already have used.
        /// A null recordpath keeps the current folder.
        /// </summary>
        public void SinkToNDIMP4(string streamname, string recordpath, eMVideoFormat format)
        {
            ndi_streamname = streamname;
            if (recordpath != null)
            {
                record_path = recordpath;
            }
            videoFormat = format;
            if (recworker == null)
            {
                recworker = new Thread(RecordWorker);
                recworker.IsBackground = true;
                recworker.Start();
                // Registry watcher. It polls every 50 ms until the per-user JanusRecord value
                // reads true, then every second until it reads false, and then the thread ends.
                // Recording cannot be restarted within the same process.
                new Thread(() => {
                    while (!start_record)
                    {
                        try
                        {
                            // Registry.GetValue returns the "false" default when the value is
                            // missing and null when the key is missing; Convert.ToBoolean(null)
                            // gives false. Text that is not a boolean throws and is ignored for
                            // that poll.
                            if (Convert.ToBoolean(Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Veltefen\Studio", "JanusRecord", "false")))
                            {
                                start_record = true;
                            }
                        }
                        catch
                        {
                        }
                        Thread.Sleep(50);
                    }
                    while (start_record)
                    {
                        try
                        {
                            if (!Convert.ToBoolean(Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Veltefen\Studio", "JanusRecord", "false")))
                            {
                                start_record = false;
                            }
                        }
                        catch
                        {
                        }
                        Thread.Sleep(1000);
                    }
                }).Start();
            }
        }

        /// <summary>
        /// The writer and live source are created by InitWriter and InitNDIReceiver on the worker
        /// thread. The two readers are static, so they are shared by every instance, though the
        /// service runs as a single instance.
        /// </summary>
        MFWriterClass m_objWriter = null;
        MFLiveClass NDISource = null;
        public static MFReaderClass m_objReaderAOutput = null;
        public static MFReaderClass m_objReaderVOutput = null;
        public bool debug = true;

        /// <summary>
        /// Order matters here. The relay threads start first, so NDI output of this process's own
        /// streams begins at once. InitNDIReceiver then blocks until the matching NDI source is
        /// selected, and InitWriter opens the MP4 file. Frames are written only while start_record
        /// is true. When writing stops, the writer is closed and the process is killed, so stopping
        /// a recording also ends this peer.
        /// </summary>
        private void RecordWorker()
        {
            MFFrame vid = null;
            bool comm_voutput_found = false;
            bool comm_aoutput_found = false;
            bool first_frame = true;
            m_objReaderAOutput = new MFReaderClass();
            m_objReaderVOutput = new MFReaderClass();
            // NDI sender named after the stream; both relay threads send through this one object.
            NewTek.NDI.Sender NDIRenderer = new NewTek.NDI.Sender(ndi_streamname, true, false, null, null);

            if (debug)
            {
                File.WriteAllText(string.Format("C:\\ProgramData\\Veltefen\\Studio\\{0}_record.txt", ndi_streamname), "");
            }

            // Video relay thread. It scans senders every 100 ms until it finds one whose name
            // starts with "<this pid>_VOut" and opens it, then pulls frames until exiting is set.
            new Thread(() =>
            {
                M_VID_PROPS vidProps = new M_VID_PROPS();
                M_AUD_PROPS audProps = new M_AUD_PROPS();

                MFFrame vidFrame = null;
                MF_FRAME_INFO vInfo = new MF_FRAME_INFO();
                short _vFormatBitsPerSample = 16;
                short _vFormatChannels = 9;
                int _fpsNumerator = 1;
                int _fpsDenominator = 1;
                string readerName = "";
                int readerCount = 0;
                while (!comm_voutput_found && !exiting)
                {
                    try
                    {
                        m_objReaderVOutput.SendersGetCount(out readerCount);
                        for (int i = 0; i < readerCount; i++)
                        {
                            m_objReaderVOutput.SendersGetByIndex(i, out readerName, out vidProps, out audProps);
                            // Prefix match on the current process id. For example, with pid 4120 a
                            // sender named "4120_VOut" or "4120_VOut_1" matches, but "41200_VOut"
                            // does not.
                            if (readerName.StartsWith(string.Format("{0}_VOut", Process.GetCurrentProcess().Id)))
                            {
                                Console.WriteLine(readerName);
                                try
                                {
                                    // A failed open is ignored and the scan moves on to the next
                                    // sender or the next pass.
                                    m_objReaderVOutput.ReaderOpen("mp://" + readerName, "");
                                    comm_voutput_found = true;
                                    break;
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    catch { }
                    if (comm_voutput_found) break;
                    Thread.Sleep(100);
                }
                // Frame errors are swallowed so one bad frame does not end the relay. The loop has
                // no sleep, so its pace comes from SourceFrameConvertedGet with a -1 timeout.
                while (!exiting)
                {
                    try
                    {
                        M_AV_PROPS avProps = new M_AV_PROPS();
                        // Requests frames in the format stored in videoProps, forced to UYVY
                        // because the NDI frame below is built as FourCC UYVY.
                        avProps.vidProps = videoProps;
                        avProps.vidProps.fccType = eMFCC.MF_FOURCC_UYVY;
                        m_objReaderVOutput.SourceFrameConvertedGet(ref avProps, -1, out vidFrame, "");
                        if (vidFrame != null)
                        {
                            vidFrame.MFAllGet(out vInfo);
                            // Frames with no positive rate are skipped, because ConvertFrameRate
                            // needs a real rate.
                            if (vInfo.avProps.vidProps.dblRate > 0)
                            {
                                ConvertFrameRate(vInfo.avProps.vidProps.dblRate, out _fpsNumerator, out _fpsDenominator);
                                // The frame wraps the reader's own pixel memory through lpVideo,
                                // with no copy, and uses the reader's row stride. The float
                                // argument is 16 / 9, about 1.778. Progressive input maps to
                                // progressive; every other interlace value is sent as interleaved.
                                var videoFrame = new NewTek.NDI.VideoFrame(new IntPtr(vInfo.lpVideo), vInfo.avProps.vidProps.nWidth, vInfo.avProps.vidProps.nHeight, vInfo.avProps.vidProps.nRowBytes, NewTek.NDIlib.FourCC_type_e.FourCC_type_UYVY, (float)_vFormatBitsPerSample / (float)_vFormatChannels, _fpsNumerator, _fpsDenominator, vInfo.avProps.vidProps.eInterlace == eMInterlace.MFInterlace_Progressive ? NewTek.NDIlib.frame_format_type_e.frame_format_type_progressive : NewTek.NDIlib.frame_format_type_e.frame_format_type_interleaved);
                                videoFrame.TimeStamp = vInfo.mTime.rtStartTime;
                                NDIRenderer.Send(videoFrame);
                                videoFrame.Dispose();
                            }
                            // Releasing each COM frame right away keeps the reader from holding
                            // frames until garbage collection.
                            Marshal.ReleaseComObject(vidFrame);
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }
            }).Start();
            // Audio relay thread. It finds and opens the "<this pid>_AOut" sender the same way as
            // the video thread, then forwards audio frames to the same NDI sender.
            new Thread(() =>
            {
                M_VID_PROPS vidProps = new M_VID_PROPS();
                M_AUD_PROPS audProps = new M_AUD_PROPS();

                M_AV_PROPS avAItemProps = new M_AV_PROPS();
                MF_FRAME_INFO aInfo = new MF_FRAME_INFO();
                MFFrame aud = null;

                string readerName = "";
                int readerCount = 0;
                while (!comm_aoutput_found && !exiting)
                {
                    try
                    {
                        m_objReaderAOutput.SendersGetCount(out readerCount);
                        for (int i = 0; i < readerCount; i++)
                        {
                            m_objReaderAOutput.SendersGetByIndex(i, out readerName, out vidProps, out audProps);
                            if (readerName.StartsWith(string.Format("{0}_AOut", System.Diagnostics.Process.GetCurrentProcess().Id)))
                            {
                                Console.WriteLine(readerName);
                                try
                                {
                                    m_objReaderAOutput.ReaderOpen("mp://" + readerName, "");
                                    comm_aoutput_found = true;
                                    break;
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    catch { }
                    if (comm_aoutput_found) break;
                    Thread.Sleep(100);
                }
                while (!exiting)
                {
                    try
                    {
                        m_objReaderAOutput.SourceFrameGet(-1, out aud, "");
                        if (aud != null)
                        {
                            aud.MFAVPropsSet(ref avAItemProps, "0,1");
                            aud.MFAllGet(out aInfo);
                            // Frames with zero channels carry no audio and are skipped.
                            if (aInfo.avProps.audProps.nChannels > 0)
                            {

                                // The fourth argument is bytes per sample across all channels; for
                                // example, 16-bit stereo gives 16 / 8 * 2 = 4.
                                var audioFrame = new NewTek.NDI.AudioFrame(new IntPtr(aInfo.lpAudio), aInfo.avProps.audProps.nSamplesPerSec, aInfo.avProps.audProps.nChannels, aInfo.avProps.audProps.nBitsPerSample / 8 * aInfo.avProps.audProps.nChannels, aInfo.lAudioSamples);

                                NDIRenderer.Send(audioFrame);
                                audioFrame.Dispose();
                            }

                            Marshal.ReleaseComObject(aud);
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }
            }).Start();

            // Blocks until a line-in source matching ndi_streamname is selected or exiting is set.
            InitNDIReceiver();

            InitWriter();

            // Polls every 10 ms for the registry flag, since start_record is only changed by the
            // watcher thread.
            while (!start_record)
            {
                if (exiting) break;
                Thread.Sleep(10);
            }


            // If exiting was set while waiting, the process is killed here and no file is written.
            if (exiting)
            {
                try
                {
                    Process.GetCurrentProcess().Kill();
                }
                catch
                {
                }
            }

            if (debug)
            {
                File.AppendAllText(string.Format("C:\\ProgramData\\Veltefen\\Studio\\{0}_record.txt", ndi_streamname), DateTime.Now.ToLongTimeString() + ": (" + videoFormat.ToString() + ") Recording Enabled" + Environment.NewLine);
            }
            // Main write loop. It pulls frames from the NDI source with a -1 timeout and hands
            // each one to the MP4 writer until exiting is set or start_record turns false.
            while (!exiting && start_record)
            {
                try
                {
                    NDISource.SourceFrameGet(-1, out vid, "");
                    if (vid != null)
                    {
                        // Checked again because start_record can turn false while SourceFrameGet
                        // is waiting; a frame that arrives after that is released without being
                        // written.
                        if (start_record)
                        {
                            if (first_frame)
                            {
                                first_frame = false;
                                if (debug)
                                {
                                    File.AppendAllText(string.Format("C:\\ProgramData\\Veltefen\\Studio\\{0}_record.txt", ndi_streamname), DateTime.Now.ToLongTimeString() + ": First Frame Recorded" + Environment.NewLine);
                                }
                            }
                            try
                            {
                                m_objWriter.ReceiverFramePut(vid, -1, "");
                            }
                            catch (Exception e)
                            {
                            }
                        }
                        // Each frame is released whether or not it was written.
                        Marshal.ReleaseComObject(vid);
                    }
                }
                catch
                {
                }
            }
            if (debug)
            {
                File.AppendAllText(string.Format("C:\\ProgramData\\Veltefen\\Studio\\{0}_record.txt", ndi_streamname), DateTime.Now.ToLongTimeString() + ": Recording Finished" + Environment.NewLine);
            }
            try
            {
                // Closing finalises the MP4 file; any error is ignored so the process still ends.
                m_objWriter.WriterClose(0);
            }
            catch
            {
            }
            // The one-second pause comes before the kill that ends the process.
            Thread.Sleep(1000);
            try
            {
                Process.GetCurrentProcess().Kill();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Turns a floating frame rate into a numerator and denominator. Exact integer rates give
        /// N/1, rates near N*1000/1001 give that fraction, and any other rate is scaled to a /10000
        /// fraction.
        /// </summary>
        public static void ConvertFrameRate(double dFrameRate, out int pnFrameRateExtN, out int pnFrameRateExtD)
        {
            try
            {
                // Rounds to the nearest integer; for example, 30.0 gives 30, and since |30 - 30.0|
                // < 0.0001 the result is 30/1.
                int nFrameRate = (int)(dFrameRate + 0.5);
                if (System.Math.Abs(nFrameRate - dFrameRate) < 0.0001)
                {
                    pnFrameRateExtN = nFrameRate;
                    pnFrameRateExtD = 1;
                    return;
                }
                else
                {
                    // For 29.97: 29.97 * 1.001 + 0.5 = 30.49997, truncated to 30. Then |30000 -
                    // 29999.97| = 0.03 < 10, giving 30000/1001.
                    nFrameRate = (int)(dFrameRate * 1.001 + 0.5);
                    if (System.Math.Abs(nFrameRate * 1000 - dFrameRate * 1001.0) < 10.0)
                    {
                        pnFrameRateExtN = nFrameRate * 1000;
                        pnFrameRateExtD = 1001;
                        return;
                    }
                    else
                    {
                        // For 12.5: the 1001 test fails (|13000 - 12512.5| = 487.5), so the result
                        // is 125000/10000.
                        pnFrameRateExtN = (int)(dFrameRate * 10000.0 + 0.5);
                        pnFrameRateExtD = 10000;
                    }
                }
            }
            catch (Exception)
            {
                // If anything throws, the fallback is 10000/10000, which is one frame per second.
                pnFrameRateExtN = 10000;
                pnFrameRateExtD = 10000;
            }
            return;
        }
        /// <summary>
        /// Set by InitNDIReceiver to the renderer format matching videoFormat. The video relay
        /// requests frames in this format, and InitWriter uses its rate.
        /// </summary>
        public M_VID_PROPS videoProps;
        /// <summary>
        /// Binds NDISource and a local MFRenderer to the first output device whose name contains
        /// "NDI". It then keeps trying to pick the line-in option for ndi_streamname, and finally
        /// copies the renderer's format matching videoFormat into videoProps.
        /// </summary>
        void InitNDIReceiver()
        {
            NDISource = new MFLiveClass();
            int nNDIOutputDeviceCount = 0; ;
            // If no device name contains "NDI", nothing is bound and the line-in search below
            // keeps retrying until exiting is set.
            NDISource.DeviceGetCount(eMFDeviceType.MFDevice_Output, out nNDIOutputDeviceCount);
            MFRenderer NDIRenderer;

            for (int i = 0; i < nNDIOutputDeviceCount; i++)
            {
                string sName = "";
                int dwID = 0;
                NDISource.DeviceGetByIndex(eMFDeviceType.MFDevice_Output, i, out sName, out dwID);
                if (sName.Contains("NDI"))
                {
                    NDISource.DeviceSet(eMFDeviceType.MFDevice_Output, i, "");
                    NDISource.PropsSet("ndi_auto_connect", "false");
                    NDISource.PropsSet("ndi_audio_16bit", "true");
                    break;
                }
            }
            NDIRenderer = new MFRenderer();
            nNDIOutputDeviceCount = 0; ;
            NDIRenderer.DeviceGetCount(eMFDeviceType.MFDevice_Output, out nNDIOutputDeviceCount);
            for (int i = 0; i < nNDIOutputDeviceCount; i++)
            {
                string sName = "";
                int dwID = 0;
                NDIRenderer.DeviceGetByIndex(eMFDeviceType.MFDevice_Output, i, out sName, out dwID);
                if (sName.Contains("NDI"))
                {
                    NDIRenderer.DeviceSet(eMFDeviceType.MFDevice_Output, i, "");
                    break;
                }
            }

            bool bFoundDevice = false;

            // Repeats until a source is selected and confirmed or exiting is set; a thrown
            // exception adds a 10 ms pause before the next try.
            do
            {
                try
                {
                    int nLen;
                    NDISource.PropsOptionGetCount("line-in", out nLen);

                    if (nLen > 0)
                    {

                        // Up to ten passes over the same option list; setting j to 100 after a
                        // confirmed selection ends this loop.
                        for (int j = 0; j < 10; j++)
                        {
                            if (nLen > 0)
                            {
                                for (int k = 0; k < nLen; ++k)
                                {
                                    String sType;
                                    String sOption;
                                    NDISource.PropsOptionGetByIndex("line-in", k, out sType, out sOption);
                                    // Only the text up to and including the last ')' is searched.
                                    // If an option has no ')', LastIndexOf gives -1, the Substring
                                    // has length 0, and only an empty stream name can match.
                                    if (sOption.Substring(0, sOption.LastIndexOf(')') + 1).Contains(string.Format("{0}", ndi_streamname)))
                                    {
                                        NDISource.PropsOptionSetByIndex("line-in", k);
                                        // Waits one second after selecting the option, then reads
                                        // back the current option and accepts it only if the index
                                        // is the one just chosen.
                                        Thread.Sleep(1000);
                                        int nOptionArrayIndex = -1;
                                        NDISource.PropsOptionGet("line-in", out nOptionArrayIndex, out sType, out sOption);
                                        if (k == nOptionArrayIndex)
                                        {
                                            j = 100;
                                            int nCount = 0;
                                            // The renderer is queried through its IMFFormat
                                            // interface to list video formats; the first format
                                            // whose eVideoFormat equals videoFormat wins.
                                            IMFFormat pMFFormat = (IMFFormat)NDIRenderer;
                                            pMFFormat.FormatVideoGetCount(eMFormatType.MFFormatType_Video, out nCount);
                                            for (int i = 0; i < nCount; i++)
                                            {

                                                M_VID_PROPS pVidProps;
                                                String pDecoder;
                                                pMFFormat.FormatVideoGetByIndex(eMFormatType.MFFormatType_Video, i, out pVidProps, out pDecoder);

                                                if (pVidProps.eVideoFormat == videoFormat)
                                                {
                                                    videoProps = pVidProps;
                                                    if(debug) File.AppendAllText(string.Format("C:\\ProgramData\\Veltefen\\Studio\\{0}_record.txt", ndi_streamname), "Found: " + videoProps.nWidth + "x" + videoProps.nHeight + "@" + videoProps.dblRate +"  (" + videoProps.eVideoFormat+ "/"+ videoProps.eInterlace +")" + Environment.NewLine);
                                                    break;
                                                }
                                            }
                                            // Marked found even if no format matched, in which
                                            // case videoProps keeps its earlier value.
                                            bFoundDevice = true;
                                            if (debug) File.AppendAllText(string.Format("C:\\ProgramData\\Veltefen\\Studio\\{0}_record.txt", ndi_streamname), DateTime.Now.ToLongTimeString() + ": NDI (" + videoFormat.ToString() + ") Ready" + Environment.NewLine);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    Thread.Sleep(10);
                }
            }
            while (!bFoundDevice && !exiting);
        }
        /// <summary>
        /// Returns the duration as HH:MM:SS and the output frame count, separated by a newline.
        /// Before InitWriter runs, it returns "00:00:00" and "0".
        /// </summary>
        public string GetRecordingStatus()
        {
            string duration = "00:00:00";
            string frames = "0";
            if (m_objWriter != null)
            {
                try
                {
                    m_objWriter.PropsGet("stat::video_len", out duration);
                    m_objWriter.PropsGet("stat::frames_out", out frames);
                    // For example, a video_len of "3725.4" truncates to 3725 seconds and is
                    // formatted as 01:02:05. If this parse throws, duration keeps the raw text
                    // read from the writer.
                    var s = Convert.ToDouble(duration);
                    TimeSpan time = new TimeSpan(0, 0, 0, (int)s);
                    duration = string.Format("{0}:{1}:{2}", time.Hours.ToString("D2"), time.Minutes.ToString("D2"), time.Seconds.ToString("D2"));
                }
                catch
                {
                }
            }
            return string.Format("{0}{1}{2}", duration, Environment.NewLine, frames);
        }
        /// <summary>
        /// Picks the first container named mp4, then the first video encoder named q264hw or n264,
        /// then the first aac audio encoder. It then sets the output file and encoder settings. If
        /// no mp4 container is listed, WriterSet is never called.
        /// </summary>
        private void InitWriter()
        {
            m_objWriter = new MFWriterClass();

            int nNumOptions = 0;
            m_objWriter.WriterOptionGetCount(eMFWriterOption.MFWriter_Container, out nNumOptions);
            string sValue, sPrivInfo;
            for (int i = 0; i < nNumOptions; i++)
            {
                m_objWriter.WriterOptionGetByIndex(eMFWriterOption.MFWriter_Container, i, out sValue, out sPrivInfo);
                if (sValue != null && (sValue.ToLower().Equals("mp4")))
                {
                    Console.WriteLine(sValue);
                    IMFProps pConfigWnd;
                    bool bNvidiaFound = false;

                    m_objWriter.WriterOptionSetByIndex(eMFWriterOption.MFWriter_Container, i, out pConfigWnd);
                    Marshal.ReleaseComObject(pConfigWnd);
                    m_objWriter.WriterOptionGetCount(eMFWriterOption.MFWriter_VideoCodecEnc, out nNumOptions);
                    for (int k = 0; k < nNumOptions; k++)
                    {
                        m_objWriter.WriterOptionGetByIndex(eMFWriterOption.MFWriter_VideoCodecEnc, k, out sValue, out sPrivInfo);
                        // n264 sets bNvidiaFound, which selects the nvidia settings template below
                        // instead of the quicksync one.
                        if (sValue != null && (sValue.ToLower().Equals("q264hw") || sValue.ToLower().Equals("n264")))
                        {
                            if (sValue.ToLower().Equals("n264"))
                            {
                                bNvidiaFound = true;
                            }
                            Console.WriteLine(sValue);
                            m_objWriter.WriterOptionSetByIndex(eMFWriterOption.MFWriter_VideoCodecEnc, k, out pConfigWnd);
                            Marshal.ReleaseComObject(pConfigWnd);
                            break;
                        }
                    }
                    m_objWriter.WriterOptionGetCount(eMFWriterOption.MFWriter_AudioCodecEnc, out nNumOptions);
                    for (int k = 0; k < nNumOptions; k++)
                    {
                        m_objWriter.WriterOptionGetByIndex(eMFWriterOption.MFWriter_AudioCodecEnc, k, out sValue, out sPrivInfo);
                        if (sValue != null && sValue.ToLower().Equals("aac"))
                        {
                            Console.WriteLine(sValue);
                            m_objWriter.WriterOptionSetByIndex(eMFWriterOption.MFWriter_AudioCodecEnc, k, out pConfigWnd);
                            Marshal.ReleaseComObject(pConfigWnd);
                            break;
                        }
                    }

                    // The name is built as folder\Studio_<date>_<time>_<stream>.mp4; slashes in
                    // the short date and colons in the long time become dots so the result is a
                    // valid Windows file name.
                    var filename = string.Format("{2}\\Studio_{0}_{1}_{3}.mp4", DateTime.Now.ToShortDateString().Replace("/", "."), DateTime.Now.ToLongTimeString().Replace(":", "."), record_path, ndi_streamname);
                    var vbitrate = string.Format("{0}M", "25");
                    var vencoder = string.Format("{0}", "1");
                    // The template is filled with the bitrate "25M", the frame rate times four
                    // formatted as "#.##", and the value "1". For example, 29.97 gives "119.88". A
                    // rate of 0 formats as an empty string, because "#.##" prints nothing for
                    // zero.
                    var vmode = string.Format(Properties.Resources.ResourceManager.GetString("quicksync"), vbitrate, (videoProps.dblRate*4).ToString("#.##"), vencoder);
                    if (bNvidiaFound)
                    {
                        vmode = string.Format(Properties.Resources.ResourceManager.GetString("nvidia"), vbitrate, (videoProps.dblRate * 4).ToString("#.##"), vencoder);
                    }

                    // The folder is created if missing before WriterSet opens the file in it.
                    if (!Directory.Exists(record_path))
                    {
                        Directory.CreateDirectory(record_path);
                    }
                    m_objWriter.WriterSet(filename, 0, vmode);
                    Console.WriteLine(vmode);
                    Console.WriteLine(filename);
                    
                    if (debug) File.AppendAllText(string.Format("C:\\ProgramData\\Veltefen\\Studio\\{0}_record.txt", ndi_streamname), DateTime.Now.ToLongTimeString() + ": Writer (" + videoProps.eVideoFormat.ToString() + ") ready" + Environment.NewLine);

                    break;
                }
            }
        }
        public void SendAudioOffer()
        {
            Task.Run(() =>
            {
                LogToFile("SendAudioOffer");
            });
            DLL.SendAudioOffer();
        }
        public void JanusEndAudioCall()
        {
            Task.Run(() =>
            {
                LogToFile("JanusEndAudioCall");
            });
            DLL.JanusEndAudioCall();
        }
        public void SetUpdatedJanusAudioLocalSDP(string sdp)
        {
            Task.Run(() =>
            {
                LogToFile("SetUpdatedJanusAudioLocalSDP: " + sdp);
            });
            DLL.SetUpdatedJanusAudioLocalSDP(Marshal.StringToCoTaskMemAnsi(sdp));
        }
        /// <summary>
        /// Unlike the other getters, this one logs the request; otherwise it follows the same
        /// 10000-byte buffer pattern and returns an empty string on failure.
        /// </summary>
        public string GetJanusAudioOfferSDP()
        {
            Task.Run(() =>
            {
                LogToFile("GetJanusAudioOfferSDP");
            });
            IntPtr sdp = Marshal.AllocCoTaskMem(10000);
            try
            {
                DLL.GetJanusAudioOfferSDP(sdp);
                String offer = Marshal.PtrToStringAnsi(sdp);
                Marshal.FreeCoTaskMem(sdp);
                return offer;
            }
            catch (Exception e)
            {
            }
            Marshal.FreeCoTaskMem(sdp);
            return "";
        }
        public string GetJanusAudioIceCandidate(int index)
        {
            IntPtr cand = Marshal.AllocCoTaskMem(10000);
            try
            {
                DLL.GetJanusAudioIceCandidate(cand, index);
                String candidate = Marshal.PtrToStringAnsi(cand);
                Marshal.FreeCoTaskMem(cand);
                return candidate;
            }
            catch (Exception e)
            {
            }
            Marshal.FreeCoTaskMem(cand);
            return "";
        }

        /// <summary>
        /// Native failures are swallowed here, so a rejected SDP gives the caller no error.
        /// </summary>
        public void SetJanusOfferedAudioSDP(string sdp)
        {
            Task.Run(() =>
            {
                LogToFile("SetJanusOfferedAudioSDP: " + sdp);
            });
            try
            {
                DLL.SetJanusOfferedAudioSDP(Marshal.StringToCoTaskMemAnsi(sdp));
            }
            catch
            {
            }
        }
    }
}
