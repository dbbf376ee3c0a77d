/*
 * Builds customer views from identity records and applies partial profile edits. ToCustomer copies
 * a User's property values into a new Customer, and MergeDetail then overlays the per-license
 * fields from a UserDetail. UpdateWith copies supplied fields onto an existing User, and a string
 * helper decodes Base64 key text for the JWT handlers.
 */
using Selroro.Identity.Models;
using System;

namespace Selroro.Identity
{
    public static class IdentityExtensions
    {
        /// <summary>
        /// Joins the three parts with single spaces, and C# concatenation turns a null part into an
        /// empty string, so Address1 "A", Address2 null and Postcode "P" give "A  P".
        /// </summary>
        public static string ToFullAddress(this Address address)
        {
            return address.Address1 + " " + address.Address2 + " " + address.Postcode;
        }

        /// <summary>
        /// Reflects over the runtime type of user and copies every property value that is not null
        /// onto a fresh Customer. Value-type properties such as Id and CreatedAt are boxed, so they
        /// are never null and are always copied. A null user yields an empty Customer, not null.
        /// </summary>
        public static Customer ToCustomer(this User user)
        {
            Customer cust = new Customer();
            if (user != null)
            {
                var propsUser = user.GetType().GetProperties();
                foreach (var property in propsUser)
                {
                    if (property != null)
                    {
                        var userValue = property.GetValue(user, null);
                        if (userValue != null)
                        {
                            property.SetValue(cust, userValue, null);
                        }
                    }
                }
            }
            return cust;
        }

        /// <summary>
        /// Overwrites ten fields, CreatedAt and UpdatedAt among them, with the detail's values and
        /// returns the same instance for chaining. A null detail leaves cust unchanged.
        /// </summary>
        public static Customer MergeDetail(this Customer cust, UserDetail detail)
        {
            if (detail == null)
                return cust;
            cust.LicenseId = detail.LicenseId;
            cust.CreatedAt = detail.CreatedAt;
            cust.UpdatedAt = detail.UpdatedAt;
            cust.Credit = detail.Credit;
            cust.Point = detail.Point;
            cust.TransactionTotal = detail.TransactionTotal;
            cust.TransactionTime = detail.TransactionTime;
            cust.userGroupId = detail.UserGroupId;
            cust.UserGroupName = detail.UserGroupName;
            cust.GroupExpiresAt = detail.GroupExpiresAt;

            return cust;
        }

        /// <summary>
        /// Copies a string field only when it is non-empty, so empty input keeps the stored value.
        /// Note is the exception: it is always copied, so a null or empty Note clears it. Returns
        /// true whenever a non-empty PhoneNumber was written, even if it equals the old one.
        /// </summary>
        public static bool UpdateWith(this User user, User userToUpdate)
        {
            if (!string.IsNullOrEmpty(userToUpdate.RefId))
                user.RefId = userToUpdate.RefId;

            if (!string.IsNullOrEmpty(userToUpdate.Company))
                user.Company = userToUpdate.Company;

            if (!string.IsNullOrEmpty(userToUpdate.Ic))
                user.Ic = userToUpdate.Ic;

            if (!string.IsNullOrEmpty(userToUpdate.DisplayName))
                user.DisplayName = userToUpdate.DisplayName;

            if (!string.IsNullOrEmpty(userToUpdate.FullName))
                user.FullName = userToUpdate.FullName;

            if (!string.IsNullOrEmpty(userToUpdate.BirthDate))
                user.BirthDate = userToUpdate.BirthDate;

            if (!string.IsNullOrEmpty(userToUpdate.Gender))
                user.Gender = userToUpdate.Gender;

            if (!string.IsNullOrEmpty(userToUpdate.Language))
                user.Language = userToUpdate.Language;

            if (!string.IsNullOrEmpty(userToUpdate.TimeZone))
                user.TimeZone = userToUpdate.TimeZone;

            if (!string.IsNullOrEmpty(userToUpdate.Address))
                user.Address = userToUpdate.Address;

            if (!string.IsNullOrEmpty(userToUpdate.Postcode))
                user.Postcode = userToUpdate.Postcode;

            user.Note = userToUpdate.Note;

            if (!string.IsNullOrEmpty(userToUpdate.PhoneNumber))
            {
                user.PhoneNumber = userToUpdate.PhoneNumber;
                return true;
            }

            return false;
        }

    }
	public static class TypeConverterExtension{

		/// <summary>
		/// Decodes standard Base64; malformed text throws FormatException.
		/// </summary>
		public static byte[] ToByteArray(this string value) {
         return Convert.FromBase64String(value);
		}
	}
}
