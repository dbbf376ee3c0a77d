namespace PeldeVel.RequestModel
{
    /// <summary>A pre-auth completion's void: the completion's fields and the reference of the completion.</summary>
    public class PreAuthCompletionCancelRequest : PreAuthCompletionRequest
    {
        public new class TransactionInfo : PreAuthCompletionRequest.TransactionInfo
        {
            public string RefNo { get; set; }
            public string RText { get; set; }
            public string Date { get; set; }
            public string Time { get; set; }
        }
    }
}
