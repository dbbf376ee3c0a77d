/*
 * Flags enum of control kinds; Update is its only bit.
 */
namespace Selroro.Bot.Core.Model
{
    using System;

    [Flags]
    public enum ControlType
    {
	    Update = 1
    }
}
