/*
 * Keeps the application configuration from config.json in the shared AppDb.config. Read reloads
 * the file when asked to refresh or when nothing is cached yet, and otherwise returns the cached
 * object. Write reloads the file, compares it with the new settings as JSON text, and only on a
 * difference overwrites the file and pushes the config through the hub.
 */
using Newtonsoft.Json;
using Selroro.Server.Domain.Models;
using Selroro.Server.Global;
using Selroro.Server.Infrastructure;
using Selroro.Server.Socket;
using System.IO;

namespace Selroro.Server.Service.Implementation.Setting
{
    public class ConfigService
    {
        public ConfigModel Read(bool refresh = false)
        {
            ConfigModel o_mod;

            // A refresh always rereads the file and replaces the shared copy, even when one is
            // already cached.
            if (refresh)
            {
                using (StreamReader r = new StreamReader(Location.ConfigurationFile("config.json")))
                {
                    string str2 = r.ReadToEnd();
                    ConfigModel config = JsonConvert.DeserializeObject<ConfigModel>(str2);
                    AppDb.config = config;
                    o_mod = config;
                }
            }
            else if (AppDb.config == null)
            {
                using (StreamReader r = new StreamReader(Location.ConfigurationFile("config.json")))
                {
                    string str2 = r.ReadToEnd();
                    ConfigModel config = JsonConvert.DeserializeObject<ConfigModel>(str2);
                    AppDb.config = config;
                    o_mod = config;
                }
            }
            else
            {
                return AppDb.config;
            }

            return o_mod;
        }
        public void Write(ConfigModel items)
        {
            // Read(true) also replaces AppDb.config with what is on disk before the new settings
            // are written.
            var currentConfig = Read(true);
            var stringConfig = JsonConvert.SerializeObject(currentConfig);
            var existingConfig = JsonConvert.SerializeObject(items, Formatting.Indented);

            if(stringConfig != existingConfig)
            {
                // The new settings are saved in indented JSON form.
                File.WriteAllText(Location.ConfigurationFile("config.json"), existingConfig);
                HubManager.PushConfig();
            }
        }
        
    }
}
