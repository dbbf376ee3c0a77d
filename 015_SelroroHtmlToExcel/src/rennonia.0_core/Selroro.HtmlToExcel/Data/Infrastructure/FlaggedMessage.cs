/// <summary>
/// Holds a message, passed to MessageBase, plus a boolean flag fixed at construction.
/// </summary>
internal sealed class FlaggedMessage : MessageBase
{
    private bool flag;

    public FlaggedMessage(string message, bool flag) : base(message)
    {
        this.flag = flag;
    }

    public bool IsFlagged()
    {
        return flag;
    }
}
