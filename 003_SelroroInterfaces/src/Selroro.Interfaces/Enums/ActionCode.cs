/*
 * Numbers the operations that a request can name, in blocks by service: root codes from 103 to
 * 800, license at 1000, user at 1100, transaction at 2122, report at 3000, kitchen at 5000, auth
 * at 6000, customer changes at 8001 and registry at 9000. Each value is given explicitly, so the
 * order of members in the source has no effect on the numbers. A new member needs a number not
 * used elsewhere in this enum. Auth.action holds one of these, and its unset value 0 belongs to no
 * member.
 */
using System;

namespace Selroro.Interfaces
{
    [Serializable]
    [Flags]
    public enum ActionCode
    {
        // Root level
        CUSTOMER_REGISTRATION   = 501,
        CUSTOMER_LOGIN          = 502,
        COMMON_UPDATE           = 103,
        COMMON_SYNC             = 121,
        SEND_BY_SMS             = 800,

        // License service
        LICENSE_ACTIVATE                = 1000,
        LICENSE_TRIAL                   = 1001,
        LICENSE_ACTIVATE_OFFLINE_REQUEST= 1002,
        LICENSE_ACTIVATE_OFFLINE_VERIFY = 1003,

        // User service
        USER_UPDATE                     = 1101,
        USER_CHANGE_PASSWORD            = 1102,
        USER_ADD_SHOP                   = 1103,
        USER_CREATE_CUSTOMER            = 1104,
        USER_SUBSCRIBE_QR_CODE_ORDER_BASIC_PLAN = 1105,
        USER_SUBSCRIBE_QR_CODE_ORDER_PREMIUM_PLAN  = 1106,
        USER_SUBSCRIBE_QR_ORDER_ANNUAL_PLAN = 1107,
        USER_DEPOSIT_SMS_BALANCE = 1108,
        USER_ADD_CARD = 1109,
        USER_SELECT_DEFAULT_CARD = 1110,
        USER_ADD_CARD_WITH_DEFAULT = 1111,
        USER_SUBSCRIBE_MULTIPLE_DEVICE_MONTHLY = 1112,
        USER_PURCHASE_MULTIPLE_DEVICE = 1113,
        USER_EMAIL_CONFIRMATION_RESEND  = 1114,
        USER_UPDATE_EMAIL               = 1115,
        USER_ADD_OR_UPDATE_PHONE_NO     = 1116,
        USER_SUBSCRIBE_LITE_MONTHLY     = 1117,
        USER_SUBSCRIBE_LITE_YEARLY      = 1118,
        /// <summary>
        /// The user codes run from 1101 to 1119 with no gap, so the next free user value is 1120.
        /// </summary>
        USER_PURCHASE_LITE              = 1119,

        // Transaction service
        TRANSACTION_INVOICE_TAG_UPDATE  = 2122,

        //Report 
        REPORT_RENDER_IN_PDF = 3000,
        REPORT_RENDER_IN_EXCEL = 3001,

        //Auth
        AUTH_OTP_SMS_REQUEST            = 6000,
        AUTH_OTP_SMS_REQUEST_PROMOT     = 6001,
        AUTH_OTP_SMS_VERIFY             = 6002,

        //Kitchen
        KITCHEN_ITEM_TO_NEW_ORDER       = 5000,
        KITCHEN_ITEM_TO_PREPARED        = 5001,
        KITCHEN_ITEM_TO_COMPLETED       = 5002,

        //Adding for Customer changes
        UPDATE_CUSTOMER                 = 8001,
        UPDATE_PAYMENT_METHOD           = 8002,
        Balance_Validation_OTP_Customer = 8003,
        /// <summary>
        /// The registry pair differ only in whether a download is included. ErrorCode also uses
        /// 9000, for REGISTRY_VERSION_DOWNLOAD_URL_NOT_AVAILABLE, but the two enums are separate
        /// types, so the shared number does not clash.
        /// </summary>
        REGISTRY_VERSION_WITHOUT_DOWNLOAD = 9000,
        REGISTRY_VERSION_WITH_DOWNLOAD = 9001

    }
}
