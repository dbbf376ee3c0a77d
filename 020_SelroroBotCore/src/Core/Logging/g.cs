namespace Selroro.Bot.Core
{
    public static class g
    {
        /// <summary>Path and name prefix of the bot's log files (Log.Init adds the date).</summary>
        public static string _loggerfile { get; set; }
    }
}
