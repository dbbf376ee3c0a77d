// Stand-in for the part of the Medialooks MFormats interop assembly (Interop.MFORMATSLib) that the repo's slices
// of it (007) and the peer service (018) name but do not hold: interfaces, structs and enums, with only the
// members they call or implement explicitly. Shared by 007's project and the MFormats stand-in.
using System;
using System.Runtime.InteropServices;

namespace MFORMATSLib
{
    public enum eMFDeviceType { MFDevice_Output }

    public enum eMFormatType { MFFormatType_Video }

    public enum eMVideoFormat { MFVideoFormat_1080p30_AAC }

    public enum eMFCC { MF_FOURCC_UYVY }

    public enum eMInterlace { MFInterlace_Progressive, MFInterlace_Interlaced }

    public enum eMFWriterOption { MFWriter_Container, MFWriter_VideoCodecEnc, MFWriter_AudioCodecEnc }

    /// <summary>
    /// eMInfoType, eMState, eMFMouseButtons and eMFBrowserCommand have no members in this stub, so
    /// only their default value 0 exists, whereas the enums of the MFormats interop assembly define
    /// named values.
    /// </summary>
    public enum eMInfoType { }

    public enum eMState { }

    public enum eMFMouseButtons { }

    public enum eMFBrowserCommand { }

    public struct M_VID_PROPS
    {
        public eMVideoFormat eVideoFormat;
        public eMFCC fccType;
        public int nWidth;
        public int nHeight;
        public int nRowBytes;
        public eMInterlace eInterlace;
        public double dblRate;
    }

    public struct M_AUD_PROPS
    {
        public int nChannels;
        public int nSamplesPerSec;
        public int nBitsPerSample;
    }

    public struct M_AV_PROPS
    {
        public M_VID_PROPS vidProps;
        public M_AUD_PROPS audProps;
    }

    public struct M_TIME
    {
        public long rtStartTime;
    }

    public struct MF_FRAME_INFO
    {
        public M_AV_PROPS avProps;
        public long lpVideo;
        public long lpAudio;
        public int lAudioSamples;
        public M_TIME mTime;
    }

    public struct MF_MOUSE_EVENT { }

    public struct MF_KEY_EVENT { }

    public interface MFFrame
    {
        void MFAllGet(out MF_FRAME_INFO _pFrameInfo);
        void MFAVPropsSet([In] ref M_AV_PROPS _pAVProps, string _bsHints);
    }

    // A COM interface: the code hands the objects it gets through it back with Marshal.ReleaseComObject.
    [ComImport, Guid("672b3b10-f5b2-4e7c-a817-496c7eeb60b5"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMFProps { }

    public interface IMFDevice
    {
        void DeviceGetCount([In] eMFDeviceType _eDevType, out int _pnCount);
        void DeviceGetByIndex([In] eMFDeviceType _eDevType, [In] int _nIndex, out string _pbsName, out int _pbBusy);
        void DeviceSet([In] eMFDeviceType _eDevType, [In] int _nIndex, [In] string _bsParam);
    }

    public interface IMFFormat
    {
        void FormatVideoGetCount([In] eMFormatType _eFormatType, out int _pnCount);
        void FormatVideoGetByIndex([In] eMFormatType _eFormatType, [In] int _nIndex, out M_VID_PROPS _pVidProps, out string _pbsName);
    }

    // The coclass interface the code news up (new MFRenderer()).
    [ComImport, Guid("d933db0e-d8a7-4d8b-baa8-51312fa8cabb"), CoClass(typeof(MFRendererClass))]
    public interface MFRenderer : IMFDevice { }

    public interface IMFSource
    {
        void SourceAVPropsGet(out M_AV_PROPS _pAVProps);
        void SourceFrameGet([In] long _rtMaxWait, out MFFrame _ppFrame, [In] string _bsHints);
        void SourceFrameConvertedGet([In] ref M_AV_PROPS _pAVPropsOut, [In] long _rtMaxWait, out MFFrame _ppFrame, [In] string _bsHints);
        void SourceFrameGetByTime([In] double _dblTimeSec, [In] long _rtMaxWait, out MFFrame _ppFrame, [In] string _bsHints);
        void SourceFrameGetByNumber([In] int _nFrameNo, [In] long _rtMaxWait, out MFFrame _ppFrame, [In] string _bsHints);
        void SourceFrameConvertedGetByTime([In] ref M_AV_PROPS _pAVPropsOut, [In] double _dblTimeSec, [In] long _rtMaxWait, out MFFrame _ppFrame, [In] string _bsHints);
        void SourceFrameConvertedGetByNumber([In] ref M_AV_PROPS _pAVPropsOut, [In] int _nFrameNo, [In] long _rtMaxWait, out MFFrame _ppFrame, [In] string _bsHints);
    }

    /// <summary>
    /// These interfaces are empty in this stub, so code can name them but call nothing through
    /// them, whereas the interop assembly's interfaces carry the COM methods of the MFormats
    /// objects.
    /// </summary>
    public interface IMFReader { }
    public interface MFReader { }
    public interface IMFSourceVB6 { }
    public interface IMSenders { }
    public interface IMFReceiver { }
    public interface IMFReceiverVB6 { }
    public interface MFRendererBMD { }
    public interface MFRendererBMD2 { }
    public interface IMFSideData { }
    public interface MFSideData { }
    public interface MFLive { }
    public interface IMEventsEvent_Event { }
    public interface IMFObject { }
    public interface IMFBrowser { }
    public interface MFOverlayHTML { }
    public interface IMFProcess { }
    public interface IMCallback { }
}
