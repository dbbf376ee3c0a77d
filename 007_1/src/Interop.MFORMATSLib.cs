/*
 * Declares managed wrappers for two COM classes, so C# code can create them with new and call them
 * through the runtime's COM interop. The reader class hands out MFFrame objects from an opened
 * source: the next frame, a frame by time or a frame by number, each with an optional converted
 * form. It also offers a name/value property store and a list of senders. The renderer class
 * lists, selects and opens devices, takes frames in through ReceiverFramePut and offers the same
 * property-store methods. Every method is an extern stub that the runtime routes to the native
 * object, marshalling strings as BSTRs and returning results through out parameters.
 */
namespace MFORMATSLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Guid is the class identifier the runtime uses to create the native object when code
    /// writes new MFReaderClass(). ComImport means none of the members below has a managed body.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("C08A796D-5CCF-4251-B22F-27AAA7ECABF3")]
    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class MFReaderClass : IMFReader, MFReader, IMFSource, IMFProps, IMFSourceVB6, IMSenders
    {
        /// <summary>
        /// The struct is an out parameter, so whatever the caller passes in is never read; it is
        /// only overwritten with the properties the native side reports.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SourceAVPropsGet(out M_AV_PROPS _pAVProps);
        /// <summary>
        /// None of these methods declares PreserveSig, so a failing HRESULT from the native side
        /// reaches the caller as an exception, not as a null frame. _rtMaxWait is a 64-bit value
        /// and _bsHints is a single BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SourceFrameGet([In] long _rtMaxWait, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrame, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);
        /// <summary>
        /// The requested output properties go by reference but are marked [In], which declares them
        /// as input to the native call. Treat the struct as the request; the frame returned through
        /// _ppFrame is the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SourceFrameConvertedGet([In] ref M_AV_PROPS _pAVPropsOut, [In] long _rtMaxWait, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrame, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);
        /// <summary>
        /// Selects the frame by a double-precision position, unlike the next-frame form on the line
        /// above. It otherwise has the same wait, output and hints parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SourceFrameGetByTime([In] double _dblTimeSec, [In] long _rtMaxWait, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrame, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);
        /// <summary>
        /// Selects by an int frame number, so positions beyond the 32-bit signed range cannot be
        /// requested through this overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SourceFrameGetByNumber([In] int _nFrameNo, [In] long _rtMaxWait, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrame, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);
        /// <summary>
        /// Combines a position with the conversion request. The order of parameters is struct,
        /// position, wait, output frame, hints, and the SourceFrameConvertedGetByNumber overload
        /// below keeps that same order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SourceFrameConvertedGetByTime([In] ref M_AV_PROPS _pAVPropsOut, [In] double _dblTimeSec, [In] long _rtMaxWait, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrame, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SourceFrameConvertedGetByNumber([In] ref M_AV_PROPS _pAVPropsOut, [In] int _nFrameNo, [In] long _rtMaxWait, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrame, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);
        /// <summary>
        /// The property list is one BSTR, not a collection, so several settings must be packed into
        /// that single string for the native side to parse.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ReaderOpen([In, MarshalAs(UnmanagedType.BStr)] string _bsPath, [In, MarshalAs(UnmanagedType.BStr)] string _bsPropsList);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ReaderDurationGet(out double _pdblDuration);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ReaderNameGet([MarshalAs(UnmanagedType.BStr)] out string _pbsFileName);
        /// <summary>
        /// ReaderAbort and ReaderClose take no arguments. Their only feedback is an exception when
        /// the native call reports failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ReaderAbort();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ReaderClose();
        /// <summary>
        /// These explicit implementations repeat the public IMFSource-shaped methods above. A call
        /// made through an IMFSource reference lands here, while a call made through the class
        /// itself uses the public virtual set. Any change to a signature has to be made in both
        /// places.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern void IMFSource.SourceAVPropsGet(out M_AV_PROPS _pAVProps);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern void IMFSource.SourceFrameGet([In] long _rtMaxWait, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrame, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern void IMFSource.SourceFrameConvertedGet([In] ref M_AV_PROPS _pAVPropsOut, [In] long _rtMaxWait, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrame, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern void IMFSource.SourceFrameGetByTime([In] double _dblTimeSec, [In] long _rtMaxWait, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrame, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern void IMFSource.SourceFrameGetByNumber([In] int _nFrameNo, [In] long _rtMaxWait, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrame, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern void IMFSource.SourceFrameConvertedGetByTime([In] ref M_AV_PROPS _pAVPropsOut, [In] double _dblTimeSec, [In] long _rtMaxWait, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrame, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern void IMFSource.SourceFrameConvertedGetByNumber([In] ref M_AV_PROPS _pAVPropsOut, [In] int _nFrameNo, [In] long _rtMaxWait, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrame, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);
        /// <summary>
        /// The property store carries names and values only as strings, so callers must format
        /// numbers and other types into text and parse them back out.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsSet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In, MarshalAs(UnmanagedType.BStr)] string _bsPropValue);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsGet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [MarshalAs(UnmanagedType.BStr)] out string _pbsPropValue);
        /// <summary>
        /// Enumeration goes in two steps: ask PropsGetCount for a node name, then pass that same
        /// node name to PropsGetByIndex with an index bounded by the count.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsGetCount([In, MarshalAs(UnmanagedType.BStr)] string _bsNodeName, out int _pnCount);
        /// <summary>
        /// Each entry returns a name, a value and an int in _pbNode. That flag arrives as an int,
        /// not a bool, so compare it numerically.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsGetByIndex([In, MarshalAs(UnmanagedType.BStr)] string _bsNodeName, [In] int _nIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsPropName, [MarshalAs(UnmanagedType.BStr)] out string _pbsPropValue, out int _pbNode);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsRemove([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName);
        /// <summary>
        /// The eMInfoType argument chooses which kind of information string comes back for the
        /// named property.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsInfoGet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In] eMInfoType _eType, [MarshalAs(UnmanagedType.BStr)] out string _pbsInfo);
        /// <summary>
        /// The option calls follow the same count-then-index pattern as the properties: get the
        /// option count for a property, then read or set options by index within it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsOptionGetCount([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, out int _pnOptionCount);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsOptionGetByIndex([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In] int _nOptionIdx, [MarshalAs(UnmanagedType.BStr)] out string _pbsOptionValue, [MarshalAs(UnmanagedType.BStr)] out string _pbsHelp);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsOptionSetByIndex([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In] int _nOptionInx);
        /// <summary>
        /// Reads back the currently chosen option as its index, value and help text together,
        /// mirroring what PropsOptionGetByIndex returns for one slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsOptionGet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, out int _pnOptionIdx, [MarshalAs(UnmanagedType.BStr)] out string _pbsOptionValue, [MarshalAs(UnmanagedType.BStr)] out string _pbsHelp);
        /// <summary>
        /// This is the same request as the converted by-time getter, except that the wait is an int
        /// parameter instead of a 64-bit long. It is the only VB6-suffixed method in this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SourceFrameConvertedGetByTimeVB6([In] ref M_AV_PROPS _pAVPropsOut, [In] double _dblTimeSec, [In] int _nMaxWaitMsec, [MarshalAs(UnmanagedType.Interface)] out MFFrame _ppFrame, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);
        /// <summary>
        /// Use SendersGetCount to bound the index given to SendersGetByIndex.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SendersGetCount(out int _pnCount);
        /// <summary>
        /// Each sender entry returns its name together with separate video and audio property
        /// structs, all through out parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SendersGetByIndex([In] int _nIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsName, out M_VID_PROPS _pVidProps, out M_AUD_PROPS _pAudProps);
        /// <summary>
        /// The sender is marshalled as a plain IUnknown and returned as object, so the caller must
        /// cast it to a concrete interface before use. A failed cast throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SendersGet([In, MarshalAs(UnmanagedType.BStr)] string _bsName, [MarshalAs(UnmanagedType.IUnknown)] out object _ppSender);
    }

    /// <summary>
    /// This second class has its own class identifier and is created the same way as the reader. It
    /// implements the device, receiver and property interfaces.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [Guid("27E96760-6C12-4EA0-81A6-66CFB9CC0EB0")]
    public class MFRendererBMD2Class : IMFDevice, MFRendererBMD2, IMFReceiver, IMFProps
    {
        /// <summary>
        /// Device counts and indices are kept separately for each eMFDeviceType value, so the same
        /// type must be passed to DeviceGetCount, DeviceGetByIndex and DeviceSet.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceGetCount([In] eMFDeviceType _eDevType, out int _pnCount);
        /// <summary>
        /// The busy state comes back as an int, not a bool, next to the device name.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceGetByIndex([In] eMFDeviceType _eDevType, [In] int _nIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsName, out int _pbBusy);
        /// <summary>
        /// DeviceSet selects a device by type and index and passes an extra parameter string.
        /// DeviceGet on the next method reads back the current index and name for a type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceSet([In] eMFDeviceType _eDevType, [In] int _nIndex, [In, MarshalAs(UnmanagedType.BStr)] string _bsParam);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceGet([In] eMFDeviceType _eDevType, out int _pnIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsName);
        /// <summary>
        /// The window handle travels as a 64-bit long, so an IntPtr handle has to be converted with
        /// ToInt64 before the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceShowProps([In] eMFDeviceType _eDevType, [In, MarshalAs(UnmanagedType.BStr)] string _bsPropsType, [In] long _lWndHandle);
        /// <summary>
        /// DeviceOpen takes a configuration string and a property list string, both as BSTRs, and
        /// returns nothing besides failure by exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceOpen([In, MarshalAs(UnmanagedType.BStr)] string _bsDeviceConfig, [In, MarshalAs(UnmanagedType.BStr)] string _bsPropsList);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceClose();
        /// <summary>
        /// Returns the underlying native object for a device type as a raw IUnknown, which the
        /// caller must cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceGetInternal([In] eMFDeviceType _eDevType, [MarshalAs(UnmanagedType.IUnknown)] out object _ppObject);
        /// <summary>
        /// The frame is marshalled as an interface pointer, so any MFFrame, including one returned
        /// by the reader's getters, can be passed straight in. The call returns nothing, and
        /// failure surfaces as an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ReceiverFramePut([In, MarshalAs(UnmanagedType.Interface)] MFFrame _pFrame, [In] long _rtMaxWait, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);
        /// <summary>
        /// These property methods match the reader's one for one. Because both classes list
        /// IMFProps, helper code written against an IMFProps reference works with either class.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsSet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In, MarshalAs(UnmanagedType.BStr)] string _bsPropValue);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsGet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [MarshalAs(UnmanagedType.BStr)] out string _pbsPropValue);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsGetCount([In, MarshalAs(UnmanagedType.BStr)] string _bsNodeName, out int _pnCount);
        /// <summary>
        /// Works the same way as the reader's PropsGetByIndex: bound the index with PropsGetCount
        /// on the same node name, and read _pbNode as an int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsGetByIndex([In, MarshalAs(UnmanagedType.BStr)] string _bsNodeName, [In] int _nIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsPropName, [MarshalAs(UnmanagedType.BStr)] out string _pbsPropValue, out int _pbNode);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsRemove([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsInfoGet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In] eMInfoType _eType, [MarshalAs(UnmanagedType.BStr)] out string _pbsInfo);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsOptionGetCount([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, out int _pnOptionCount);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsOptionGetByIndex([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In] int _nOptionIdx, [MarshalAs(UnmanagedType.BStr)] out string _pbsOptionValue, [MarshalAs(UnmanagedType.BStr)] out string _pbsHelp);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsOptionSetByIndex([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In] int _nOptionInx);
        /// <summary>
        /// Returns the selected option's index, value and help text in a single call, so no
        /// separate PropsOptionGetByIndex lookup is needed after it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsOptionGet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, out int _pnOptionIdx, [MarshalAs(UnmanagedType.BStr)] out string _pbsOptionValue, [MarshalAs(UnmanagedType.BStr)] out string _pbsHelp);
    }
}
