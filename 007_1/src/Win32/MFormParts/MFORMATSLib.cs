/*
 * Declares three classes whose instances are native COM objects, each identified by its CLSID
 * Guid, so creating one with new activates the registered native class rather than any managed
 * code. Every method is an extern stub whose body the runtime supplies by forwarding the call,
 * with its arguments converted, to the native object. Strings cross as BSTRs, interface parameters
 * as COM pointers, and structs by value or by reference. The two renderer classes take
 * configuration through the Device and Props calls and take frames through ReceiverFramePut. The
 * side-data class stores strings, objects and raw byte blocks, each under a string ID.
 */
namespace MFORMATSLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport with this Guid makes new MFRendererClass() activate the native class, and a
    /// COMException is thrown if that CLSID is not registered. ClassInterface((short) 0) is
    /// ClassInterfaceType.None, so no class interface is generated and callers reach the object
    /// through the interfaces listed. TypeLibType((short) 2) is the FCanCreate flag, which marks
    /// the type as creatable.
    /// </summary>
    [TypeLibType((short) 2), ClassInterface((short) 0), ComImport, Guid("C08A797D-5CCF-4251-B22F-27AAA7ECABF3")]
    public class MFRendererClass : IMFDevice, MFRenderer, IMFReceiver, IMFReceiverVB6, IMFFormat, IMFProps
    {
        /// <summary>
        /// InternalCall with MethodCodeType.Runtime leaves the body to the runtime, which sends
        /// each call through the matching COM interface on the wrapped object. With the default
        /// signature handling, a failing HRESULT comes back to the caller as an exception rather
        /// than a return value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceClose();
        /// <summary>
        /// Gives both the index and the name for the device type passed in. The marshaller turns
        /// the returned BSTR into a managed string and frees the native copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceGet([In] eMFDeviceType _eDevType, out int _pnIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsName);
        /// <summary>
        /// The busy state comes back as an int, not a bool, so callers must turn it into a flag
        /// themselves.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceGetByIndex([In] eMFDeviceType _eDevType, [In] int _nIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsName, out int _pbBusy);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceGetCount([In] eMFDeviceType _eDevType, out int _pnCount);
        /// <summary>
        /// The object comes back as an IUnknown wrapped in a runtime callable wrapper.
        /// Marshal.ReleaseComObject can release it when the caller needs the native reference
        /// dropped at once rather than at finalization.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceGetInternal([In] eMFDeviceType _eDevType, [MarshalAs(UnmanagedType.IUnknown)] out object _ppObject);
        /// <summary>
        /// Both strings are marshalled as BSTRs for the length of the call, and a null managed
        /// string arrives as a null BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceOpen([In, MarshalAs(UnmanagedType.BStr)] string _bsDeviceConfig, [In, MarshalAs(UnmanagedType.BStr)] string _bsPropsList);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceSet([In] eMFDeviceType _eDevType, [In] int _nIndex, [In, MarshalAs(UnmanagedType.BStr)] string _bsParam);
        /// <summary>
        /// The window handle is a 64-bit long, so an IntPtr handle must be widened with ToInt64
        /// before it is passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceShowProps([In] eMFDeviceType _eDevType, [In, MarshalAs(UnmanagedType.BStr)] string _bsPropsType, [In] long _lWndHandle);
        /// <summary>
        /// The audio properties struct is filled by the native side and copied out by value,
        /// together with the index and name of the matching entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void FormatAudioGet([In] eMFormatType _eFormatType, out M_AUD_PROPS _pAudProps, out int _pnIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void FormatAudioGetByIndex([In] eMFormatType _eFormatType, [In] int _nIndex, out M_AUD_PROPS _pAudProps, [MarshalAs(UnmanagedType.BStr)] out string _pbsName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void FormatAudioGetCount([In] eMFormatType _eFormatType, out int _pnCount);
        /// <summary>
        /// Passing by ref with [In] hands the native side the caller's struct as input only.
        /// Changes made on the native side are not promised to come back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void FormatAudioSet([In] eMFormatType _eFormatType, [In] ref M_AUD_PROPS _pAudProps);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void FormatVideoGet([In] eMFormatType _eFormatType, out M_VID_PROPS _pVidProps, out int _pnIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void FormatVideoGetByIndex([In] eMFormatType _eFormatType, [In] int _nIndex, out M_VID_PROPS _pVidProps, [MarshalAs(UnmanagedType.BStr)] out string _pbsName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void FormatVideoGetCount([In] eMFormatType _eFormatType, out int _pnCount);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void FormatVideoSet([In] eMFormatType _eFormatType, [In] ref M_VID_PROPS _pVidProps);
        /// <summary>
        /// Looks up one property value as a string, with the property name as the key.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsGet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [MarshalAs(UnmanagedType.BStr)] out string _pbsPropValue);
        /// <summary>
        /// Enumerates the entries under the node name given, returning each entry's name, value and
        /// an int flag. The count from PropsGetCount for the same node name gives how many entries
        /// there are to walk.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsGetByIndex([In, MarshalAs(UnmanagedType.BStr)] string _bsNodeName, [In] int _nIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsPropName, [MarshalAs(UnmanagedType.BStr)] out string _pbsPropValue, out int _pbNode);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsGetCount([In, MarshalAs(UnmanagedType.BStr)] string _bsNodeName, out int _pnCount);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsInfoGet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In] eMInfoType _eType, [MarshalAs(UnmanagedType.BStr)] out string _pbsInfo);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsOptionGet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, out int _pnOptionIdx, [MarshalAs(UnmanagedType.BStr)] out string _pbsOptionValue, [MarshalAs(UnmanagedType.BStr)] out string _pbsHelp);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsOptionGetByIndex([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In] int _nOptionIdx, [MarshalAs(UnmanagedType.BStr)] out string _pbsOptionValue, [MarshalAs(UnmanagedType.BStr)] out string _pbsHelp);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsOptionGetCount([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, out int _pnOptionCount);
        /// <summary>
        /// The option index refers to the same list that PropsOptionGetCount and
        /// PropsOptionGetByIndex enumerate for this property name.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsOptionSetByIndex([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In] int _nOptionInx);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsRemove([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsSet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In, MarshalAs(UnmanagedType.BStr)] string _bsPropValue);
        /// <summary>
        /// The frame goes across as a COM interface pointer, so the native side works on the same
        /// frame object, not on a copy. The wait limit is a 64-bit long, and the hints string is
        /// marshalled as a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ReceiverFramePut([In, MarshalAs(UnmanagedType.Interface)] MFFrame _pFrame, [In] long _rtMaxWait, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);
        /// <summary>
        /// Same frame hand-off as ReceiverFramePut, but the wait limit is a 32-bit int rather than
        /// a long.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ReceiverFramePutVB6([In, MarshalAs(UnmanagedType.Interface)] MFFrame _pFrame, [In] int _nMaxWaitMsec, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);
    }

    /// <summary>
    /// A second creatable COM class with its own CLSID. Its declared interfaces leave out IMFFormat
    /// and IMFReceiverVB6, so the format calls and the int-wait frame call are not available on
    /// this type at compile time.
    /// </summary>
    [TypeLibType((short) 2), ClassInterface((short) 0), ComImport, Guid("C08A798D-5CCF-4251-B22F-27AAA7ECABF3")]
    public class MFRendererBMDClass : IMFDevice, MFRendererBMD, IMFReceiver, IMFProps
    {
        /// <summary>
        /// Same runtime-forwarded stub pattern as the first renderer class, dispatched through this
        /// object's own IMFDevice implementation.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceClose();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceGet([In] eMFDeviceType _eDevType, out int _pnIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceGetByIndex([In] eMFDeviceType _eDevType, [In] int _nIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsName, out int _pbBusy);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceGetCount([In] eMFDeviceType _eDevType, out int _pnCount);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceGetInternal([In] eMFDeviceType _eDevType, [MarshalAs(UnmanagedType.IUnknown)] out object _ppObject);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceOpen([In, MarshalAs(UnmanagedType.BStr)] string _bsDeviceConfig, [In, MarshalAs(UnmanagedType.BStr)] string _bsPropsList);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceSet([In] eMFDeviceType _eDevType, [In] int _nIndex, [In, MarshalAs(UnmanagedType.BStr)] string _bsParam);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeviceShowProps([In] eMFDeviceType _eDevType, [In, MarshalAs(UnmanagedType.BStr)] string _bsPropsType, [In] long _lWndHandle);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsGet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [MarshalAs(UnmanagedType.BStr)] out string _pbsPropValue);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsGetByIndex([In, MarshalAs(UnmanagedType.BStr)] string _bsNodeName, [In] int _nIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsPropName, [MarshalAs(UnmanagedType.BStr)] out string _pbsPropValue, out int _pbNode);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsGetCount([In, MarshalAs(UnmanagedType.BStr)] string _bsNodeName, out int _pnCount);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsInfoGet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In] eMInfoType _eType, [MarshalAs(UnmanagedType.BStr)] out string _pbsInfo);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsOptionGet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, out int _pnOptionIdx, [MarshalAs(UnmanagedType.BStr)] out string _pbsOptionValue, [MarshalAs(UnmanagedType.BStr)] out string _pbsHelp);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsOptionGetByIndex([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In] int _nOptionIdx, [MarshalAs(UnmanagedType.BStr)] out string _pbsOptionValue, [MarshalAs(UnmanagedType.BStr)] out string _pbsHelp);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsOptionGetCount([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, out int _pnOptionCount);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsOptionSetByIndex([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In] int _nOptionInx);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsRemove([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PropsSet([In, MarshalAs(UnmanagedType.BStr)] string _bsPropName, [In, MarshalAs(UnmanagedType.BStr)] string _bsPropValue);
        /// <summary>
        /// This class has only the long-wait form of frame submission.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ReceiverFramePut([In, MarshalAs(UnmanagedType.Interface)] MFFrame _pFrame, [In] long _rtMaxWait, [In, MarshalAs(UnmanagedType.BStr)] string _bsHints);
    }

    /// <summary>
    /// A creatable COM class holding three kinds of side data, each keyed by a string ID: byte
    /// blocks, COM objects and strings. Each kind has a get by ID, a get by index and a set.
    /// </summary>
    [TypeLibType((short) 2), ClassInterface((short) 0), ComImport, Guid("8D54AB24-D639-4336-9C3A-17F2D0EAAFA0")]
    public class MFSideDataClass : IMFSideData, MFSideData
    {
        /// <summary>
        /// The data address comes back as a plain long together with its byte count. Reading it
        /// takes new IntPtr(value) and Marshal.Copy limited to that count.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void MFDataGet([In, MarshalAs(UnmanagedType.BStr)] string _bsDataID, out int _pcbANCData, out long _ppbANCData);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void MFDataGetByIndex([In] int _nIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsDataID, out int _pcbANCData, out long _ppbANCData);
        /// <summary>
        /// The byte count and the address travel as plain numbers, so the marshaller neither pins
        /// nor copies anything. The caller must keep the memory at that address valid and fixed for
        /// as long as the native side reads it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void MFDataSet([In, MarshalAs(UnmanagedType.BStr)] string _bsDataID, [In] int _cbANCData, [In] long _pbANCData);
        /// <summary>
        /// The object comes back wrapped as an IUnknown. The int argument is a flag that is passed
        /// straight through to the native side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void MFObjGet([In, MarshalAs(UnmanagedType.BStr)] string _bsObjID, [MarshalAs(UnmanagedType.IUnknown)] out object _ppObj, [In] int _bMakeFrameLocal);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void MFObjGetByIndex([In] int _nIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsObjID, [MarshalAs(UnmanagedType.IUnknown)] out object _ppObj, [In] int _bMakeFrameLocal);
        /// <summary>
        /// The object is passed as an IUnknown pointer, so any COM-visible object can be stored
        /// under the ID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void MFObjSet([In, MarshalAs(UnmanagedType.BStr)] string _bsObjID, [In, MarshalAs(UnmanagedType.IUnknown)] object _pObj);
        /// <summary>
        /// Returns the string stored under the ID, copied out of the native BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void MFStrGet([In, MarshalAs(UnmanagedType.BStr)] string _bsStrID, [MarshalAs(UnmanagedType.BStr)] out string _pbsString);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void MFStrGetByIndex([In] int _nIndex, [MarshalAs(UnmanagedType.BStr)] out string _pbsStrID, [MarshalAs(UnmanagedType.BStr)] out string _pbsString);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void MFStrSet([In, MarshalAs(UnmanagedType.BStr)] string _bsStrID, [In, MarshalAs(UnmanagedType.BStr)] string _bsString);
    }
}
