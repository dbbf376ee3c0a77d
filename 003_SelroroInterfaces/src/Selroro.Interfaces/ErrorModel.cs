/*
 * An error result that pairs an ErrorCode with its text and an optional Exception. None of these
 * is validated.
 */
using System;

namespace Selroro.Interfaces
{
    [Serializable]
    public class ErrorModel
    {
        public ErrorCode code { get; set; }

        public string msg { get; set; }

        public Exception exception { get; set; }
    }
}
