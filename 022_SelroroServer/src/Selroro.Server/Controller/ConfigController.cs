using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Web.Http;
using System.Web.Mvc;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Global;
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Service.Enum.Y;
using Selroro.Server.Service.Implementation.Setting;
using Selroro.Server.Service.Model.Config;
using Type = Selroro.Server.Service.Model.Type;

namespace Selroro.Server.Controller
{
    [System.Web.Mvc.RoutePrefix("api/Config")]
    public class ConfigController : BaseController
    {
        private readonly ConfigService _configService = new ConfigService();

        [System.Web.Mvc.Route("Logo")]
        [System.Web.Mvc.HttpPost]
        public int Logo(FileUploadRequest req)
        {
            if (!string.IsNullOrEmpty(req.base64) && req.type == Type.FileType.image)
            {
                var actualFile = Location.Logo();
                req.base64 = Regex.Replace(req.base64, Ext.DataUriPattern, string.Empty);
                File.WriteAllBytes(actualFile, Convert.FromBase64String(req.base64));

                return 1;
            }
            return 0;
        }

        [System.Web.Mvc.HttpGet]
        [System.Web.Mvc.Route("")]
        public object Get()
        {
            return _configService.Read(false);
        }

        [System.Web.Mvc.Route("")]
        [System.Web.Mvc.HttpPut]
        public int Put(ConfigModel items)
        {
            _configService.Write(items);
            return 1;
        }
    }
}
