/*
 * Reads the processor's name and socket designation through WMI, and opens the main window only
 * when both were read and the name's model token ends in one of four suffixes; otherwise Main
 * returns without showing anything.
 */
namespace BluezWinTest
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [System.STAThread]
        static void Main()
        {
            string sName = "";
            string sSocket = "";
            System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Processor");
            // With several processor objects, the values from the last one win, and a failed read
            // keeps the earlier value.
            foreach (System.Management.ManagementObject obj in searcher.Get())
            {
                try
                {
                    sName = obj["Name"].ToString();
                }
                catch { }
                try
                {
                    sSocket = obj["SocketDesignation"].ToString();
                }
                catch { }
            }
            if (!string.IsNullOrEmpty(sName) && !string.IsNullOrEmpty(sSocket))
            {
                // Takes the first space-separated word that starts with "i" and contains a hyphen;
                // if none matches, the full name string goes into the suffix test.
                foreach (string sSplit1 in sName.Split(' '))
                    if (sSplit1.StartsWith("i") && sSplit1.Contains("-"))
                    {
                        sName = sSplit1;
                        break;
                    }
                // For example, the token "i7-8550U" passes through its "U" ending.
                if (sName.EndsWith("Y") || sName.EndsWith("U") || sName.EndsWith("H") || sName.EndsWith("G7"))
                {
                    System.Windows.Forms.Application.EnableVisualStyles();
                    System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                    System.Windows.Forms.Application.Run(new Form1());
                }
            }
        }
    }
}
