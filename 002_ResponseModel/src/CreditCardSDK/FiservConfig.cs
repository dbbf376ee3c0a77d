/*
 * Holds the version, merchant ID and terminal ID as plain settable strings.
 */
namespace EvveRia
{
    public class FiservConfig
    {
        public string Version { get; set; }
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
    }
}
