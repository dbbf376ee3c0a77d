/*
 * Parses a byte block into a table made of two 16-bit header fields, then 6-byte records, then a
 * 16-bit checksum. Each record is a 16-bit value followed by a 32-bit value, and as many are read
 * as fit once 6 bytes are set aside. The checksum is read straight after the records, and any read
 * failure is rethrown as CellDataException.
 */
using System;
using System.IO;

  internal struct LookupTable
  {
    public short Version;
    public short Flags;
    public IndexEntry[] Records;
    public short Checksum;
    private int recordCount;

    public LookupTable(PackedData data)
    {
      try
      {
        Stream objStream = new MemoryStream(data.ark);
        BinaryReader objBinaryReader = new BinaryReader(objStream);
        this.Version = objBinaryReader.ReadInt16();
        this.Flags = objBinaryReader.ReadInt16();
        // The header and checksum take 6 bytes, so an 18-byte block gives (18 - 6) / 6 = 2
        // records. A 20-byte block also gives 2, and its last two bytes are never read.
        this.recordCount = (int) (objStream.Length - 6L) / 6;
        this.Records = new IndexEntry[this.recordCount];
        for (int index = 0; index < this.recordCount; ++index)
          this.Records[index] = new IndexEntry(objBinaryReader.ReadInt16(), objBinaryReader.ReadInt32());
        this.Checksum = objBinaryReader.ReadInt16();
      }
      catch (Exception ex)
      {
        throw new CellDataException(StringLookup.ain(-2058726431), ex);
      }
    }
  }
