/*
 * Tunnel record with url, account and password, owning license id, MySQL TCP port and a delete
 * flag; PluginModel and TunnelResponse embed it.
 */
namespace Selroro.Server.Domain.Models
{
    public class TunnelModel
    {
        public int id { get; set; }                      
        public string url { get; set; }                  
        public string auth_account { get; set; }         
        public string auth_password { get; set; }        
        public int license_id { get; set; }              
        public int tcp_port_mysql { get; set; }            
        public bool is_delete { get; set; }              
    }
}
