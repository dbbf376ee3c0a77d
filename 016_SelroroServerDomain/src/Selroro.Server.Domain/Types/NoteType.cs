/*
 * NOTE is 0 and the default value, and QUANTITY is 1.
 */
namespace Selroro.Server.Domain.Types
{
    public enum NoteType
    {
        NOTE,
        QUANTITY
    }
}
