/*
 * Serializable list of items that starts empty, with package_item as an untyped object that starts
 * null.
 */
using System;
using System.Collections.Generic;

namespace Selroro.Server.Domain.Models
{
    [Serializable]
    public class ItemModels
    {
        public List<ItemModel> item { get; set; }
        public object package_item { get; set; }

        public ItemModels()
        {
            this.item = new List<ItemModel>();
            this.package_item = null;
        }
    }
}
