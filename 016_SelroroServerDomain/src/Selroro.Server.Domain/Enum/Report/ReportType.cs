/*
 * The members are numbered 0 to 3, and SUMMARY is the default value.
 */
namespace Selroro.Server.Domain.Enum.Report
{
    public enum ReportType
    {
        SUMMARY,
        ITEMIZED,
        INVOICE,
        ONDUTY
    }
}
