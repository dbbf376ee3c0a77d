using ServiceStack.DataAnnotations;
using System;
using System.Collections.Generic;

namespace Selroro.Domain.Shared
{
    /// <summary>Base of the stored models: soft delete, time stamps and the errors met while handling it.</summary>
    public class ModelBase : IError, IDelete
    {
        public virtual bool IsDelete { get; set; }

        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

        public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;

        [Ignore]
        public List<string> Errors { get; set; }
    }
}
