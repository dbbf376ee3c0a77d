/*
 * Response model whose only member is the ResponseStatus held in status.
 */
using Selroro.Server.Domain.Enum.Response;
using Newtonsoft.Json;

namespace Selroro.Server.Domain.Abstract
{
    public class ResponseBaseModel
    {
        public ResponseStatus status { get; set; }
    }
}
