/*
 * Reads a record from a byte block as an EntryReader header followed by one 8-byte double. Any
 * failure while reading, such as a block too short for the double, is rethrown as
 * CellDataException with the original as its inner exception.
 */
using System;
using System.IO;
using System.Web;
using Selroro.HtmlToExcel.Excel;


	internal struct PairRecord
	{
    public EntryReader Header;
    public double Value;

    public PairRecord(PackedData data)
    {
      try
      {
        BinaryReader objReader = new BinaryReader(new MemoryStream(data.ark));
        this.Header = new EntryReader(objReader);
        this.Value = (double)objReader.ReadDouble();
      }
      catch (Exception ex)
      {
        throw new CellDataException(StringLookup.ain(-2058726621), ex);
      }
    }

  }
