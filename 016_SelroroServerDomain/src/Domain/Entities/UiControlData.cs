/*
 * Maps ui_controls: one row holds a list of UiControl entries, each with a page, a function and a
 * level, all stored together.
 */
using Newtonsoft.Json;
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;
using System;
using System.Collections.Generic;

namespace Selroro.Server.Domain.Entities
{
    [Alias("ui_controls")]
    public class UiControlData : EntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        [JsonIgnore]
        public int id { get; set; }
        public List<UiControl> ui_controls { get; set; }

        [IgnoreOnUpdate]
        [JsonIgnore]
        public DateTime created_at { get; set; } = DateTime.Now;

        /// <summary>
        /// Overridden only to add JsonIgnore, so the JSON form carries just the ui_controls list.
        /// </summary>
        [JsonIgnore]
        public override bool is_delete { get; set; }
    }
    public class UiControl
    {
        public string page { get; set; }
        public string function { get; set; }
        public int level { get; set; }
    }
}
