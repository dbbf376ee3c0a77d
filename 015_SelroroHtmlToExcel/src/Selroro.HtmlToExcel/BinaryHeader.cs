/*
 * Parses a PackedData byte buffer into a fixed header of version, type, count and size fields,
 * followed by all remaining bytes as Payload. Any read failure is wrapped in a CellDataException.
 */
using System;
using System.IO;

internal struct BinaryHeader
{
    public short MajorVersion;

    public short MinorVersion;

    public byte Type;

    public byte SubType;

    public short Count;

    public int Size;

    public byte[] Payload;

    public BinaryHeader(PackedData b)
    {
        System.IO.Stream input = new System.IO.MemoryStream(b.ark);
        System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(input);
        try
        {
            // The header takes 12 bytes, read little-endian in this order (2+2+1+1+2+4).
            // Everything after byte 12 becomes Payload, so a 20-byte buffer yields an 8-byte
            // payload.
            MajorVersion = binaryReader.ReadInt16();
            MinorVersion = binaryReader.ReadInt16();
            Type = binaryReader.ReadByte();
            SubType = binaryReader.ReadByte();
            Count = binaryReader.ReadInt16();
            Size = binaryReader.ReadInt32();
            Payload = new byte[input.Length - input.Position];
            Payload = binaryReader.ReadBytes((int)(input.Length - input.Position));
        }
        catch(System.Exception ex)
        {
            // A buffer shorter than 12 bytes ends up here, with the original exception kept as the
            // inner exception.
            throw new CellDataException(StringLookup.ain(-2058737472), ex);
        }
    }
}
