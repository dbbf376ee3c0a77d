/*
 * A serializable data holder for OTP and SMS work: phone, code, range and template fields, plus an
 * ErrorModel result and the ActionCode naming the operation. Nothing is validated, so otps and
 * error stay null until assigned, and an unset action is 0.
 */
using System;
using System.Collections.Generic;

namespace Selroro.Interfaces
{
    [Serializable]
    public class Auth
    {
        public string otp { get; set; }

        public string phone_no { get; set; }

        public string phone_country_code { get; set; }

        public int license_id { get; set; }

        public List<string> otps { get; set; }

        public int otp_min { get; set; }

        public int otp_max { get; set; }

        public string template { get; set; }

        public bool is_template_override { get; set; }

        public ErrorModel error { get; set; }

        public ActionCode action { get; set; }
    }
}
