/*
 * Extends RestConnection with an integer time_out.
 */
namespace Selroro.Server.Domain.Models
{
    public class RestConnModel : Selroro.Bot.Core.Model.RestConnection
    {
        public int time_out { get; set; }
    }
}
