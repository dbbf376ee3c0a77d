/*
 * The members are numbered 0 to 2, and HTML is the default.
 */
namespace Selroro.Server.Domain.Types
{
    public enum DocumentType
    {
        HTML,
        PDF,
        EXCEL
    }
}
