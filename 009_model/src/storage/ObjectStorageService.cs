using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Selroro.Interfaces;
using Selroro.Storage.Model;

namespace Selroro.Storage
{
    /// <summary>
    /// Client of the object storage (the CDN's origin), at the server that the setting
    /// ObjectStorage__Server names. Without that setting nothing is sent and uploads answer an error.
    /// </summary>
    public class ObjectStorageService
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        private readonly string _server = Environment.GetEnvironmentVariable("ObjectStorage__Server");

        /// <summary>
        /// Puts the object's bytes at {server}/{guid}.{extension}; answers the model with its url, or with
        /// the error met.
        /// </summary>
        public ObjectModel UploadObject(ObjectModel m)
        {
            if (string.IsNullOrEmpty(_server))
            {
                m.error = new ErrorModel { code = ErrorCode.INTERNET_NOT_AVAILABLE, msg = "No object storage server is set (ObjectStorage__Server)" };
                return m;
            }

            try
            {
                var url = $"{_server.TrimEnd('/')}/{m.guid}.{m.extension}";
                var content = new ByteArrayContent(m.file_stream);
                content.Headers.ContentType = new MediaTypeHeaderValue(m.content_type);

                var response = Client.PutAsync(url, content).GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                {
                    m.error = new ErrorModel { code = ErrorCode.INVALID_REQUEST, msg = $"Object storage answered {(int)response.StatusCode} {response.ReasonPhrase}" };
                    return m;
                }

                m.url = url;
                return m;
            }
            catch (Exception ex)
            {
                m.error = new ErrorModel { code = ErrorCode.INTERNET_NOT_AVAILABLE, msg = ex.Message, exception = ex };
                return m;
            }
        }
    }
}
