/*
 * Declares two creatable COM classes as managed wrappers, so .NET code can drive native objects
 * through ordinary method calls. Every method is an extern with no managed body, and the runtime
 * forwards each call to the matching slot of a COM interface that the class lists. Strings cross
 * as BSTRs, structs and enums are copied across the boundary, and returned objects come back as
 * runtime callable wrappers. The two classes declare the same Props*, MFStateGet, MFCallback*,
 * MFInternalGet and MFClose signatures, but each instance forwards them to its own native object.
 * Both also declare IMEventsEvent as an event source, so managed handlers can subscribe to native
 * events.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MFORMATSLib
{
    /// <summary>
    /// The Guid is the class ID, so a managed `new MFLiveClass()` makes the runtime create the
    /// native object through COM activation with this ID. ClassInterfaceType.None means no
    /// generated class interface, so calls only reach the object through the interfaces listed
    /// after the colon. The ComSourceInterfaces string is a null-separated list ending in a double
    /// null; here it names one event interface.
    /// </summary>
    [ComImport, Guid("C08A797F-5CCF-4251-B22F-27AAA7ECABF3")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("MFORMATSLib.IMEventsEvent\0\0")]
    public class MFLiveClass : IMFDevice, MFLive, IMEventsEvent_Event, IMFSource, IMFFormat, IMFProps, IMFSourceVB6, IMFObject
    {
        /// <summary>
        /// InternalCall with MethodCodeType.Runtime tells the CLR to supply the body by dispatching
        /// through COM. PreserveSig is not set, so a failing HRESULT from the native side is thrown
        /// as an exception, and the int count arrives through the out parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void DeviceGetCount([In] eMFDeviceType _eDevType, out int _pnCount);

        /// <summary>
        /// The name comes back as an out BSTR that the interop marshaler turns into a managed
        /// string and frees; _pbBusy is passed back as a plain int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void DeviceGetByIndex([In] eMFDeviceType _eDevType, [In] int _nIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsName, out int _pbBusy);

        /// <summary>
        /// The device is chosen by an int index plus a BSTR parameter; a null managed string is
        /// marshaled as a null BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void DeviceSet([In] eMFDeviceType _eDevType, [In] int _nIndex, [In, MarshalAs(UnmanagedType.BStr)] string _bsParam);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void DeviceGet([In] eMFDeviceType _eDevType, out int _pnIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsName);

        /// <summary>
        /// _lWndHandle is a C# long, so it is always 64 bits wide whatever the process bitness, and
        /// a window handle fits in it either way.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void DeviceShowProps([In] eMFDeviceType _eDevType, [In, MarshalAs(UnmanagedType.BStr)] string _bsPropsType, [In] long _lWndHandle);

        /// <summary>
        /// Both arguments are BSTR inputs that are only read by the native side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void DeviceOpen([In, MarshalAs(UnmanagedType.BStr)] string _bsDeviceConfig, [In, MarshalAs(UnmanagedType.BStr)] string _bsPropsList);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void DeviceClose();

        /// <summary>
        /// The out object is marshaled as IUnknown, so the caller receives a runtime callable
        /// wrapper, and casting it to an interface makes the runtime query the native object for
        /// that interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void DeviceGetInternal([In] eMFDeviceType _eDevType, [MarshalAs(UnmanagedType.IUnknown)] out object _ppObject);

        /// <summary>
        /// M_AV_PROPS is filled on the native side and copied out into a managed struct, so later
        /// changes to the returned value do not reach the source.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void SourceAVPropsGet(out M_AV_PROPS _pAVProps);

        /// <summary>
        /// _rtMaxWait is a 64-bit wait value and _bsHints an extra BSTR argument; the frame comes
        /// back as an MFFrame wrapper.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void SourceFrameGet([In] long _rtMaxWait, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrame, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);

        /// <summary>
        /// [In] on a ref struct passes it by reference but marshals it inward only, so if the
        /// marshaler has to copy it, native edits to _pAVPropsOut are not copied back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void SourceFrameConvertedGet([In] ref M_AV_PROPS _pAVPropsOut, [In] long _rtMaxWait, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrame, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);

        /// <summary>
        /// Frames can be picked by a double time in seconds here or by an int frame number in the
        /// next method; both share the same wait, hints and out-frame parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void SourceFrameGetByTime([In] double _dblTimeSec, [In] long _rtMaxWait, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrame, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void SourceFrameGetByNumber([In] int _nFrameNo, [In] long _rtMaxWait, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrame, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);

        /// <summary>
        /// The Converted variants add a ref M_AV_PROPS ahead of the position arguments, otherwise
        /// matching the plain by-time and by-number methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void SourceFrameConvertedGetByTime([In] ref M_AV_PROPS _pAVPropsOut, [In] double _dblTimeSec, [In] long _rtMaxWait, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrame, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void SourceFrameConvertedGetByNumber([In] ref M_AV_PROPS _pAVPropsOut, [In] int _nFrameNo, [In] long _rtMaxWait, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrame, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);

        /// <summary>
        /// Video formats are queried with a count method returning an int and a by-index method
        /// taking an int index, both keyed by eMFormatType.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void FormatVideoGetCount([In] eMFormatType _eFormatType, out int _pnCount);

        /// <summary>
        /// Each entry yields an M_VID_PROPS struct and a BSTR name.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void FormatVideoGetByIndex([In] eMFormatType _eFormatType, [In] int _nIndex, out M_VID_PROPS _pVidProps, [MarshalAs(UnmanagedType.BStr)] out string _pbsName);

        /// <summary>
        /// The video props go in as an [In] ref struct, so the caller's copy is not updated by this
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void FormatVideoSet([In] eMFormatType _eFormatType, [In] ref M_VID_PROPS _pVidProps);

        /// <summary>
        /// The current video format comes back as props, an int index and a name, in one call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void FormatVideoGet([In] eMFormatType _eFormatType, out M_VID_PROPS _pVidProps, out int _pnIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsName);

        /// <summary>
        /// The audio format methods mirror the video ones, using M_AUD_PROPS instead of
        /// M_VID_PROPS.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void FormatAudioGetCount([In] eMFormatType _eFormatType, out int _pnCount);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void FormatAudioGetByIndex([In] eMFormatType _eFormatType, [In] int _nIndex, out M_AUD_PROPS _pAudProps, [MarshalAs(UnmanagedType.BStr)] out string _pbsName);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void FormatAudioSet([In] eMFormatType _eFormatType, [In] ref M_AUD_PROPS _pAudProps);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void FormatAudioGet([In] eMFormatType _eFormatType, out M_AUD_PROPS _pAudProps, out int _pnIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsName);

        /// <summary>
        /// Properties are set and read as BSTR name and value pairs, so any typed value crosses the
        /// boundary as text.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PropsSet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In, MarshalAs(UnmanagedType.BStr)] string _bsPropValue);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PropsGet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [MarshalAs(UnmanagedType.BStr)] out string _pbsPropValue);

        /// <summary>
        /// PropsGetCount and PropsGetByIndex take a node name, so the properties can be walked one
        /// node at a time by int index.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PropsGetCount([In, MarshalAs(UnmanagedType.BStr)] string _bsNodeName, out int _pnCount);

        /// <summary>
        /// Each entry returns its name, its value and an int _pbNode through out parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PropsGetByIndex([In, MarshalAs(UnmanagedType.BStr)] string _bsNodeName, [In] int _nIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsPropName, [MarshalAs(UnmanagedType.BStr)] out string _pbsPropValue, out int _pbNode);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PropsRemove([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName);

        /// <summary>
        /// Info about a property is picked by an eMInfoType value and returned as a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PropsInfoGet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In] eMInfoType _eType, [MarshalAs(UnmanagedType.BStr)] out string _pbsInfo);

        /// <summary>
        /// Option methods work per property name: a count, a lookup by int index returning a value
        /// and help text, and a setter by index.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PropsOptionGetCount([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, out int _pnOptionCount);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PropsOptionGetByIndex([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In] int _nOptionIdx, [MarshalAs(UnmanagedType.BStr)] out string _pbsOptionValue, [MarshalAs(UnmanagedType.BStr)] out string _pbsHelp);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PropsOptionSetByIndex([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In] int _nOptionInx);

        /// <summary>
        /// The current option is returned as its index together with its value and help strings.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PropsOptionGet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, out int _pnOptionIdx, [MarshalAs(UnmanagedType.BStr)] out string _pbsOptionValue, [MarshalAs(UnmanagedType.BStr)] out string _pbsHelp);

        /// <summary>
        /// This variant takes the wait as an int named in milliseconds, unlike the long _rtMaxWait
        /// used by the other frame methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void SourceFrameConvertedGetByTimeVB6([In] ref M_AV_PROPS _pAVPropsOut, [In] double _dblTimeSec, [In] int _nMaxWaitMsec, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrame, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);

        /// <summary>
        /// The state comes back as an eMState enum plus an extra BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void MFStateGet(out eMState _peState, [MarshalAs(UnmanagedType.BStr)] out string _pbsExtraInfo);

        /// <summary>
        /// The callback is passed as a COM interface pointer with a 64-bit user value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void MFCallbackSet([In, MarshalAs(UnmanagedType.Interface)] IMCallback _pCallback, [In] long _llCallbackUserData);

        /// <summary>
        /// Both callback targets and the user data are passed as 64-bit integers with no type
        /// checking by the marshaler.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void MFCallbackSetFunc([In] long _lpPFOnEvent, [In] long _lpPFOnFrame, [In] long _llCallbackUserData);

        /// <summary>
        /// Works like DeviceGetInternal, but the object is chosen by a BSTR type name instead of a
        /// device type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void MFInternalGet([In, MarshalAs(UnmanagedType.BStr)] string _bsType, [MarshalAs(UnmanagedType.IUnknown)] out object _ppObject);

        /// <summary>
        /// The call goes to the IMFObject slot of the native object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void MFClose();
    }

    /// <summary>
    /// Same activation and event setup as MFLiveClass but with its own class ID; the listed
    /// interfaces add browser and frame processing instead of device, source and format.
    /// </summary>
    [Guid("F587E2D0-20B1-4C47-9586-1202D2447B04"), ComImport]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("MFORMATSLib.IMEventsEvent\0\0")]
    public class MFOverlayHTMLClass : IMFBrowser, MFOverlayHTML, IMEventsEvent_Event, IMFProps, IMFProcess, IMFObject
    {
        /// <summary>
        /// Takes a BSTR that may be a file name or a URL, as the parameter name states.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void BrowserPageLoad([In, MarshalAs(UnmanagedType.BStr)] string _bsFilenameOrUrl);

        /// <summary>
        /// Markup, CSS and script are each passed as a whole BSTR in a single call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void BrowserHtmlDisplay([In, MarshalAs(UnmanagedType.BStr)] string _bsHTMLAsString);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void BrowserCSSSet([In, MarshalAs(UnmanagedType.BStr)] string _bsCSSAsString);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void BrowserJavascriptExecute([In, MarshalAs(UnmanagedType.BStr)] string _bsJScriptAsString);

        /// <summary>
        /// The call goes to the IMFBrowser slot of the native object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void BrowserClose();

        /// <summary>
        /// The command is an eMFBrowserCommand value with parameters passed as a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void BrowserCommand([In] eMFBrowserCommand _eCommand, [In, MarshalAs(UnmanagedType.BStr)] string _bsParams);

        /// <summary>
        /// The mouse event struct is passed as an [In] ref; the button is an eMFMouseButtons value
        /// and _bMouseUp and _nClickCount are plain ints.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void BrowserMouseClick([In] ref MF_MOUSE_EVENT _pMouseProps, [In] eMFMouseButtons _eMouseButtons, [In] int _bMouseUp, [In] int _nClickCount);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void BrowserMouseMove([In] ref MF_MOUSE_EVENT _pMouseProps, [In] int _bMouseLeave);

        /// <summary>
        /// Wheel deltas are separate int values for the two axes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void BrowserMouseWheel([In] ref MF_MOUSE_EVENT _pMouseProps, [In] int _nDeltaX, [In] int _nDeltaY);

        /// <summary>
        /// The key event is passed as an [In] ref MF_KEY_EVENT struct.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void BrowserKeyEvent([In] ref MF_KEY_EVENT _pKeyEvent);

        /// <summary>
        /// These Props signatures match MFLiveClass's, but because each class declares its own
        /// externs, calls reach this instance's native object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PropsSet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In, MarshalAs(UnmanagedType.BStr)] string _bsPropValue);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PropsGet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [MarshalAs(UnmanagedType.BStr)] out string _pbsPropValue);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PropsGetCount([In, MarshalAs(UnmanagedType.BStr)] string _bsNodeName, out int _pnCount);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PropsGetByIndex([In, MarshalAs(UnmanagedType.BStr)] string _bsNodeName, [In] int _nIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsPropName, [MarshalAs(UnmanagedType.BStr)] out string _pbsPropValue, out int _pbNode);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PropsRemove([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PropsInfoGet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In] eMInfoType _eType, [MarshalAs(UnmanagedType.BStr)] out string _pbsInfo);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PropsOptionGetCount([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, out int _pnOptionCount);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PropsOptionGetByIndex([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In] int _nOptionIdx, [MarshalAs(UnmanagedType.BStr)] out string _pbsOptionValue, [MarshalAs(UnmanagedType.BStr)] out string _pbsHelp);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PropsOptionSetByIndex([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In] int _nOptionInx);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PropsOptionGet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, out int _pnOptionIdx, [MarshalAs(UnmanagedType.BStr)] out string _pbsOptionValue, [MarshalAs(UnmanagedType.BStr)] out string _pbsHelp);

        /// <summary>
        /// A frame goes in and another comes out as an MFFrame wrapper, with _pnFramesRest returned
        /// as an int and _bsPropsList passed as a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void ProcessFrame([In, MarshalAs(UnmanagedType.Interface)] MFFrame _pFrameIn, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrameOut, out int _pnFramesRest, [In, MarshalAs(UnmanagedType.BStr)] string _bsPropsList);

        /// <summary>
        /// The object members repeat MFLiveClass's signatures and are routed through IMFObject on
        /// this object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void MFStateGet(out eMState _peState, [MarshalAs(UnmanagedType.BStr)] out string _pbsExtraInfo);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void MFCallbackSet([In, MarshalAs(UnmanagedType.Interface)] IMCallback _pCallback, [In] long _llCallbackUserData);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void MFCallbackSetFunc([In] long _lpPFOnEvent, [In] long _lpPFOnFrame, [In] long _llCallbackUserData);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void MFInternalGet([In, MarshalAs(UnmanagedType.BStr)] string _bsType, [MarshalAs(UnmanagedType.IUnknown)] out object _ppObject);

        /// <summary>
        /// The call goes to the IMFObject slot of this object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void MFClose();
    }
}
