/*
 * Gives every folder, file and URL path the server uses from one place, so a media folder and its
 * route stay in step. For example, media/report is written by the report services and served at
 * /media/report. Methods read AppDb.path_root on each call rather than caching it.
 */
using System.IO;
using Selroro.Server.Infrastructure;

namespace Selroro.Server.Global;

/// <summary>
/// Folders and files under the content root (AppDb.path_root). Folders are relative to it (Startup joins them
/// to it and creates them); files are full paths; routes are the request paths the file servers answer on.
/// </summary>
public static class Location
{
    #region Folder

    public static string Xml() => "xml";
    public static string Ssor() => "ssor";
    public static string Ssoc() => "ssoc";
    public static string Download() => "download";
    public static string DsCache() => "dscache";
    public static string IngenuityMobile() => "ingenuity_mobile";
    public static string Resource() => "res";

    public static string Log() => "log";
    /// <summary>
    /// Path.Join uses the platform separator, so this gives log\pos on Windows and log/pos on
    /// Linux.
    /// </summary>
    public static string LogPos() => Path.Join(Log(), "pos");
    public static string LogKitchen() => Path.Join(Log(), "kitchen");
    public static string LogGto() => Path.Join(Log(), "gto");

    public static string Media() => "media";
    public static string MediaCategory() => Path.Join(Media(), "category");
    public static string MediaProduct() => Path.Join(Media(), "product");
    public static string MediaCombo() => Path.Join(Media(), "combo");
    public static string MediaCombos() => Path.Join(Media(), "combos");
    public static string MediaTags() => Path.Join(Media(), "tags");
    public static string MediaUsers() => Path.Join(Media(), "users");
    public static string MediaDevice() => Path.Join(Media(), "device");
    public static string MediaShop() => Path.Join(Media(), "shop");
    public static string MediaCustomer() => Path.Join(Media(), "customer");
    public static string MediaReport() => Path.Join(Media(), "report");
    public static string TaxCalculationMedia() => Path.Join(Media(), "tax");
    public static string QrcodeMedia() => Path.Join(Media(), "qrcode");
    /// <summary>
    /// ShopLogo is the same folder as MediaShop, so Logo() resolves to media/shop/logo.png under
    /// the root.
    /// </summary>
    public static string ShopLogo() => MediaShop();

    /// <summary>
    /// Unlike the folder names above, these three include the content root. Report is a separate
    /// folder from MediaReport, the media/report folder that TempReport writes to.
    /// </summary>
    public static string Report() => Path.Combine(AppDb.path_root, "report");
    public static string Templates() => Path.Combine(AppDb.path_root, Resource(), "templates");
    /// <summary>
    /// Job ends with a directory separator, so callers can append a file name directly.
    /// </summary>
    public static string Job() => Path.Combine(AppDb.path_root, "job") + Path.DirectorySeparatorChar;

    #endregion

    #region Route

    /// <summary>
    /// Each route mirrors a media folder above: MediaReport, TaxCalculationMedia, QrcodeMedia and
    /// ShopLogo.
    /// </summary>
    public static string MediaReportRoute() => "/media/report";
    public static string TaxCalculationMediaRoute() => "/media/tax";
    public static string QrcodeMediaRoute() => "/media/qrcode";
    public static string ShopLogoRoute() => "/media/shop";

    #endregion

    #region File

    public static string ConfigurationFile(string filename) => Path.Combine(AppDb.path_root, filename);
    public static string Item(string filename) => Path.Combine(AppDb.path_root, MediaProduct(), filename);
    public static string CategoryRow(string filename) => Path.Combine(AppDb.path_root, MediaCategory(), "row", filename);
    public static string CategoryGrid(string filename) => Path.Combine(AppDb.path_root, MediaCategory(), "grid", filename);
    /// <summary>
    /// Payment method images sit directly in the media folder, not in a subfolder.
    /// </summary>
    public static string PaymentMethod(string filename) => Path.Combine(AppDb.path_root, Media(), filename);
    public static string Logo() => Path.Combine(AppDb.path_root, ShopLogo(), "logo.png");
    public static string QRcodeOrderLogo() => Path.Combine(AppDb.path_root, QrcodeMedia(), "logo.png");
    /// <summary>
    /// Signature adds the .png extension itself, so name is given without it; for example,
    /// "cashier" gives {root}/res/sign/cashier.png.
    /// </summary>
    public static string Signature(string name) => Path.Combine(AppDb.path_root, Resource(), "sign", name + ".png");
    public static string GTO(string filename) => Path.Combine(AppDb.path_root, LogGto(), filename);
    /// <summary>
    /// Example: TempReport("{GUID}.html") gives {root}/media/report/{GUID}.html, the file the HTML,
    /// Excel and PDF report steps share.
    /// </summary>
    public static string TempReport(string filename) => Path.Combine(AppDb.path_root, MediaReport(), filename);
    /// <summary>
    /// Zebra label templates and the files made from them are kept apart in the template and temp
    /// folders under res/zebra.
    /// </summary>
    public static string TemplatePrintZebra(string filename) => Path.Combine(AppDb.path_root, Resource(), "zebra", "template", filename);
    public static string TempPrintZebra(string filename) => Path.Combine(AppDb.path_root, Resource(), "zebra", "temp", filename);
    public static string NativeZPrint() => Path.Combine(AppDb.path_root, Resource(), "zebra", "ZPrint.exe");

    #endregion
}
