// Stand-in for WMI's System.Management (Mono does not implement it), written from BluezWinTest.Program's
// calls: the query "SELECT * FROM Win32_Processor" answered from this machine, Name from the model name in
// /proc/cpuinfo and SocketDesignation from the SMBIOS processor entry under /sys/firmware/dmi
// (readable by root). A property this machine does not tell is null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        /// <summary>
        /// A property that was not filled gives null here, whereas in WMI an unknown property name
        /// throws a ManagementException.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                properties.TryGetValue(propertyName, out var value);
                return value;
            }
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string scope, string queryString)
        {
            this.queryString = queryString;
        }

        /// <summary>
        /// Unlike WMI, which runs any WQL query in the given scope, this ignores the scope, answers
        /// only Win32_Processor queries and always returns one object.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            if (!queryString.EndsWith("FROM Win32_Processor", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException(queryString);
            var processor = new Dictionary<string, object>();
            var modelName = File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("model name"));
            if (modelName != null)
                processor["Name"] = modelName.Substring(modelName.IndexOf(':') + 1).Trim();
            const string smbiosProcessor = "/sys/firmware/dmi/entries/4-0/raw";
            try
            {
                var raw = File.ReadAllBytes(smbiosProcessor);
                var strings = Encoding.ASCII.GetString(raw, raw[1], raw.Length - raw[1]).Split('\0');
                if (raw[4] > 0)
                    processor["SocketDesignation"] = strings[raw[4] - 1];
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            return new ManagementObjectCollection(new List<ManagementObject> {new ManagementObject(processor)});
        }
    }
}
