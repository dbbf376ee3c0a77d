/*
 * Exposes the endpoints for QR-code ordering: listing pending orders, processing a submitted
 * order, generating QR codes for email or download, and storing an uploaded logo image. The two
 * order endpoints catch any exception, report it to Sentry, and return an empty model or 0 instead
 * of failing the request. The generation endpoints pass their service result straight back. The
 * class carries the Authentication attribute, so it applies to each action.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Attribute;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Global;
using Selroro.Server.Service.Implementation.Qrcode;
using Sentry;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Selroro.Server.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    [Authentication]
    public class QRcodeOrderController : BaseController
    {
        private readonly QRcodeOrderingMiscService _qRCodeOrderingMiscService;
        private readonly QRcodeOrderService _qRCodeOrderService;
        private readonly QRcodeOrderProcessService _qRCodeOrderProcessService;
        public QRcodeOrderController(QRcodeOrderingMiscService qRcodeOrderingMiscService, QRcodeOrderService qRcodeOrderService, QRcodeOrderProcessService qRcodeOrderProcessService)
        {
            _qRCodeOrderingMiscService = qRcodeOrderingMiscService;
            _qRCodeOrderService = qRcodeOrderService;
            _qRCodeOrderProcessService = qRcodeOrderProcessService;
        }

        [Route("api/QRcode/Order/Pending")]
        [HttpGet]
        public QRcodeOrderModels Pending()
        {
            try
            {
                // Only orders in the PENDING status are read; any other status is never returned
                // by this endpoint.
                return _qRCodeOrderService.Read(QRcodeOrderStatus.PENDING);
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
                return new QRcodeOrderModels();
            }
        }

        [Route("api/QRcode/Order")]
        [HttpPost]
        public int Process(QRcodeOrderModel m)
        {
            try
            {
                // The service result is cast to int before it is returned, and 0 is also what the
                // caller receives when an exception is caught.
                return (int)_qRCodeOrderProcessService.Process(m);
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
                return 0;
            }
        }


        [Route("api/QRcode/Order/Generation/Email")]
        [HttpPost]
        public int Email(QRcodeOrderRequest req)
        {
            return _qRCodeOrderingMiscService.Generate(req);
        }

        [Route("api/QRcode/Order/Generation/Download")]
        [HttpPost]
        public string Download()
        {
            return _qRCodeOrderingMiscService.Generate();
        }




        [Route("api/QRcode/Order/Logo")]
        [HttpPost]
        public int Logo(FileUploadRequest req)
        {
            // The upload is accepted only when it has content and is tagged as the QR ordering
            // logo; otherwise nothing is written and 0 is returned.
            if (!string.IsNullOrEmpty(req.base64) && req.type == FileKind.QRCODE_ORDERING_LOGO) {
                var path = Location.QRcodeOrderLogo();

                // Strips a leading data URL prefix such as "data:image/png;base64," so that only
                // the raw base64 text reaches Convert.FromBase64String; input without the prefix
                // passes unchanged.
                req.base64 = Regex.Replace(req.base64, @"^data:image\/[a-zA-Z]+;base64,", string.Empty);

                // WriteAllBytes replaces any file already at the logo path, so each accepted
                // upload overwrites the previous logo.
                System.IO.File.WriteAllBytes(path, Convert.FromBase64String(req.base64));

                return 1;
            }

            return 0;
        }



    }
}
