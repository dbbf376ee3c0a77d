/*
 * Tests ObjectStorageService.UploadObject against LocalHttp. With ObjectStorage__Server set, the
 * object goes up as one PUT at guid.extension and its url is written back on the model. Without
 * the setting, the result carries an INTERNET_NOT_AVAILABLE error and no url.
 */
using Selroro.Interfaces;
using Selroro.Storage;
using Selroro.Storage.Model;
using Xunit;

namespace Selroro.Tests.Infrastructure
{
    /// <summary>009's object storage client (item images to the CDN).</summary>
    public class ObjectStorageServiceTests
    {
        private static ObjectModel Png() => new ObjectModel
        {
            guid = Guid.NewGuid().ToString(), extension = "png", content_type = "image/png", file_stream = new byte[] { 1, 2, 3 }
        };

        [Fact]
        public void An_upload_puts_the_bytes_at_guid_dot_extension_on_the_server_the_setting_names()
        {
            using var storage = new LocalHttp();
            Environment.SetEnvironmentVariable("ObjectStorage__Server", storage.Url);
            var m = Png();
            try
            {
                Assert.Null(new ObjectStorageService().UploadObject(m).error);
            }
            finally
            {
                // The variable is process-wide, so it is cleared even when the upload throws,
                // keeping it from other tests.
                Environment.SetEnvironmentVariable("ObjectStorage__Server", null);
            }

            var put = Assert.Single(storage.Requests);
            Assert.Equal(("PUT", $"/{m.guid}.png", "image/png"), (put.Method, put.PathAndQuery, put.ContentType));
            Assert.Equal(m.file_stream, put.Body);
            // UploadObject fills url on the model it was given, as the server url plus the
            // object's path.
            Assert.Equal($"{storage.Url}/{m.guid}.png", m.url);
        }

        [Fact]
        public void Without_a_server_an_upload_answers_an_error()
        {
            var result = new ObjectStorageService().UploadObject(Png());

            Assert.Equal(ErrorCode.INTERNET_NOT_AVAILABLE, result.error.code);
            Assert.Null(result.url);
        }
    }
}
