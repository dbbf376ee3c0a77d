/// <summary>
/// Pairs a short Id with an iq constructed from the given int.
/// </summary>
internal struct IndexEntry
{
    public short Id;

    public iq Block;

    public IndexEntry(short b, int e)
    {
        Id = b;
        Block = new iq(e);
    }
}
