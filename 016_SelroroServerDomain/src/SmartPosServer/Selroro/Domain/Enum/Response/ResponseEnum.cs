/*
 * Response status types: ResponseStatus carries a StatusCode and, only when built with an
 * ErrorCode, a ResponseError wrapping that code.
 */
using Selroro.Interfaces;
namespace Selroro.Server.Domain.Enum.Response
{
    public class Error
    {
        public int code { get; set; }
    }
    public class ResponseError
    {
        public ErrorCode code { get; set; }
    }

    public class ResponseStatus
    {
        public StatusCode code { get; set; }
        public ResponseError error { get; set; }
        /// <summary>
        /// The parameterless and one-argument constructors leave error null, so callers must check
        /// it before reading error.code.
        /// </summary>
        public ResponseStatus() { }
        public ResponseStatus(StatusCode status_code)
        {
            code = status_code;
        }
        public ResponseStatus(StatusCode status_code, ErrorCode error_code)
        {
            code = status_code;
            error = new ResponseError();
            error.code = error_code;
        }
    }
}
