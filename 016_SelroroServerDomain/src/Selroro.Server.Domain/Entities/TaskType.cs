namespace Selroro.Server.Domain.Entities
{
    public enum TaskType
    {
        Report,
        report = Report
    }
}
