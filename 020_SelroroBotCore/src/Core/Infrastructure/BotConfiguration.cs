using System.IO;
using Selroro.Bot.Core.Logging;

namespace Selroro.Bot.Core.Infrastructure
{
    public static class BotConfiguration
    {
        /// <summary>
        /// Sets the bot's files under the application root and starts its logger:
        /// {root}/log/bot_{date}.logs.
        /// </summary>
        public static void Init(string root)
        {
            var folder = Path.Combine(root, "log");
            Directory.CreateDirectory(folder);
            g._loggerfile = Path.Combine(folder, "bot");
            Log.Init();
        }
    }
}
