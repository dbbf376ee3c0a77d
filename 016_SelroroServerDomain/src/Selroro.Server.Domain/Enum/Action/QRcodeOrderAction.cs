/*
 * APPROVE is 0 and the default value, and DELETE is 1.
 */
namespace Selroro.Server.Domain.Enum.Action
{
    public enum QRcodeOrderAction
    {
        APPROVE,
        DELETE
    }
}
