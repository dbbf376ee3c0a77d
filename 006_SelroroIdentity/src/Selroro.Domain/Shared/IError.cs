using System.Collections.Generic;

namespace Selroro.Domain.Shared
{
    /// <summary>A model that carries the errors met while handling it.</summary>
    public interface IError
    {
        List<string> Errors { get; set; }
    }
}
