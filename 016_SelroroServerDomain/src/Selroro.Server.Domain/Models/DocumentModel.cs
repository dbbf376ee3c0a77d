/*
 * Stored document with its type, file name, string content, and creation and update times.
 */
using Selroro.Server.Domain.Types;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Models
{
    public class DocumentModel
    {
        public int id { get; set; }
        public DocumentType type { get; set; }
        public string filename { get; set; }
        public string content { get; set; }
        public DateTime datetime_create { get; set; }
        public DateTime datetime_update { get; set; }
    }
}
