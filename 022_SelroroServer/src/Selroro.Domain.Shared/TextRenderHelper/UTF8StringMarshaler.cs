/*
 * Converts managed strings to null-terminated UTF-8 buffers in unmanaged memory and back, as a
 * custom marshaler for interop calls. One shared instance serves every call, and buffers allocated
 * with AllocHGlobal are released in CleanUpNativeData with FreeHGlobal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace Selroro.Server.Helper;
public class UTF8StringMarshaler : ICustomMarshaler
{
    private static readonly UTF8StringMarshaler Utf8StringMarshaler = new UTF8StringMarshaler();

    public void CleanUpManagedData(object ManagedObj)
    {
    }

    public void CleanUpNativeData(IntPtr pNativeData)
    {
        //must implement
        Marshal.FreeHGlobal(pNativeData);
    }

    public int GetNativeDataSize()
    {
        return -1;
    }

    public IntPtr MarshalManagedToNative(object ManagedObj)
    {
        if (ManagedObj == null)
            return IntPtr.Zero;

        // Only strings are accepted; any other non-null type throws InvalidOperationException.
        if (!(ManagedObj is string))
        {
            throw new InvalidOperationException();
        }

        // null terminated byte buffer
        byte[] strbuf = Encoding.UTF8.GetBytes(ManagedObj as string);
        // One extra byte holds the terminator; for example "é" encodes to 2 bytes, so 3 are
        // allocated.
        IntPtr buffer = Marshal.AllocHGlobal(strbuf.Length + 1);
        Marshal.Copy(strbuf, 0, buffer, strbuf.Length);

        //write the terminating null
        Marshal.WriteByte(buffer, strbuf.Length, 0);

        return buffer;
    }

    public object MarshalNativeToManaged(IntPtr pNativeData)
    {
        if (pNativeData == IntPtr.Zero)
        {
            return null;
        }

        List<byte> buffer = new List<byte>();

        int pos = 0;

        // Scans byte by byte until the first zero, so the native data must be null-terminated; the
        // terminator is left out of the result.
        while (true)
        {
            byte c = Marshal.ReadByte(pNativeData, pos);

            if (c == 0)
            {
                break;
            }

            pos++;
            buffer.Add(c);
        }

        return Encoding.UTF8.GetString(buffer.ToArray(), 0, buffer.Count);
    }

    public static ICustomMarshaler GetInstance(string cookie)
    {
        return Utf8StringMarshaler;
    }
}
