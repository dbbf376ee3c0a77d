/*
 * Exception is 0, so a reply with no status_code field deserializes to Exception and is reported
 * as an unknown error.
 */
using System;

namespace Selroro.License.Client.Enum
{
    [Flags]
    public enum ResponseStatusCode
    {
        Exception = 0x00000000,
        OK = 0x00000001,
        Failed = -0x00000001
    }
}
