/*
 * Three OTP request codes, 410 to 412. ErrorCode reuses 411 and 412 with other meanings.
 */
using System;

namespace Selroro.Interfaces
{
    [Serializable]
    [Flags]
    public enum RequestCode
    {
        REQUEST_FOR_OTP = 410,
        REQUEST_FOR_OTP_VERIFICATION = 411,
        REQUEST_OTP_FOR_REGISTRATION = 412
    }
}
