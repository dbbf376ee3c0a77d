/*
 * Codes for the two auth steps: ask for a one-time password, or verify one.
 */
using System;

namespace Selroro.License.Client.Enum
{
    [Flags]
    public enum AuthRequestCode
    {
        OTPRequest = 0x00000001,
        OTPVerify = 0x00000002
    }
}
