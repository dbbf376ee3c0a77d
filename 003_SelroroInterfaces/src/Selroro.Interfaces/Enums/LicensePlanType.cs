/*
 * License plan kinds. The values 4 to 7 are unused, and 0 matches no member.
 */
using System;

namespace Selroro.Interfaces
{
    [Serializable]
    [Flags]
    public enum LicensePlanType
    {
        Basic = 1,
        Advanced = 2,
        Enterprise = 3,
        Lite = 8,
        Trail = 9
    }
}
