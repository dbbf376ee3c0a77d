namespace Selroro.Server.Domain.Types
{
    /// <summary>Image file format.</summary>
    public enum Format
    {
        Png
    }
}
