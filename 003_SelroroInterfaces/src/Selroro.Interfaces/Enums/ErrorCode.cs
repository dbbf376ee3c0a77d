/*
 * Numbers every failure that a result can report, in numeric ranges by service: invoice and table
 * codes in the 200s and 300s, OTP and SMS in the 400s, accounts at 500, devices at 600, payment
 * methods at 700, unknown and QR near 900, license at 1000, user at 1100, OTP verify at 1200,
 * objects at 2000, templates at 2100, reports at 2200, SMS auth at 6000, registry at 9000 and bot
 * at 9900. ErrorModel.code carries one of these, and ErrorHelper.Select uses the member name as
 * the message text, so a name change is as visible as a value change. The order in the source does
 * not follow the values and changes nothing. A new member must take a number unused anywhere in
 * this enum, because two names sharing a value would leave ToString, and so the message, showing
 * just one of them.
 */
using System;

namespace Selroro.Interfaces
{
    [Serializable]
    [Flags]
    public enum ErrorCode
    {


        // Server
        Cart_Empty                          = 220,
        Customer_Already_Set                = 221,
        /// <summary>
        /// The number inside a name is not its value: Table_Occupied_201 is 222 and
        /// TABLE_IN_USE_350 is 223, so code that compares numeric values must use 222 and 223.
        /// </summary>
        Table_Occupied_201                  = 222,
        TABLE_IN_USE_350                    = 223,
        /// <summary>
        /// In the same way, Invoice_Action_Deleted_303 is 302, while 303 belongs to
        /// Invoice_Action_Not_Found on the next line.
        /// </summary>
        Invoice_Action_Deleted_303          = 302,
        Invoice_Action_Not_Found            = 303,
        Reservation_Post_Not_found_305      = 305,
        FailedToDelete                      = 310,
        FileOrDirectoryAlreadyExist         = 311,
        FileOrDirectoryNotExist             = 312,
        /// <summary>
        /// Although it is listed with the server codes, 903 follows the QR range, coming after
        /// QR_CACHE_INVOICE_NOT_FOUND_IN_DB at 902.
        /// </summary>
        QRcode_Order_Sync_Failed            = 903,

        // Root level
        INTERNET_NOT_AVAILABLE              = 100,
        UNAUTHORIZED_ACCESS                 = 101,

        // Transaction service
        INVOICE_INCORRECT                       = 201,
        INVOICE_OUTDATED                        = 202,
        INVOICE_TRANSACTED                      = 203,
        INVOICE_INCOMPLETE                      = 204,
        INVOICE_NOT_FOUND_IN_DB                 = 205,
        INVOICE_TABLE_SWITCH_FAILED             = 206,
        INVOICE_DUPLICATE_FAILED_TABLE_NOT_EMPTY= 207,
        INVOICE_CUSTOMER_IS_VERIFIED            = 208,
        INVOICE_CUSTOMER_VERIFICATION_NOT_REQUIRED = 209,
        INVOICE_CUSTOMER_IS_NOT_VERIFIED        = 210,

        /// <summary>
        /// The void failures take 211 and 212, which extends the invoice range 201 to 210 with no
        /// gap.
        /// </summary>
        INVOICE_VOID_FAILED_INSUFFICIENT_BALANCE = 211,
        INVOICE_VOID_FAILED_INSUFFICIENT_POINT   = 212,

        // Account error
        ILLEGAL_ACTION                      = 301,
        INVALID_REQUEST                     = 401,
        
        // Auth services
        AUTH_OTP_VERIFY_INVALID             = 1200,
        AUTH_OTP_VERIFY_EXPIRED             = 1201,

        // Sms services
        SMS_DOES_NOT_HAVE_ENOUGH_CREDIT     = 420,
        SMS_NOT_FOUND_IN_DB                 = 421,
        SMS_SENDING_FAILURE                 = 422,

