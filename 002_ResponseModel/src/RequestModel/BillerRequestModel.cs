/*
 * Abstract base for a request. It holds header strings, a details block typed by nested base
 * classes that subclasses extend, and a checksum, and it leaves JSON output and checksum
 * calculation to each subclass.
 */
using System;

namespace PeldeVel.RequestModel
{
    public abstract class BillerRequestModel
    {
        public abstract string ToJson();
        public abstract class AdditionalParams
        {
        }
        public abstract class TransactionAmounts
        {
        }
        public class TransactionInfo
        {
        }
        public class TransactionDetails
        {
            public TransactionAmounts Amounts { get; set; }
            public TransactionInfo TxnInfo { get; set; }
            public AdditionalParams AdditionalParams { get; set; }
        }
        public string Version { get; set; }
        public string Workflow { get; set; }
        public string TranType { get; set; }
        public string Uid { get; set; }
        public TransactionDetails TxnDetails { get; set; }
        public string Checksum { get; set; }
        /// <summary>
        /// Declared void, so whatever a subclass computes is kept on the instance rather than
        /// returned.
        /// </summary>
        public abstract void CalculateChecksum();
    }
}
