/*
 * Item is 0 and the default value, and QRCODE_ORDERING_LOGO is 1.
 */
namespace Selroro.Server.Domain.Types
{
    public enum FileKind
    {
        Item,
        QRCODE_ORDERING_LOGO
    }
}
