/// <summary>
/// Holds a byte buffer, either taken from a PackedData or two zero bytes by default, and writes it
/// as the short 34, the short buffer length and then the raw bytes.
/// </summary>
internal sealed class BlobRecord
{
    private byte[] data;

    public BlobRecord(PackedData b)
    {
        data = new byte[(int)b.arj];
        data = b.ark;
    }

    public BlobRecord()
    {
        data = new byte[2];
    }

    public void Write(BinaryRecordWriter b)
    {
        b.__n3f91110e5dbdbd14b7060458((short)34);
        b.__n3f91110e5dbdbd14b7060458((short)data.Length);
        b.Write(data);
    }
}
