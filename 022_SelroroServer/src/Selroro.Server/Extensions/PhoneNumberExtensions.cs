using Selroro.Identity;

namespace Selroro.Server.Extensions
{
    public static class PhoneNumberExtensions
    {
        /// <summary>
        /// The country calling code of an international phone number ("+65").
        /// </summary>
        public static string GetCountryCode(this string phoneNumber)
        {
            return PhoneNumberUtils.GetCountryCode(phoneNumber);
        }

        /// <summary>
        /// The phone number without its country calling code.
        /// </summary>
        public static string GetNationalNumber(this string phoneNumber)
        {
            return PhoneNumberUtils.GetPhoneNumber(phoneNumber);
        }
    }
}
