/*
 * A recipient is a name and to_address; the wrapper holds an array of them.
 */
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    public class RecipientModel
    {
        public string name { get; set; }
        public string to_address { get; set; }
    }
    public class RecipientModels
    {
        public RecipientModel[] recipients { get; set; }
    }
}
