// Stand-in for the Medialooks MFormats objects (a COM server: readers, live sources, renderers, the file writer,
// frames): managed classes with only the members the Studio code calls. Its one device is the NDI runtime (the
// NDI stand-in): a live source lists and receives the NDI sources of this process, the writer counts the frames
// put to it and their length and writes no file. No media is made here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using NewTek.NDI;

namespace MFORMATSLib
{
    // Senders are published by MFormats objects of other programs (in the Studio, the native peer library's
    // decoded call output); the peer library's stand-in decodes no media, so there are none to read.
    public class MFReaderClass
    {
        public void SendersGetCount(out int _pnCount) { _pnCount = 0; }

        public void SendersGetByIndex(int _nIndex, out string _pbsName, out M_VID_PROPS _pVidProps, out M_AUD_PROPS _pAudProps)
        {
            throw new ArgumentOutOfRangeException("_nIndex", "no MFormats sender has that index");
        }

        public void ReaderOpen(string _bsPath, string _bsPropsList) { throw new FileNotFoundException("no such MFormats sender", _bsPath); }

        public void SourceFrameGet(long _rtMaxWait, out MFFrame _ppFrame, string _bsHints) { throw new InvalidOperationException("reader not open"); }

        public void SourceFrameConvertedGet(ref M_AV_PROPS _pAVPropsOut, long _rtMaxWait, out MFFrame _ppFrame, string _bsHints)
        {
            throw new InvalidOperationException("reader not open");
        }
    }

    // A live source whose device is NDI: its "line-in" options are the NDI sources on the network.
    public class MFLiveClass : IMFDevice
    {
        readonly Dictionary<string, string> props = new Dictionary<string, string>();
        readonly Queue<MFFrame> frames = new Queue<MFFrame>();
        bool ndi;
        string[] lineIn = new string[0];
        int lineInIndex = -1;

        public void DeviceGetCount(eMFDeviceType _eDevType, out int _pnCount) { _pnCount = Devices.Names.Length; }

        public void DeviceGetByIndex(eMFDeviceType _eDevType, int _nIndex, out string _pbsName, out int _pbBusy)
        {
            _pbsName = Devices.Names[_nIndex];
            _pbBusy = 0;
        }

        public void DeviceSet(eMFDeviceType _eDevType, int _nIndex, string _bsParam) { ndi = Devices.Names[_nIndex] == Devices.Ndi; }

        public void PropsSet(string _bsPropName, string _bsPropValue) { props[_bsPropName] = _bsPropValue; }

        public void PropsOptionGetCount(string _bsPropName, out int _pnOptionCount)
        {
            if (_bsPropName == "line-in" && ndi) lineIn = Network.Sources();
            _pnOptionCount = _bsPropName == "line-in" ? lineIn.Length : 0;
        }

        public void PropsOptionGetByIndex(string _bsPropName, int _nOptionIdx, out string _pbsOptionValue, out string _pbsHelp)
        {
            _pbsOptionValue = _pbsHelp = lineIn[_nOptionIdx];
        }

        public void PropsOptionSetByIndex(string _bsPropName, int _nOptionInx)
        {
            if (Network.Connect(lineIn[_nOptionInx], Receive)) lineInIndex = _nOptionInx;
        }

        public void PropsOptionGet(string _bsPropName, out int _pnOptionIdx, out string _pbsOptionValue, out string _pbsHelp)
        {
            _pnOptionIdx = lineInIndex;
            _pbsOptionValue = _pbsHelp = lineInIndex < 0 ? "" : lineIn[lineInIndex];
        }

        // Waits up to _rtMaxWait (100 ns units; a negative value waits a second) for the next frame received.
        public void SourceFrameGet(long _rtMaxWait, out MFFrame _ppFrame, string _bsHints)
        {
            lock (frames)
            {
                if (frames.Count == 0) Monitor.Wait(frames, _rtMaxWait < 0 ? TimeSpan.FromSeconds(1) : TimeSpan.FromTicks(_rtMaxWait));
                _ppFrame = frames.Count > 0 ? frames.Dequeue() : null;
            }
        }

