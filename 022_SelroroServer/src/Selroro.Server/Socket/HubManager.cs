using Microsoft.AspNetCore.SignalR;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Setting;

namespace Selroro.Server.Socket;

/// <summary>
/// Pushes changes to the SignalR clients and publishes them through Redis: the hub method is the channel,
/// the message the JSON array of its arguments.
/// </summary>
public static partial class HubManager
{
    public static IHubContext<Hubs> Context { get; set; }

    public static PubSubManager PubSubManager { get; set; }

    public static void PushConfig()
    {
        Push("Config", new ConfigService().Read(true));
    }

    public static void PushInventory(ItemModels ms)
    {
        Push("Inventory", ms);
    }

    public static void PushInvoiceDisplay(Invoice invoice)
    {
        Push("InvoiceDisplay", invoice);
    }

    public static void PushWeight(string weight)
    {
        Push("Weight", weight);
    }

    public static void PushBarcode(string barcode)
    {
        Push("Barcode", barcode);
    }

    internal static void Push(string method, params object[] args)
    {
        Context?.Clients.All.SendCoreAsync(method, args).GetAwaiter().GetResult();
        PubSubManager?.Publish(method, args);
    }
}
