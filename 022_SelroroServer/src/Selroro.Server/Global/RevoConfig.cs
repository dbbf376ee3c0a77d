using Selroro.Data;
using Selroro.Data.Repositories.Interfaces;
using Selroro.Server.Helper;
using Selroro.Server.Services;

namespace Selroro.Server.Global;

public class RevoConfig
{
    public RevoConfig()
    {
    }
}