        // OTP Generation
        OTP_REQUEST_LIMIT_EXCEEDED             = 411,
        OTP_REQUEST_TOO_FREQUENT               = 412,
        /// <summary>
        /// Other OTP failures are separate members in other ranges, such as USER_OTP_IS_INVALID at
        /// 1114, AUTH_OTP_VERIFY_INVALID at 1200 and AUTH_OTP_SMS_VERFIY_OTP_INCORRECT at 6002.
        /// Each has its own value and its own message text.
        /// </summary>
        OTP_INVALID                            = 413,
        OTP_EXPIRED                            = 414,

        // Account service
        INCORRECT_ACCOUNT_OR_PASSWORD       = 500,
        /// <summary>
        /// The account codes run from 500 to 508. ACCOUNT_EXIST shares 501 with
        /// ActionCode.CUSTOMER_REGISTRATION, but the two are separate types, so a bare integer can
        /// only be read once its enum is known.
        /// </summary>
        ACCOUNT_EXIST                       = 501,
        ACCOUNT_DOES_NOT_EXIST              = 502,
        ACCOUNT_ADDRESS_EXIST               = 503,
        ACCOUNT_ADDRESS_DOES_NOT_EXIST      = 504,
        ACCOUNT_TXN_EXIST                   = 505,
        ACCOUNT_TXN_DOES_NOT_EXIST          = 506,
        ACCOUNT_SEARCH                      = 507,
        ACCOUNT_DOES_NOT_SEARCH             = 508,

        // Device service
        DEVICE_UID_NOT_AVAILABLE             = 600,
        DEVICE_EXIST                         = 601,
        DEVICE_NOT_EXIST                     = 602,
        DEVICE_LICENSE_QUOTA_EXCEEDED        = 603,
        DEVICE_TYPE_NOT_AVAILABLE            = 604,

        // Payment method service
        PAYMENT_METHOD_EXIST                = 701,
        PAYMENT_METHOD_NOT_EXIST            = 702,

        // Unknown error
        UNKNOWN_ERROR                       = 900,

        // QR services
        QR_CACHE_INVOICE_OUTDATED           = 901,
        QR_CACHE_INVOICE_NOT_FOUND_IN_DB    = 902,

        // License service
        LICENSE_FORMAT_INVALID                  = 1000,
        LICENSE_SIGNATURE_EMPTY                 = 1001,
        LICENSE_SIGNATURE_ILLEGAL               = 1002,
        LICENSE_KEY_NOT_FOUND                   = 1003,
        LICENSE_KEY_SUSPENDED                   = 1004,
        LICENSE_KEY_HARDWARE_INVALID            = 1005,
        LICENSE_KEY_USED                        = 1006,
        LICENSE_KEY_TRIAL_USED                  = 1007,
        LICENSE_INFO_INCOMPLETE                 = 1008,
        LICENSE_DEVICE_ID_INVALID               = 1010,
        LICENSE_DEVICE_QUOTA_EXCEEDED           = 1011,
        /// <summary>
        /// LICENSE_SERVER_EXCEPTION is 1009 even though it is listed after 1011. Together with the
        /// others, the license range covers 1000 to 1016 with no gap.
        /// </summary>
        LICENSE_SERVER_EXCEPTION                = 1009,
        LICENSE_ACTIVATION_QUOTA_INVALID        = 1012,
        LICENSE_NOT_FOUND                       = 1013,
        LICENSE_ACTIVATION_TOTP_INVALID         = 1014,
        LICENSE_DEVICE_ID_NOT_REGISTERED        = 1015,
        LICENSE_DEVICE_ID_SUSPICIOUS            = 1016,

        // User service
        USER_SELECTED_SHOP_INVALID              = 1100,
        USER_SUBSCRIPTION_DEVICE_REQUEST_INVALID = 1101,
        USER_PAYMENT_SOURCE_NOT_FOUND           = 1102,
        USER_PURCHASE_LICENSE_REQUEST_INVALID   = 1103,
        USER_PURCHASE_DEVICE_REQUEST_INVALID    = 1104,
        USER_PURCHASE_EXPIRY_DATE_NOT_IN_A_WHOLE_MONTH = 1105,
        USER_PURCHASE_PAYMENT_FAILED            = 1106,
        USER_HAS_NO_OWNERSHIP                   = 1107,

