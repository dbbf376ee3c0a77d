/*
 * Negative reason codes sent with a failed server reply, grouped by hundreds: -1xx account, -2xx
 * system, -3xx license, -4xx file, -5xx OTP and SMS, -6xx payment, -7xx phone, -8xx request code,
 * -9xx password.
 */
using System;

namespace Selroro.License.Client.Enum
{
    [Flags]
    public enum ResponseReasonCode
    {
        AccountDoesNotExist = -101,
        AccountExist = -102,
        PhoneNoOrPasswordInvalid = -103,

        UnregisteredSystem = -201,
        SystemIsOffline = -202,
        DeniedAccess = -203,

        InvalidLicenseId = -301,

        IncorrectFileTypeOrEmptyBase65 = -401,

        /// <summary>
        /// LicenseAuthService maps only -501, -502, -503, -504 and -507 to specific error codes,
        /// and every other reason becomes UNKNOWN_ERROR.
        /// </summary>
        OTPRequestDailyLimitExceeded = -501,
        OTPRequestTooFrequent = -502,
        OTPInvalid = -503,
        OTPExpired = -504,
        SMSUnsuccess = -505,
        SMSServiceIsNotActivated = -506,
        SMSServiceHasNoCredit = -507,

        InvalidStripeToken = -601,
        InvalidQROrderTableQuantity = -602,
        StripeError = -603,
        NoPaymentMethodAvailable = -604,
        SubscriptionAlreadyPurchased = -605,

        PhoneNoInvalid = -701,

        RequestCodeInvalid = -801,

        PasswordInvalid = -901,
        NewPasswordInvalid = -902
    }
}
