/*
 * Maps one row of the rp_object table through ServiceStack data annotations. Each row describes a
 * stored file by license, file name, guid, extension, file type, system and module codes, tag and
 * URL, with audit flag and timestamps.
 */
using System;
using System.Collections.Generic;
using Selroro.Interfaces;
using ServiceStack.DataAnnotations;

namespace Selroro.Storage.Model {
    [Alias("rp_object")]
    public class ObjectEntity : EntityBase {
        /// <summary>
        /// The database assigns this key on insert, and the column is named rp_object_id while code
        /// uses id.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        [Alias("rp_object_id")]
        public int id {
            get;
            set;
        }

        public int license_id {
            get;
            set;
        }

        public string filename {
            get;
            set;
        }

        public string guid {
            get;
            set;
        }

        public string extension {
            get;
            set;
        }

        public FileType type {
            get;
            set;
        }

        public SystemCode system {
            get;
            set;
        }

        public ModuleCode module {
            get;
            set;
        }

        public string tag {
            get;
            set;
        }

        public string url {
            get;
            set;
        }

        public long timestamp_update {
            get;
            set;
        }

        public bool is_audit {
            get;
            set;
        }

        public DateTime datetime_update {
            get;
            set;
        }

        /// <summary>
        /// Left out of UPDATE statements, so the creation time written on insert is kept.
        /// </summary>
        [IgnoreOnUpdate]
        public DateTime datetime_create {
            get;
            set;
        }

        /// <summary>
        /// OrmLite stores complex types such as this dictionary as serialized text in a single
        /// column.
        /// </summary>
        public Dictionary<string, string> meta {
            get;
            set;
        }
    }
}
