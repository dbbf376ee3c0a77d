/*
 * Kinds of device; Unknown is zero, so it is the default.
 */
namespace Selroro.Bot.Core.Model
{
    public enum DeviceType
    {
        Unknown = 0,
        Selroro,
        Emenu,
        CustomerDisplay,
		KitchenDisplay
    }
}
