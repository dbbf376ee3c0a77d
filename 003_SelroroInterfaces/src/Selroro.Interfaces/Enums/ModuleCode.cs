/*
 * Module identifiers with a single member, ScreenSaver = 1. The value 0 names nothing.
 */
using System;

namespace Selroro.Interfaces
{
    [Serializable]
    [Flags]
    public enum ModuleCode
    {
        ScreenSaver = 1
    }
}
