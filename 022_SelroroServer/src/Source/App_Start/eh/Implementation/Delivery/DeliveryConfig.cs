/*
 * Reads the delivery app's SMS settings from environment variables each time a property is
 * accessed.
 */
using System;

namespace Selroro.Server.Service.Implementation.Delivery
{
    // SMS account the delivery app's one-time passwords are sent from (settings Delivery__Sms*).
    public static class DeliveryConfig
    {
        /// <summary>
        /// Null when the variable is not set, as with the token and phone below.
        /// </summary>
        public static string SMS_ID => Environment.GetEnvironmentVariable("Delivery__SmsId");
        public static string SMS_TOKEN => Environment.GetEnvironmentVariable("Delivery__SmsToken");
        public static string SMS_PHONE => Environment.GetEnvironmentVariable("Delivery__SmsPhone");

        /// <summary>
        /// Delivery__SmsContent is a format string with {0} for the OTP. Example: with the variable
        /// unset and otp 123456, the result is "OTP: 123456".
        /// </summary>
        public static string SMS_CONTENT(string otp) =>
            string.Format(Environment.GetEnvironmentVariable("Delivery__SmsContent") ?? "OTP: {0}", otp);
    }
}
