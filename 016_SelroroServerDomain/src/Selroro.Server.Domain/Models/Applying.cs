/*
 * A generic set of items with an applying type, which defaults to INCLUSIVE with an empty list.
 */
using System.Collections.Generic;
using Selroro.Interfaces;

namespace Selroro.Server.Domain.Models
{
    public class Applying<T>
    {
        public ApplyingType ApplyingType { get; set; } = Selroro.Interfaces.ApplyingType.INCLUSIVE;

        public List<T> ApplyingItems { get; set; } = new List<T>();
    }
}
