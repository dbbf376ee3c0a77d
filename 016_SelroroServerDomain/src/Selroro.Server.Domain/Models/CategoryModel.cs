/*
 * Category entity with its image paths, item list, subtotal and percent for display or reporting.
 * A wrapper class holds an array of them.
 */
using System;
using System.Collections.Generic;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    [Serializable]
    public class CategoryModel : CategoryEntity
    {
        public string grid_image_path { get; set; }

        public string row_image_path { get; set; }

        public List<ItemModel> item { get; set; }

        /// <summary>
        /// Starts at 0. It is filled by the code that builds the model, not from the entity.
        /// </summary>
        public decimal subtotal { get; set; }

        public decimal percent { get; set; }
    }

    [Serializable]
    public class CategoryModels
    {
        public CategoryModel[] category { get; set; }
    }
}