        void Receive(VideoFrame frame)
        {
            var vid = new M_VID_PROPS
            {
                fccType = eMFCC.MF_FOURCC_UYVY,
                nWidth = frame.Width,
                nHeight = frame.Height,
                nRowBytes = frame.Stride,
                dblRate = (double)frame.FrameRateNumerator / frame.FrameRateDenominator,
                eInterlace = frame.FrameFormat == NewTek.NDIlib.frame_format_type_e.frame_format_type_progressive ? eMInterlace.MFInterlace_Progressive : eMInterlace.MFInterlace_Interlaced
            };
            var copy = new MFFrameClass(new M_AV_PROPS { vidProps = vid }, frame.BufferPtr, frame.Stride * frame.Height, frame.TimeStamp);
            lock (frames)
            {
                frames.Enqueue(copy);
                Monitor.PulseAll(frames);
            }
        }
    }

    // A renderer whose device is NDI, with the video formats NDI output takes.
    public class MFRendererClass : MFRenderer, IMFFormat
    {
        static readonly M_VID_PROPS[] formats =
        {
            new M_VID_PROPS { eVideoFormat = eMVideoFormat.MFVideoFormat_1080p30_AAC, fccType = eMFCC.MF_FOURCC_UYVY, nWidth = 1920, nHeight = 1080, nRowBytes = 1920 * 2, eInterlace = eMInterlace.MFInterlace_Progressive, dblRate = 30 }
        };

        int device = -1;

        public void DeviceGetCount(eMFDeviceType _eDevType, out int _pnCount) { _pnCount = Devices.Names.Length; }

        public void DeviceGetByIndex(eMFDeviceType _eDevType, int _nIndex, out string _pbsName, out int _pbBusy)
        {
            _pbsName = Devices.Names[_nIndex];
            _pbBusy = 0;
        }

        public void DeviceSet(eMFDeviceType _eDevType, int _nIndex, string _bsParam) { device = _nIndex; }

        public void FormatVideoGetCount(eMFormatType _eFormatType, out int _pnCount) { _pnCount = formats.Length; }

        public void FormatVideoGetByIndex(eMFormatType _eFormatType, int _nIndex, out M_VID_PROPS _pVidProps, out string _pbsName)
        {
            _pVidProps = formats[_nIndex];
            _pbsName = _pVidProps.eVideoFormat.ToString();
        }
    }

    // The file writer: keeps the options and target it is set to, counts the frames put and their length.
    public class MFWriterClass
    {
        static readonly Dictionary<eMFWriterOption, string[]> options = new Dictionary<eMFWriterOption, string[]>
        {
            { eMFWriterOption.MFWriter_Container, new[] { "mp4" } },
            { eMFWriterOption.MFWriter_VideoCodecEnc, new[] { "q264hw" } },
            { eMFWriterOption.MFWriter_AudioCodecEnc, new[] { "aac" } }
        };

        readonly Dictionary<eMFWriterOption, int> chosen = new Dictionary<eMFWriterOption, int>();
        string filename;
        string writerProps;
        long framesOut;
        double videoLen;

        public void WriterOptionGetCount(eMFWriterOption _eOption, out int _pnCount) { _pnCount = options[_eOption].Length; }

        public void WriterOptionGetByIndex(eMFWriterOption _eOption, int _nIndex, out string _pbsValue, out string _pbsPrivInfo)
        {
            _pbsValue = options[_eOption][_nIndex];
            _pbsPrivInfo = "";
        }

        public void WriterOptionSetByIndex(eMFWriterOption _eOption, int _nIndex, out IMFProps _ppConfigProps)
        {
            chosen[_eOption] = _nIndex;
            _ppConfigProps = (IMFProps)ComObject.Create();
        }

        public void WriterSet(string _bsFilename, int _nFlags, string _bsProps)
        {
            filename = _bsFilename;
            writerProps = _bsProps;
            framesOut = 0;
            videoLen = 0;
        }

        public void ReceiverFramePut(MFFrame _pFrame, long _rtMaxWait, string _bsHints)
        {
            if (filename == null) throw new InvalidOperationException("writer not set");
            MF_FRAME_INFO info;
            _pFrame.MFAllGet(out info);
            framesOut++;
            if (info.avProps.vidProps.dblRate > 0) videoLen += 1 / info.avProps.vidProps.dblRate;
        }

