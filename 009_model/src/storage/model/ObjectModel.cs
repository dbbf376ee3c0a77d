/*
 * Extends the stored object row with data used while handling a file: raw bytes, a pre-signed URL,
 * content type, an upload flag and an error.
 */
using System;
using Selroro.Interfaces;

namespace Selroro.Storage.Model {
    public class ObjectModel : ObjectEntity {
        public byte[] file_stream {
            get;
            set;
        }

        public string pre_signed_url {
            get;
            set;
        }

        public string content_type {
            get;
            set;
        }

        public bool upload_object {
            get;
            set;
        }

        public ErrorModel error {
            get;
            set;
        }
    }

    [Flags]
    public enum FileType {
        /// <summary>
        /// Unknown has value zero, so an unset type reads as Unknown.
        /// </summary>
        Unknown,
        Image,
        Video,
        Pdf,
        Excel,
        HTML
    }
}
