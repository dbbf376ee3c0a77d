/*
 * Maps rows of combo_group, each tied to a combo through combo_id, with a name, a quota and a
 * sequence number.
 */
using Selroro.Server.Domain.Abstract;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Entities
{
    [Serializable]
    [Alias("combo_group")]
    public class ComboGroupEntity : EntityBase
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int combo_id { get; set; }
        public string name { get; set; }
        public int quota { get; set; }
        public int sequence { get; set; }
    }
}
