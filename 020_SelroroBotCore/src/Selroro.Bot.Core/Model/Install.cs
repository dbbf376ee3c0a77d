namespace Selroro.Bot.Core.Model
{
    /// <summary>
    /// The bot's request to install the server's database for a deploy channel, answered with the
    /// database version reached or the error met.
    /// </summary>
    public class Install
    {
        public string channel { get; set; }
        public string db_version { get; set; }
        public string error { get; set; }
    }
}
