using Microsoft.AspNetCore.SignalR;

namespace Selroro.Server.Socket;

/// <summary>
/// The SignalR hub the POS clients connect to; the server pushes to them through HubManager.
/// </summary>
public class Hubs : Hub
{
}
