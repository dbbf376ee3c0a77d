/*
 * Marks a type as carrying a settable integer license identifier.
 */
namespace Selroro.Identity.Interfaces
{
    public interface ILicense
    {
        int LicenseId { get; set; }
    }
}
