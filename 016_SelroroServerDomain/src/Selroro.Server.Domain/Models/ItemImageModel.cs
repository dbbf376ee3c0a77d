/*
 * Item image as a path, raw bytes and a base64 string; nothing here keeps the three consistent
 * with each other.
 */
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Models
{
    public class ItemImageModel
    {
        public int id { get; set; }

        public string image_path { get; set; }

        public byte[] image { get; set; }

        public string base64 { get; set; }
    }
}
