/*
 * Collects output bytes in a fixed buffer between a read cursor, start, and a write cursor, end.
 * It accepts whole-byte writes and also has a least-significant-bit-first accumulator that is
 * emptied two bytes at a time. Callers drain the buffer with ReadBytes or ToArray, which reset the
 * cursors once everything has been read.
 */
using System;

	internal class BitWriter
	{
    private byte[] buffer;
    private int start;
    private int end;
    private uint bitBuffer;
    private int bitCount;

    public BitWriter() : this(4096)
    {
    }

    /// <summary>
    /// The buffer never grows, so writing past size bytes throws IndexOutOfRangeException.
    /// </summary>
    public BitWriter(int size)
    {
      this.buffer = new byte[size];
    }

    public void Reset()
    {
      this.start = this.end = this.bitCount = 0;
    }

    /// <summary>
    /// Whole-byte writes go straight to the buffer and ignore pending bits, so callers must call
    /// FlushBits first to keep bits and bytes in order.
    /// </summary>
    public void WriteByte(int value)
    {
      this.buffer[this.end++] = (byte) value;
    }

    public void WriteShort(int value)
    {
      this.buffer[this.end++] = (byte) value;
      this.buffer[this.end++] = (byte) (value >> 8);
    }

    public void WriteInt(int value)
    {
      this.buffer[this.end++] = (byte) value;
      this.buffer[this.end++] = (byte) (value >> 8);
      this.buffer[this.end++] = (byte) (value >> 16);
      this.buffer[this.end++] = (byte) (value >> 24);
    }

    public void WriteBytes(byte[] source, int offset, int length)
    {
      Array.Copy(source, offset, this.buffer, this.end, length);
      this.end += length;
    }

    public int GetBitCount()
    {
      return this.bitCount;
    }

    /// <summary>
    /// Writes one byte for 1 to 8 pending bits and two bytes for 9 to 15, padding with zero bits,
    /// then clears the accumulator.
    /// </summary>
    public void FlushBits()
    {
      if (this.bitCount > 0)
      {
        this.buffer[this.end++] = (byte) this.bitBuffer;
        if (this.bitCount > 8)
        {
          this.buffer[this.end++] = (byte) (this.bitBuffer >> 8);
        }
      }
      this.bitBuffer = 0u;
      this.bitCount = 0;
    }

    /// <summary>
    /// New bits are placed above the pending ones. value must fit in count bits, because higher
    /// bits are ORed in too, and a count of up to 16 keeps the accumulator under 32 bits. Example:
    /// WriteBits(1, 3) then WriteBits(0x1FFF, 13) gives 0xFFF9 with 16 bits, so F9 and FF are
    /// written and the accumulator is empty again.
    /// </summary>
    public void WriteBits(int value, int count)
    {
      this.bitBuffer |= (uint) (value << this.bitCount);
      this.bitCount += count;
      if (this.bitCount >= 16)
      {
        this.buffer[this.end++] = (byte) this.bitBuffer;
        this.buffer[this.end++] = (byte) (this.bitBuffer >> 8);
        this.bitBuffer >>= 16;
        this.bitCount -= 16;
      }
    }

    public void WriteBigEndianShort(int value)
    {
      this.buffer[this.end++] = (byte) (value >> 8);
      this.buffer[this.end++] = (byte) value;
    }

    /// <summary>
    /// Checks only end, so after reads that leave start equal to a non-zero end, it still reports
    /// data.
    /// </summary>
    public bool IsEmpty()
    {
      return this.end == 0;
    }

    /// <summary>
    /// One whole pending byte is moved into the buffer first. If fewer bytes are available than
    /// requested, all of them are copied and both cursors reset, so 10 available and 16 requested
    /// returns 10. Requesting exactly the available count moves start to end without a reset.
    /// </summary>
    public int ReadBytes(byte[] target, int offset, int length)
    {
      if (this.bitCount >= 8)
      {
        this.buffer[this.end++] = (byte) this.bitBuffer;
        this.bitBuffer >>= 8;
        this.bitCount -= 8;
      }
      int available = this.end - this.start;
      if (length > available)
      {
        length = available;
        Array.Copy(this.buffer, this.start, target, offset, length);
        this.start = 0;
        this.end = 0;
      }
      else
      {
        Array.Copy(this.buffer, this.start, target, offset, length);
        this.start += length;
      }
      return length;
    }

    /// <summary>
    /// Returns the unread bytes and resets the cursors. Bits still in the accumulator are neither
    /// included nor cleared.
    /// </summary>
    public byte[] ToArray()
    {
      byte[] result = new byte[this.end - this.start];
      Array.Copy(this.buffer, this.start, result, 0, result.Length);
      this.start = 0;
      this.end = 0;
      return result;
    }
  }
