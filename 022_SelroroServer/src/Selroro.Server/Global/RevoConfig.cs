/*
 * Declares a class whose only member is an empty constructor.
 */
using Selroro.Server.Helper;

namespace Selroro.Server.Global;

public class RevoConfig
{
    public RevoConfig()
    {
    }
}
