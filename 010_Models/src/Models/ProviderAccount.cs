/*
 * Describes a user's account with an external provider, stored in "provider_account", along with
 * its creation and update times.
 */
using Newtonsoft.Json;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Payment.Models
{
    [Alias("provider_account")]
    public class ProviderAccount
    {
        [AutoIncrement]
        [PrimaryKey]
        public int Id { get; set; }
        [Index]
        public int UserId { get; set; }
        [JsonIgnore]
        public string DisplayName { get; set; }
        [Index]
        public string AccountId { get; set; }
        [Index]
        public string ProviderName { get; set; }
        public bool IsDelete { get; set; }
        [IgnoreOnUpdate]
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        /// <summary>
        /// Is set only when the object is built, unless the caller assigns it before saving.
        /// </summary>
        public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    }
}
