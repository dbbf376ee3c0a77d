/*
 * Two small enums. CalcType picks a fixed amount or a percentage. ApplyingType picks ALL,
 * INCLUSIVE or EXCLUSIVE. Both start at 1.
 */
using System;

namespace Selroro.Interfaces
{
    [Serializable]
    [Flags]

    public enum CalcType
    { 
        FixedAmount = 1,
        Percentage = 2
    }

    [Serializable]
    [Flags]
    public enum ApplyingType
    { 
        ALL = 1,
        INCLUSIVE = 2,
        EXCLUSIVE = 3

    }
}
