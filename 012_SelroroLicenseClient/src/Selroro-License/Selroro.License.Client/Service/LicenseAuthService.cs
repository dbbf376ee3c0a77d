/*
 * Runs the SMS one-time-password flow against the license server. Process picks a handler by
 * request code. Each handler builds an AuthRequestMapper, posts it to the auth path through
 * RestHelper, and turns the reply's status and reason into an ErrorModel on the same AuthRequest
 * it returns. Select works apart from this: it posts an Auth object to a fixed address with Flurl
 * and skips LicenseConfiguration, authentication and preflight.
 */
using Flurl;
using Flurl.Http;
using Selroro.Interfaces;
using Selroro.License.Client.Request;
using Selroro.License.Client.Response;
using System;
using RestSharp;
using Selroro.License.Client.Helper;
using Newtonsoft.Json;

namespace Selroro.License.Client.Service
{
    public class LicenseAuthService
    {
        /// <summary>
        /// Relative path that RestHelper.Post joins onto the configured server.
        /// </summary>
        private static readonly string uri = "auth";

        private const string SVR_URL = "https://license.example";
        private const string AUTH_URI = "api/v3/auth/otp/sms";

        /// <summary>
        /// Flurl throws FlurlHttpException on a non-success status, and nothing here catches it.
        /// </summary>
        public Auth Select(Auth auth)
        {
            return SVR_URL.AppendPathSegment(AUTH_URI).PostJsonAsync(auth).ReceiveJson<Auth>().GetAwaiter().GetResult();
        }

        /// <summary>
        /// A registration OTP request takes the same path as a plain one. Unknown codes get
        /// INVALID_REQUEST with no network call.
        /// </summary>
        public AuthRequest Process(AuthRequest req)
        {
            switch (req.request)
            {
                case RequestCode.REQUEST_FOR_OTP_VERIFICATION:
                    return RequestForOtpVerification(req);
                case RequestCode.REQUEST_FOR_OTP:
                    return RequestForOtp(req);
                case RequestCode.REQUEST_OTP_FOR_REGISTRATION:
                    return RequestForOtp(req);
                default:
                    return Default(req);
            }
        }

        private AuthRequest Default(AuthRequest req)
        {
            req.error = new ErrorModel
            {
                code = ErrorCode.INVALID_REQUEST
            };
            return req;
        }

        private AuthRequest RequestForOtp(AuthRequest req)
        {
            // The mapper can throw while parsing the API id, before any request is sent.
            AuthRequestMapper reqmap = new AuthRequestMapper(req);

            var result = RestHelper.Post(uri, reqmap);

            // Null means the preflight failed, the status was not 200 or 202, or the call threw.
            // An empty body is handled the same way.
            if (string.IsNullOrEmpty(result))
            {
                req.error = new ErrorModel
                {
                    code = ErrorCode.UNKNOWN_ERROR
                };
                return req;
            }

            // A body that is not JSON makes DeserializeObject throw, and that is not caught.
            var o = JsonConvert.DeserializeObject<AuthResponseMapper>(result);
            if (o.status_code == Enum.ResponseStatusCode.OK)
            {
                return req;
            }

            // An Exception status becomes UNKNOWN_ERROR without reading reason_code. This error is
            // built directly with only a code, unlike the ErrorHelper.Select results below.
            if (o.status_code == Enum.ResponseStatusCode.Exception)
            {
                req.error = new ErrorModel
                {
                    code = ErrorCode.UNKNOWN_ERROR
                };
                return req;
            }

            // Any other status, such as Failed (-1), is explained by reason_code. For example,
            // status_code -1 with reason_code -502 becomes AUTH_OTP_SMS_REQUEST_TOO_FREQUENT.
            switch (o.reason_code)
            {
                case Enum.ResponseReasonCode.OTPExpired:
                    req.error = ErrorHelper.Select(ErrorCode.AUTH_OTP_SMS_VERIFY_OTP_EXPIRED);
                    break;
                case Enum.ResponseReasonCode.OTPInvalid:
                    req.error = ErrorHelper.Select(ErrorCode.AUTH_OTP_SMS_VERFIY_OTP_INCORRECT);
                    break;
                case Enum.ResponseReasonCode.OTPRequestDailyLimitExceeded:
                    req.error = ErrorHelper.Select(ErrorCode.AUTH_OTP_SMS_REQUEST_DAILY_LIMIT_EXCEEDED);
                    break;
                case Enum.ResponseReasonCode.OTPRequestTooFrequent:
                    req.error = ErrorHelper.Select(ErrorCode.AUTH_OTP_SMS_REQUEST_TOO_FREQUENT);
                    break;
                case Enum.ResponseReasonCode.SMSServiceHasNoCredit:
                    req.error = ErrorHelper.Select(ErrorCode.SMS_DOES_NOT_HAVE_ENOUGH_CREDIT);
                    break;
                default:
                    req.error = ErrorHelper.Select(ErrorCode.UNKNOWN_ERROR);
                    break;
            }
            return req;
        }

        /// <summary>
        /// Uses the same steps and reason mapping as RequestForOtp. The server tells the two apart
        /// only by the request_code the mapper sets, which is OTPVerify here.
        /// </summary>
        private AuthRequest RequestForOtpVerification(AuthRequest req)
        {
            AuthRequestMapper reqmap = new AuthRequestMapper(req);

            var result = RestHelper.Post(uri, reqmap);

            if (string.IsNullOrEmpty(result))
            {
                req.error = new ErrorModel
                {
                    code = ErrorCode.UNKNOWN_ERROR
                };
                return req;
            }

            var o = JsonConvert.DeserializeObject<AuthResponseMapper>(result);
            if (o.status_code == Enum.ResponseStatusCode.OK)
            {
                return req;
            }

            if (o.status_code == Enum.ResponseStatusCode.Exception)
            {
                req.error = new ErrorModel
                {
                    code = ErrorCode.UNKNOWN_ERROR
                };
                return req;
            }

            switch (o.reason_code)
            {
                case Enum.ResponseReasonCode.OTPExpired:
                    req.error = ErrorHelper.Select(ErrorCode.AUTH_OTP_SMS_VERIFY_OTP_EXPIRED);
                    break;
                case Enum.ResponseReasonCode.OTPInvalid:
                    req.error = ErrorHelper.Select(ErrorCode.AUTH_OTP_SMS_VERFIY_OTP_INCORRECT);
                    break;
                case Enum.ResponseReasonCode.OTPRequestDailyLimitExceeded:
                    req.error = ErrorHelper.Select(ErrorCode.AUTH_OTP_SMS_REQUEST_DAILY_LIMIT_EXCEEDED);
                    break;
                case Enum.ResponseReasonCode.OTPRequestTooFrequent:
                    req.error = ErrorHelper.Select(ErrorCode.AUTH_OTP_SMS_REQUEST_TOO_FREQUENT);
                    break;
                case Enum.ResponseReasonCode.SMSServiceHasNoCredit:
                    req.error = ErrorHelper.Select(ErrorCode.SMS_DOES_NOT_HAVE_ENOUGH_CREDIT);
                    break;
                default:
                    req.error = ErrorHelper.Select(ErrorCode.UNKNOWN_ERROR);
                    break;
            }
            return req;
        }
    }
}
