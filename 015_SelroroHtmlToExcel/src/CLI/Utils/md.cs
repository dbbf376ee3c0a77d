/*
 * Converts between strings and bytes using a process-wide code page. The code page starts as the
 * current culture's OEM code page and can be changed with SetCodePage. The flagged variants switch
 * to UTF-8 when bit 2048 of flags is set. Null input gives an empty string or empty byte array
 * rather than an exception.
 */
using System;
using System.Data;
using System.Text;
using Selroro.HtmlToExcel.Excel;


	internal sealed class TextCodec
	{
    private TextCodec() { }

    /// <summary>
    /// Read once, during type initialisation, on whichever thread first touches this type.
    /// SetCodePage then changes it for every caller.
    /// </summary>
    private static int codePage = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.OEMCodePage;

    public static int GetCodePage()
    {
      return codePage;
    }
    public static void SetCodePage(int value)
    {
      codePage = value;
    }

    /// <summary>
    /// Decodes only the first count bytes, and a count beyond the array length throws.
    /// </summary>
    public static string DecodeBytes(byte[] data, int count)
    {
      if (data == null)
      {
        return String.Empty;
      }
      return Encoding.GetEncoding(GetCodePage()).GetString(data, 0, count);
    }

    public static string DecodeAll(byte[] data)
    {
      if (data == null)
      {
        return String.Empty;
      }
      return DecodeBytes(data, data.Length);
    }

    /// <summary>
    /// With flags 0x0800 the bytes decode as UTF-8, while flags 0 uses the current code page.
    /// </summary>
    public static string DecodeWithFlags(int flags, byte[] data, int count)
    {
      if (data == null)
      {
        return String.Empty;
      }
      if ((flags & 2048) != 0)
      {
        return Encoding.UTF8.GetString(data, 0, count);
      }
      return DecodeBytes(data, count);
    }

    public static string DecodeFlagged(int flags, byte[] data)
    {
      if (data == null)
      {
        return String.Empty;
      }
      if ((flags & 2048) != 0)
      {
        return Encoding.UTF8.GetString(data, 0, data.Length);
      }
      return DecodeBytes(data, data.Length);
    }

    public static byte[] EncodeString(string text)
    {
      if (text == null)
      {
        return new byte[0];
      }
      return Encoding.GetEncoding(GetCodePage()).GetBytes(text);
    }

    /// <summary>
    /// Applies the same flag rule as the decoders, so text encoded with a given flags value decodes
    /// with the same flags.
    /// </summary>
    public static byte[] EncodeFlagged(int flags, string text)
    {
      if (text == null)
      {
        return new byte[0];
      }
      if ((flags & 2048) != 0)
      {
        return Encoding.UTF8.GetBytes(text);
      }
      return EncodeString(text);
    }

  }
