using System.Collections.Generic;

namespace Selroro.Domain.Shared
{
    /// <summary>Base of the answers that carry a list of errors.</summary>
    public class Response : IError
    {
        public List<string> Errors { get; set; }
    }
}
