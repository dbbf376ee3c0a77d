namespace Selroro.Domain.Shared
{
    /// <summary>A row that is deleted by marking it, not by removing it.</summary>
    public interface IDelete
    {
        bool IsDelete { get; set; }
    }
}
