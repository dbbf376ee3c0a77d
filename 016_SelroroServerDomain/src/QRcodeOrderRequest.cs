/*
 * Request holding the list of recipients, each a name and to_address pair, for a QR code order.
 */
using System;
using Selroro.Server.Domain.Models;
using Newtonsoft.Json;
using Selroro.Server.Domain.Entities;
using Selroro.Interfaces;

namespace Selroro.Server.Domain.Enum.Request
{
    public class QRcodeOrderRequest
    {
        public RecipientModel[] recipients { get; set; }
    }
}
