namespace Selroro.Server.Domain.Models
{
    public class RestConnModel
    {
        public string uri { get; set; }
        public string url { get; set; }
        public string auth_account { get; set; }
        public string auth_password { get; set; }
        public int time_out { get; set; }
    }
}
