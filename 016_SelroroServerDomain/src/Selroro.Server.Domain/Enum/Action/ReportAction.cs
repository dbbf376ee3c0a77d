/*
 * The members are numbered 0 to 2, and GENERATE is the default value.
 */
namespace Selroro.Server.Domain.Enum.Action
{
    public enum ReportAction
    {
        GENERATE,
        PRINT,
        EMAIL
    }
}
