/*
 * Pushes the users as userService reads them, under the hub method name "User".
 */
using Selroro.Server.Service.Implementation.User;

namespace Selroro.Server.Socket;

public static partial class HubManager
{
    public static void PushUser(UserService userService)
    {
        Push("User", userService.Read());
    }
}
