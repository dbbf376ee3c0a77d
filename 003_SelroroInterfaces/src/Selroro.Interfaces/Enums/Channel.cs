/*
 * A two-value environment selector. prod is 0, so a default Channel that was never set reads as
 * prod.
 */
using System;

namespace Selroro.Interfaces
{
    [Serializable]
    [Flags]

    public enum Channel
    { 
        prod = 0,
        dev = 1
    }
}
