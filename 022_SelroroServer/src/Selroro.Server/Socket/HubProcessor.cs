namespace Selroro.Server.Socket;

/// <summary>
/// Tells the clients that the delivery orders or the queue changed; they read them again.
/// </summary>
public static class HubProcessor
{
    public static void PushDelivery()
    {
        HubManager.Push("Delivery");
    }

    public static void PushQueue()
    {
        HubManager.Push("Queue");
    }
}
