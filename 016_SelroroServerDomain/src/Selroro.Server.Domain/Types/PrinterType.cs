/*
 * The members are numbered 0 to 3, and RECEIPT is the default value.
 */
namespace Selroro.Server.Domain.Types
{
    public enum PrinterType
    {
        RECEIPT,
        Kitchen,
        Bar,
        Service
    }
}
