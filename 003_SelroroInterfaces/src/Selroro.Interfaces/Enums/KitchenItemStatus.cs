/*
 * Kitchen item states are numbered 1 to 4, and the default 0 matches no member.
 */
using System;

namespace Selroro.Interfaces
{
    [Serializable]
    [Flags]
    public enum KitchenItemStatus
    {
        NEW_ORDER   = 1,
        IN_PREPARE  = 2,
        PREPARED    = 3,
        COMPLETED   = 4
    }
}
