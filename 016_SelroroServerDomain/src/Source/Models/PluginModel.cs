/*
 * Describes a plugin: its package and program, type, version and os, the start command with
 * arguments, working directory and daemon flag, a setup string, a uniqueness flag and an optional
 * tunnel; PluginModels wraps an array of them.
 */
using Selroro.Server.Domain.Enum.Type;

namespace Selroro.Server.Domain.Models
{
    public class PluginModel
    {
        public int id { get; set; }              
        public string name { get; set; }             
        public string package { get; set; }          
        public string program { get; set; }          
        public PluginType type { get; set; }            
        public TunnelModel tunnel { get; set; }          
        public string ver { get; set; }              
        public string os { get; set; }               
        public string start { get; set; }            
        public string start_args { get; set; }       
        public string work_dir { get; set; }         
        public bool daemon { get; set; }           
        public string setup { get; set; }            
        public bool is_unique { get; set; }          
    }
    public class PluginModels
    {
        public PluginModel[] plugin { get; set; }
    }
}
