namespace Selroro.Server.Domain.Enum.State
{
    public enum ObjectState
    {
        None,
        Unchanged,
        Added,
        Modified,
        Deleted,
        Printed,
        Void,
        Paid,
        Cancelled,
        Active,
        Selected,
        New = Added,
        Create = Added,
        Updated = Modified,
        NoChange = Unchanged,
        Delete = Deleted
    }
}
