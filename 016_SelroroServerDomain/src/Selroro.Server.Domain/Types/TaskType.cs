/*
 * One value, 0, which both Report and the lowercase alias report name.
 */
namespace Selroro.Server.Domain.Types
{
    public enum TaskType
    {
        Report,
        report = Report
    }
}
