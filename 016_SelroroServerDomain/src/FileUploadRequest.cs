/*
 * Upload payload: a named file of a given FileKind whose content travels as base64 text alongside
 * a format string.
 */
using Selroro.Server.Domain.Types;

namespace Selroro.Server.Domain.Enum.Request
{
    public class FileUploadRequest
    {
        public string name { get; set; }
        public FileKind type { get; set; }
        public string base64 { get; set; }
        public string format { get; set; }
    }
}
