/*
 * Identity entities built on ASP.NET Core Identity's generic types with int keys, mapped for
 * ServiceStack OrmLite through Alias and Ignore. [NotMapped, Ignore] keeps a property out of both
 * mappings, and [JsonIgnore] keeps it out of Newtonsoft.Json output. PhoneNumberUtils uses
 * libphonenumber to split an international number into its dialing prefix and the rest.
 */
using Microsoft.AspNetCore.Identity;
using Selroro.Domain.Shared;
using ServiceStack.DataAnnotations;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Selroro.Identity
{
    /// <summary>
    /// Role row in the roles table; RoleMatrix and Errors exist only in memory.
    /// </summary>
    [Alias("roles")]
    public class Role: IdentityRole<int>, IError
    {
        [NotMapped, Ignore] public int RoleMatrix { get; set; }
        [NotMapped, Ignore] public List<string> Errors { get; set; }
    }

    /// <summary>
    /// User row in the users table; both username columns use snake_case names in the database and
    /// in JSON.
    /// </summary>
    [Alias("users")]
    public class User : IdentityUser<int>, IDelete
    {
        [AutoIncrement, PrimaryKey] public override int Id { get; set; }
        public string RefId { get; set; }
        public string ImageUrl { get; set; }
        public string StripeToken { get; set; }
        public string StripeCustomerId { get; set; }
        [Column("username"), Alias("username"), JsonProperty("username")] public override string UserName { get; set; }
        [Column("normalized_username"), Alias("normalized_username"), JsonProperty("normalized_username")] public override string NormalizedUserName { get; set; }

        public string Company { get; set; }
        public string Ic { get; set; }
        public string DisplayName { get; set; }
        public string FullName { get; set; }
        public string BirthDate { get; set; }
        public string Gender { get; set; }
        public string Address { get; set; }
        public string Postcode { get; set; }
        public string Note { get; set; }
        public string Language { get; set; }
        public string TimeZone { get; set; }

        /// <summary>
        /// LicenseIds is the stored form; LicenseIdList is neither stored nor serialized.
        /// </summary>
        public string LicenseIds { get; set; }
        [NotMapped, Ignore, JsonIgnore]
        public List<string> LicenseIdList { get; set; }
        /// <summary>
        /// Concurrency stamp, failed-access count and password hash are stored but never written to
        /// JSON, while SecurityStamp is.
        /// </summary>
        [JsonIgnore] public override string ConcurrencyStamp { get; set; }
        [JsonIgnore] public override int AccessFailedCount { get; set; }
        public override string SecurityStamp { get; set; }
        [JsonIgnore] public override string PasswordHash { get; set; }
        [Index] public override string PhoneNumber { get; set; }
        /// <summary>
        /// Password-change inputs that are neither stored nor serialized.
        /// </summary>
        [NotMapped, Ignore, JsonIgnore]
		public string CurrentPassword { get; set; }
		[NotMapped, Ignore, JsonIgnore]
		public string NewPassword { get; set; }
        [JsonIgnore]
        public bool IsDelete { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    }
    public static class PhoneNumberUtils
    {
        /// <summary>
        /// Parsing with a null region accepts only numbers in international form starting with +,
        /// and other input throws NumberParseException; "+12025550123" gives "+1".
        /// </summary>
        public static string GetCountryCode(string phoneNumber)
        {
            var phoneUtil = PhoneNumbers.PhoneNumberUtil.GetInstance();
            var result = phoneUtil.Parse(phoneNumber, null);
            return "+" + result.CountryCode.ToString();
        }
        /// <summary>
        /// Removes every occurrence of the prefix text, so "+12025550123" becomes "2025550123"; the
        /// input must also start with +.
        /// </summary>
        public static string GetPhoneNumber(string phoneNumber)
        {
            var phoneUtil = PhoneNumbers.PhoneNumberUtil.GetInstance();
            var result = phoneUtil.Parse(phoneNumber, null);
            return phoneNumber.Replace(GetCountryCode(phoneNumber), string.Empty);
        }
    }
}
