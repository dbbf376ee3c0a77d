/*
 * Parses a text blob of "Label = value" entries separated by <br/> into typed properties. It can
 * then write the result as camel-cased JSON or return the last four characters of the PAN. All
 * parsing happens in the constructor, and a property whose label never appears stays null, or 0
 * for the two int fields.
 */
namespace PeldeVel.ResponseModel
{
    public class SignData : BaseModel
    {
        public string Mid { get; set; }
        public string Tid { get; set; }
        public int BatchNumber { get; set; }
        public string InvoiceNumber { get; set; }
        public int SystemTraceNumber { get; set; }
        public string Rrn { get; set; }
        public string ApprovalCode { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string TotalAmount { get; set; }
        public string TransactionType { get; set; }
        public string CardType { get; set; }
        public string Pan { get; set; }
        public string InputMethod { get; set; }

        /// <summary>
        /// Splits on &lt;br/&gt;, then splits each entry on " = ", and switches on the part before
        /// the separator. Labels must match exactly and case-sensitively, for example "Input
        /// method" with a lower-case m. For "MID = 123&lt;br/&gt;Batch Number = 7" the result is
        /// Mid "123" and BatchNumber 7. Unknown labels and entries without the separator are
        /// skipped, a repeated label overwrites the earlier value, and a null argument throws.
        /// </summary>
        public SignData(string signData)
        {
            foreach (string item in signData.Split("<br/>"))
            {
                string[] keyValuePair = item.Split(" = ");

                // A matched label with no " = " after it has no element 1, so it throws
                // IndexOutOfRangeException. A value that itself contains " = " keeps only the text
                // before that second separator.
                switch (keyValuePair[0])
                {
                    case "MID":
                        Mid = keyValuePair[1];
                        break;
                    case "TID":
                        Tid = keyValuePair[1];
                        break;
                    case "Batch Number":
                        // int.Parse throws FormatException on non-numeric text, which aborts
                        // construction.
                        BatchNumber = int.Parse(keyValuePair[1]);
                        break;
                    case "Invoice Number":
                        InvoiceNumber = keyValuePair[1];
                        break;
                    case "System Trace Number":
                        SystemTraceNumber = int.Parse(keyValuePair[1]);
                        break;
                    case "RRN":
                        Rrn = keyValuePair[1];
                        break;
                    case "Approval Code":
                        ApprovalCode = keyValuePair[1];
                        break;
                    case "Date":
                        Date = keyValuePair[1];
                        break;
                    case "Time":
                        Time = keyValuePair[1];
                        break;
                    case "Total Amount":
                        TotalAmount = keyValuePair[1];
                        break;
                    case "Transaction Type":
                        TransactionType = keyValuePair[1];
                        break;
                    case "Card Type":
                        CardType = keyValuePair[1];
                        break;
                    case "PAN":
                        Pan = keyValuePair[1];
                        break;
                    case "Input method":
                        InputMethod = keyValuePair[1];
                        break;
                }
            }
        }

        public override string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, new Newtonsoft.Json.JsonSerializerSettings()
            {
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
            });
        }

        /// <summary>
        /// This throws if no PAN entry was parsed, because Pan is then null.
        /// </summary>
        public string GetLast4Digits()
        {
            return Pan.Substring(Pan.Length - 4);
        }
    }
}
