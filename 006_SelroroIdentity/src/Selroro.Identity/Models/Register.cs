/*
 * Registration input with email, phone country code and number, password and one-time code; Errors
 * stays null until assigned.
 */
using Selroro.Domain.Shared;
using System.Collections.Generic;

namespace Selroro.Identity.Models
{
    public class Register : IError
    {
        public string Email { get; set; }
        public string PhoneCoutnryCode { get; set; }
        public string PhoneNo { get; set; }
        public string Password { get; set; }
	    public string Otp { get; set; }
        public List<string> Errors { get; set; }
    }
}
