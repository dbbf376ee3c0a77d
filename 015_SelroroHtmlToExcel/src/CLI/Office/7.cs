/*
 * Extends BinaryRecordWriter so that every typed Write is turned into bytes and passed through the
 * encryptor before reaching the base writer. Length-reporting writes also tell the encryptor their
 * byte count through aje. ReserveFixup writes zero placeholders and queues their positions.
 * PatchFixup overwrites the oldest queued placeholder, so reservations and patches pair up
 * first-in, first-out.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using Selroro.HtmlToExcel.Excel;

internal sealed class FixupWriter : BinaryRecordWriter
{
    private ValueEncryptor encryptor;

    public FixupWriter(Stream stream, ValueEncryptor encryptor) : base(stream)
    {
        this.encryptor = encryptor;
    }

    /// <summary>
    /// Passes the encryptor the byte count before the base write: 4 here, 2 for a short, and the
    /// array length for bytes.
    /// </summary>
    public override void WriteWithLength(int value)
    {
        this.encryptor.aje(4);
        base.WriteWithLength(value);
    }

    public override void WriteWithLength(short value)
    {
        this.encryptor.aje(2);
        base.WriteWithLength(value);
    }

    public override void WriteWithLength(byte[] value)
    {
        this.encryptor.aje(value.Length);
        // Calls base.Write directly, so these bytes do not pass through this class's Encrypt.
        base.Write(value);
    }

    /// <summary>
    /// The zeros go straight to BaseStream without Encrypt. The queued entry stores the position
    /// together with bew(length) for use when the value is patched.
    /// </summary>
    public override void ReserveFixup(int length)
    {
        this.aso.Enqueue(new PendingFixup((int) base.BaseStream.Position, this.encryptor.bew(length)));
        base.BaseStream.Write(new byte[length], 0, length);
    }

    /// <summary>
    /// Needs a pending reservation, or Dequeue throws InvalidOperationException, and the stream
    /// must be seekable. The four bytes of the int are always written, each XORed with the matching
    /// byte of ava, so ava needs at least four bytes. With value 1 on a little-endian machine,
    /// bytes 01 00 00 00 are XORed with ava[0] to ava[3]. The stream then returns to its end so
    /// later writes append.
    /// </summary>
    public override void PatchFixup(int value)
    {
        PendingFixup fixup = this.aso.Dequeue();
        base.BaseStream.Seek((long) fixup.auz, SeekOrigin.Begin);
        byte[] bytes = BitConverter.GetBytes(value);
        for (int i = 0; i < bytes.Length; i++)
        {
            base.BaseStream.WriteByte((byte) (bytes[i] ^ fixup.ava[i]));
        }
        base.BaseStream.Seek(0L, SeekOrigin.End);
    }

    public override void Write(bool value)
    {
        base.Write(this.Encrypt(value));
    }

    public override void Write(byte value)
    {
        base.Write(this.Encrypt(value));
    }

    public override void Write(char value)
    {
        base.Write(this.Encrypt(value));
    }

    public override void Write(byte[] value)
    {
        base.Write(this.Encrypt(value));
    }

    public override void Write(double value)
    {
        base.Write(this.Encrypt(value));
    }

    public override void Write(char[] value)
    {
        base.Write(this.Encrypt(value));
    }

    public override void Write(short value)
    {
        base.Write(this.Encrypt(value));
    }

    public override void Write(int value)
    {
        base.Write(this.Encrypt(value));
    }

    public override void Write(long value)
    {
        base.Write(this.Encrypt(value));
    }

    public override void Write(sbyte value)
    {
        base.Write(this.Encrypt(value));
    }

    public override void Write(float value)
    {
        base.Write(this.Encrypt(value));
    }

    public override void Write(string value)
    {
        base.Write(this.Encrypt(value));
    }

    public override void Write(ushort value)
    {
        base.Write(this.Encrypt(value));
    }

    public override void Write(uint value)
    {
        base.Write(this.Encrypt(value));
    }

    public override void Write(ulong value)
    {
        base.Write(this.Encrypt(value));
    }

    /// <summary>
    /// Chooses the bytes by runtime type. A byte becomes one byte. Bool, char and the other numeric
    /// types go through BitConverter in machine byte order. String and char[] go through
    /// ByteEncoder, and byte[] is returned unchanged. Any other type yields an empty array.
    /// </summary>
    private byte[] ToBytes(object value)
    {
        if (value is byte)
        {
            return new byte[] { (byte) value };
        }
        if (value is bool)
        {
            return BitConverter.GetBytes((bool) value);
        }
        if (value is char)
        {
            return BitConverter.GetBytes((char) value);
        }
        if (value is double)
        {
            return BitConverter.GetBytes((double) value);
        }
        if (value is float)
        {
            return BitConverter.GetBytes((float) value);
        }
        if (value is int)
        {
            return BitConverter.GetBytes((int) value);
        }
        if (value is long)
        {
            return BitConverter.GetBytes((long) value);
        }
        if (value is short)
        {
            return BitConverter.GetBytes((short) value);
        }
        if (value is uint)
        {
            return BitConverter.GetBytes((uint) value);
        }
        if (value is ulong)
        {
            return BitConverter.GetBytes((ulong) value);
        }
        if (value is ushort)
        {
            return BitConverter.GetBytes((ushort) value);
        }
        if (value is string)
        {
            return ByteEncoder.GetBytes(value as string);
        }
        if (value is char[])
        {
            return ByteEncoder.GetBytes(value as char[]);
        }
        if (value is byte[])
        {
            return (byte[]) value;
        }
        return new byte[0];
    }

    /// <summary>
    /// Every typed Write override routes through here, so all of their bytes are transformed by the
    /// encryptor.
    /// </summary>
    private byte[] Encrypt(object value)
    {
        return this.encryptor.__n3fce1f007650f73672c98191(this.ToBytes(value));
    }
}
