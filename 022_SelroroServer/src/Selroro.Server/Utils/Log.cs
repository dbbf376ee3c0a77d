namespace Selroro.Server.Utils
{
    /// <summary>The server's log is the bot core's (Selroro.Bot.Core.Logging.Log, started by BotConfiguration.Init).</summary>
    public class Log : Selroro.Bot.Core.Logging.Log
    {
    }
}
