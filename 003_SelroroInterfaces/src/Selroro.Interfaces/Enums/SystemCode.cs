/*
 * Numbers eight system kinds, POS through SERVER, as 1 to 8 with no gaps. The value 0 is
 * unassigned.
 */
using System;

namespace Selroro.Interfaces
{
    [Serializable]
    [Flags]
    public enum SystemCode
    {
        POS = 1,
        EMENU = 2,
        HOTPOTEMENU = 3,
        CUSTOMERDISPLAY = 4,
        QUEUE = 5,
        KDS = 6,
        MROTP = 7,
        SERVER = 8
    }
}
