/*
 * Token response holding access and refresh tokens, the token type and a password flag; the
 * constructor starts Errors as an empty list.
 */
using Selroro.Domain.Shared;
using Selroro.Identity.Interfaces;
using System.Collections.Generic;

namespace Selroro.Identity.Models
{
    public class OAuthResponse : Response, IOAuthResponse
    {
        public OAuthResponse() { Errors = new List<string>(); }
        public string AccessToken { get; set; }
        public string TokenType { get; set; }
        public string RefreshToken { get; set; }
        public bool HasPassword { get; set; }
    }
}
