/*
 * Swaps the first eight characters of an identifier for a given prefix, returning an empty string
 * when the identifier is shorter than eight.
 */
namespace Selroro.Server.Utils
{
    public class ReceiptUtility
    {
        public ReceiptUtility()
        {
        }

        public string RenameReceiptNo(string id, string append)
        {
            if (id.Length < 8)
            {
                return "";
            }

            // For example, "ABCDEFGH123" with prefix "RC" gives "RC123".
            string newStr = id.Substring(
                8,
                id.Length - 8
            );

            string newID = append + newStr;
            return newID;
        }
    }
}
