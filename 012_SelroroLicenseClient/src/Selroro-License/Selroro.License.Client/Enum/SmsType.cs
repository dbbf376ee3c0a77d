/*
 * Kind of SMS carried in LicenseMessageModel.type and sent to the server as its number.
 */
using System;

namespace Selroro.License.Client.Enum
{
    public enum SmsType
    {
        OTP = 1,
        Notification = 2,
        Marketing = 3
    }
}
