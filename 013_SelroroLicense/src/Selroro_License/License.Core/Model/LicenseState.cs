/*
 * The numbers are fixed explicitly, and default(LicenseState) is NotFound because NotFound is 0.
 */
namespace Selroro.License.Core.Model
{
    public enum LicenseState
    {
        NotFound = 0,
        Invalid = 1,
        Valid = 2
    }
}
