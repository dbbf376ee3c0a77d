using System;

namespace Selroro.Server.Infrastructure;

public static class AppSpace
{
    // The ServiceStack and HTML-to-Excel licence keys are not part of this repository.
    public const string ServicestackLicence = "";
    public const string HtmlToExceltLicence = "";

    // The identity server's addresses come from the settings AppSpace__IdentityServerTestUrl and
    // AppSpace__IdentityServerProductionUrl.
    public static string IdentityServerTestUrl => Environment.GetEnvironmentVariable("AppSpace__IdentityServerTestUrl");
    public static string IdentityServerProductionUrl => Environment.GetEnvironmentVariable("AppSpace__IdentityServerProductionUrl");

    public static class InvoicePath
    {
        // The shop logo printed on invoices, under the content root (as Location.Logo()).
        public const string Logo = "/media/shop/logo.png";
    }
}
