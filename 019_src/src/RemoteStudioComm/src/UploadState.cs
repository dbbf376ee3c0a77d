/*
 * Upload status; Stopped is zero and so the default value.
 */
namespace RemoteStudioComm
{
    public enum UploadState
    {
        Stopped,
        Started,
        NotReadyOrConfigured,
    }
}