        /// <summary>
        /// The user range goes on up to 1114 after the purchase codes, so the next free user value
        /// is 1115.
        /// </summary>
        USER_REGISTRATION_INFO_INCOMPLETE       = 1108,
        USER_REGISTRATION_ACCOUNT_EXIST         = 1109,
        USER_EMAIL_IS_CONFIRMED                 = 1110,
        USER_ACCOUNT_DOES_NOT_EXIST             = 1111,
        USER_EMAIL_EXIST                        = 1112,
        USER_PHONE_NO_IS_INVALID                = 1113,
        USER_OTP_IS_INVALID                     = 1114,


        // Object service
        OBJECT_S3_UPLOAD_FAILED                 = 2000,
        OBJECT_S3_GENERATE_PRE_SIGNED_URL_FAILED = 2001,
        OBJECT_S3_BAD_REQUEST                   = 2002,

        // Template service
        TEMPLATE_DOES_NOT_EXIST                 = 2100,
        TEMPLATE_HAS_NO_OWNERSHIP               = 2101,

        // Template render service
        TEMPLATE_PDF_RENDER_NOT_AVAILABLE                   = 2102,
        TEMPLATE_EXCEL_RENDER_NOT_AVAILABLE                 = 2103,
        TEMPLATE_UNABLE_TO_CONNECT_AND_READ                 = 2104,

        // Report service
        REPORT_DOES_NOT_EXIST                               = 2200,
        REPORT_RENDER_EXCEPTION                             = 2201,

        // Auth service
        AUTH_OTP_SMS_REQUEST_DAILY_LIMIT_EXCEEDED           = 6000,
        /// <summary>
        /// The SMS auth codes take 6000 to 6007 in order. ActionCode's auth block uses the same
        /// numbers 6000 to 6002 with different meanings.
        /// </summary>
        AUTH_OTP_SMS_REQUEST_TOO_FREQUENT                   = 6001,
        AUTH_OTP_SMS_VERFIY_OTP_INCORRECT                   = 6002,
        AUTH_OTP_SMS_VERIFY_ACCOUNT_INVALID                 = 6003,
        AUTH_OTP_SMS_PHONE_NUMBER_INVALID                   = 6004,
        AUTH_OTP_SMS_LICENSE_NOT_FOUND                      = 6005,
        AUTH_OTP_SMS_VERIFY_OTP_EXPIRED                     = 6006,
        AUTH_OTP_SMS_REQUEST_OTP_PARAMETER_INVALID          = 6007,

        //Registry service

        REGISTRY_VERSION_DOWNLOAD_URL_NOT_AVAILABLE = 9000,

        //Bot service

        BOT_DOWNLOAD_FAILED                            = 9900,
        /// <summary>
        /// The bot codes from 9900 to 9913 are contiguous, so 9914 is the next free value.
        /// </summary>
        BOT_UNZIP_FAILED                               = 9901,
        BOT_LOCAL_CONFIG_CORRUPTED                     = 9902,
        BOT_SERVER_VERSION_UNDEFINED                   = 9903,
        BOT_DATABASE_NOT_AVAILABLE                     = 9904,
        BOT_DATABASE_SCHEMA_NOT_EXIST                  = 9905,
        BOT_SERVER_UNKNOWN_ERROR                       = 9906,
        BOT_DATABASE_CURRENT_VERSION_INVALID           = 9907,
        BOT_DATABASE_TARGET_VERSION_INVALID            = 9908,
        BOT_SERVER_NOT_AVAILABLE                       = 9909,
        BOT_DEVICE_VERSION_INVALID                     = 9910,
        BOT_INTERNET_NOT_AVAILABLE                     = 9911,
        BOT_DATABASE_UPDATE_FAILED                     = 9912,
        BOT_DOWNLOAD_NOT_AVAILABLE                     = 9913



    }
}