        public void PropsGet(string _bsPropName, out string _pbsPropValue)
        {
            switch (_bsPropName)
            {
                case "stat::frames_out": _pbsPropValue = framesOut.ToString(); break;
                case "stat::video_len": _pbsPropValue = videoLen.ToString(); break;
                default: throw new ArgumentException("no such property", _bsPropName);
            }
        }

        public void WriterClose(int _bCancel) { filename = null; }
    }

    // A frame: its audio/video properties and a copy of the picture it was made from.
    class MFFrameClass : MFFrame
    {
        M_AV_PROPS avProps;
        readonly byte[] video;
        readonly GCHandle pin;
        readonly long time;

        public MFFrameClass(M_AV_PROPS props, IntPtr picture, int size, long startTime)
        {
            avProps = props;
            video = new byte[size];
            if (picture != IntPtr.Zero) Marshal.Copy(picture, video, 0, size);
            pin = GCHandle.Alloc(video, GCHandleType.Pinned);
            time = startTime;
        }

        ~MFFrameClass() { pin.Free(); }

        public void MFAllGet(out MF_FRAME_INFO _pFrameInfo)
        {
            _pFrameInfo = new MF_FRAME_INFO { avProps = avProps, lpVideo = pin.AddrOfPinnedObject().ToInt64(), mTime = new M_TIME { rtStartTime = time } };
        }

        public void MFAVPropsSet(ref M_AV_PROPS _pAVProps, string _bsHints) { avProps = _pAVProps; }
    }

    static class Devices
    {
        public const string Ndi = "NDI";
        public static readonly string[] Names = { Ndi };
    }

    // Mono on Linux has no COM server, and the code hands some MFormats objects back with
    // Marshal.ReleaseComObject: this makes a COM object in memory (IUnknown and IMFProps, reference counted)
    // and returns the runtime's wrapper for it.
    static class ComObject
    {
        delegate int QueryInterfaceFn(IntPtr self, ref Guid iid, out IntPtr ppv);
        delegate int RefFn(IntPtr self);

        static readonly Guid IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
        static readonly QueryInterfaceFn queryInterface = QueryInterface;
        static readonly RefFn addRef = AddRef, release = Release;
        static readonly IntPtr vtable = MakeVtable();
        static readonly object counts = new object();

        public static object Create()
        {
            IntPtr self = Marshal.AllocHGlobal(2 * IntPtr.Size);
            Marshal.WriteIntPtr(self, vtable);
            Marshal.WriteIntPtr(self, IntPtr.Size, new IntPtr(1));
            object o = Marshal.GetObjectForIUnknown(self);
            Release(self);
            return o;
        }

        static IntPtr MakeVtable()
        {
            IntPtr v = Marshal.AllocHGlobal(3 * IntPtr.Size);
            Marshal.WriteIntPtr(v, Marshal.GetFunctionPointerForDelegate(queryInterface));
            Marshal.WriteIntPtr(v, IntPtr.Size, Marshal.GetFunctionPointerForDelegate(addRef));
            Marshal.WriteIntPtr(v, 2 * IntPtr.Size, Marshal.GetFunctionPointerForDelegate(release));
            return v;
        }

        static int QueryInterface(IntPtr self, ref Guid iid, out IntPtr ppv)
        {
            ppv = IntPtr.Zero;
            if (iid != IUnknown && iid != typeof(IMFProps).GUID) return unchecked((int)0x80004002);
            ppv = self;
            AddRef(self);
            return 0;
        }

        static int AddRef(IntPtr self) { return Count(self, 1); }

        static int Release(IntPtr self) { return Count(self, -1); }

        static int Count(IntPtr self, int by)
        {
            lock (counts)
            {
                int n = Marshal.ReadIntPtr(self, IntPtr.Size).ToInt32() + by;
                Marshal.WriteIntPtr(self, IntPtr.Size, new IntPtr(n));
                if (n == 0) Marshal.FreeHGlobal(self);
                return n;
            }
        }
    }
}
