// Stand-in for the licensing part of Limilabs Ftp.dll (not served). There is no Limilabs licence
// here, so the status is never Valid and Startup.Global() stops at its check, as it does without one.
namespace Limilabs.FTP.Licensing
{
    public enum LicenseStatus
    {
        Valid,
        NoLicense
    }

    public static class LicenseHelper
    {
        public static LicenseStatus GetLicenseStatus()
        {
            return LicenseStatus.NoLicense;
        }
    }
}
