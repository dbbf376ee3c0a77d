/*
 * The seven base states run from None (0) to Selected (6), and the rest are aliases. For example,
 * Paid and Updated both equal Modified (3), so a stored 3 cannot tell them apart.
 */
namespace Selroro.Server.Domain.Enum.State
{
    public enum ObjectState
    {
        None,
        Unchanged,
        Added,
        Modified,
        Deleted,
        Cancelled,
        Selected,
        New = Added,
        Create = Added,
        Printed = Added,
        Active = Added,
        Updated = Modified,
        NoChange = Unchanged,
        Delete = Deleted,
        Paid = Modified,
        Void = Deleted
    }
}
