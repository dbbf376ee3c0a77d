/*
 * The outcome of a send: IsSuccess, plus the exception's message when it fails.
 */
namespace RemoteStudioComm
{
    public class TaskResult
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
    }
}
