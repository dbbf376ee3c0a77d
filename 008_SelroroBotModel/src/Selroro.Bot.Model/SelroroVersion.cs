/*
 * Groups version strings for the server, the electron component and the database, giving current
 * and target values for the last two, plus the channel and an error slot.
 */
namespace Selroro.Bot.Model
{
    public class SelroroVersion
    {
        public string channel { get; set; } 
        public string selroro_server { get; set; }
        public string selroro_electron_current { get; set; }
        public string selroro_electron_target { get; set; }
        public string selroro_database_current { get; set; }
        public string selroro_database_target { get; set; }

        public Interfaces.ErrorModel error { get; set; }
    }
}
