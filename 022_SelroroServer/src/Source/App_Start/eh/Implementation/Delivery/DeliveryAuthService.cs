/*
 * Issues and checks four-digit one-time codes sent by SMS to delivery customers, and answers login
 * checks against stored customer records. Process sends both code requests and code checks to
 * OTPVerify. For a request, OTPVerify applies rate limits, sends a new code through SendSms and
 * saves it; for a check, it hands off to Verify. Stored code records are read back per phone
 * number, and their tick timestamps are compared with DateTime.Now. New requests are refused after
 * more than 20 codes today or within 2 minutes of the last one. A code passes Verify for 5 minutes
 * and AuthByOtp for 10. The Auth methods return plain booleans from customer lookups.
 */
using Twilio.Rest.Api.V2010.Account;
using Twilio.Types;
using Twilio;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Domain.Enum.Response;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Selroro.Server.Global;

namespace Selroro.Server.Service.Implementation.Delivery
{
    public class DeliveryAuthService
    {
        /// <summary>
        /// Each instance builds its own repositories; code records read back through
        /// deliveryAuthSmsRepo carry the code and its timestamp in ticks.
        /// </summary>
        private readonly CustomerRepo customerRepo = new CustomerRepo();
        private readonly DeliveryAuthSmsRepo deliveryAuthSmsRepo = new DeliveryAuthSmsRepo();

        public DeliveryAuthService()
        {
            
        }



        /// <summary>
        /// 檢查otp
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public CustomerResponseModel Process(DeliveryAuthRequestModel req)
        {
            //驗證otp
            if (req.request == DeliveryAuthRequest.OTPRequest  || req.request == DeliveryAuthRequest.OTPVerify)
            {
                // Both request kinds go to OTPVerify, which splits them again; any other request
                // value falls through to Failure.
                return OTPVerify(req);
            }

            return new CustomerResponseModel(CustomerResponseStatus.Failure);


        }





        /// <summary>
        /// DELIVERY 登入驗證
        /// </summary>
        /// <param name="phone_no"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool Auth(string phone_no, string password)
        {          
            // An id containing wxid_ is matched only against the stored wechat_id, using the
            // password argument; a miss falls through to the fxid_ and phone checks below instead
            // of failing at once.
            if(phone_no.Contains("wxid_"))
            {
                if (this.customerRepo.Exist(x => x.is_delete == false  && x.wechat_id == password))
                {
                    return true;
                }
            }


            if (phone_no.Contains("fxid_"))
            {
                if (this.customerRepo.Exist(x => x.is_delete == false && x.facebook_id == password))
                {
                    return true;
                }
            }

            // Phone login accepts either the stored password or a code still inside AuthByOtp's
            // 10-minute window, so a code sent by OTPRequest also works in place of a password.
            if (this.customerRepo.Exist(x => x.is_delete == false && x.phone_no == phone_no))
            {
                var c = this.customerRepo.ReadByPhoneNo(phone_no.Trim());
                if (c.password == password || this.AuthByOtp(phone_no, password))
                {
                    return true;
                }
            }


            return false;
        }


        /// <summary>
        /// 密碼login
        /// </summary>
        /// <param name="phone_no"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool AuthByPassword(string phone_no, string password ,string password_db )
        {
            // Succeeds only when the stored password read by phone number equals the given one
            // exactly.
            if (this.customerRepo.Exist("phone_no", phone_no , false , false))
            {
                var c = this.customerRepo.ReadByPhoneNo(phone_no.Trim());
                if (c.password == password )
                {
                    return true;
                }
            }
            return false;
        }


        //驗證otp
        private CustomerResponseModel OTPVerify(DeliveryAuthRequestModel req)
        {

            //request otp
            if(req.request == DeliveryAuthRequest.OTPRequest)
            {
                // A missing phone number fails before any repository read or SMS send.
                if (string.IsNullOrEmpty(req.customer.phone_no))
                {
                    return new CustomerResponseModel(CustomerResponseStatus.Failure);
                }

                //讀取最新的otp
                var list = this.deliveryAuthSmsRepo.Read(req.customer.phone_no);

                // With no earlier records both limits are skipped; the daily check runs first, so
                // a number over its daily count gets RequestDailyLimiteExceeds even if its last
                // code was also recent.
                if (list.Count>0)
                {
                    if(CheckDailyLimit(list))
                    {
                        return new CustomerResponseModel(CustomerResponseStatus.RequestDailyLimiteExceeds);
                    }

                    if (CheckTimestamp(list))
                    {
                        return new CustomerResponseModel(CustomerResponseStatus.RequestTooFrequent);
                    }

                }

                //send otp 
                var otp = ToolKit.RandomNumberGenerator(4);
                // The code is saved only after SendSms reports success, so a failed send leaves no
                // record and does not count toward the daily or 2-minute limits.
                var sms_ok = SendSms(req.customer.phone_no ,otp);
                if(sms_ok)
                {
                    var otp_sms = new DeliveryAuthSmsEntity(req.customer.phone_no, otp);
                    this.deliveryAuthSmsRepo.Save(otp_sms);




                    return new CustomerResponseModel(CustomerResponseStatus.Suceess);
                }
                else
                {
                    return new CustomerResponseModel(CustomerResponseStatus.Failure);
                }

            }



            //verify otp
            if (req.request == DeliveryAuthRequest.OTPVerify)
            {
                // Both the submitted code and the phone number must be present before Verify reads
                // stored records.
                if (string.IsNullOrEmpty(req.otp))
                {
                    return new CustomerResponseModel(CustomerResponseStatus.Failure);
                }

                if (string.IsNullOrEmpty(req.customer.phone_no))
                {
                    return new CustomerResponseModel(CustomerResponseStatus.Failure);
                }

                return this.Verify(req);
            }


            return new CustomerResponseModel(CustomerResponseStatus.Failure);

        }


        /// <summary>
        /// 發送短信
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="ot"></param>
        /// <returns></returns>
        private static bool SendSms(string phone ,string ot)
        {
            // Credentials come from DeliveryConfig and TwilioClient.Init runs on every call; any
            // exception from init or message creation is logged and turned into false, which
            // OTPVerify reports as Failure.
            try
            {
                var SMS_ID = DeliveryConfig.SMS_ID;
                var SMS_TOKEN = DeliveryConfig.SMS_TOKEN;


                var accountSid = SMS_ID;
                var authToken = SMS_TOKEN;
                TwilioClient.Init(accountSid, authToken);


                var message = MessageResource.Create(
                    new PhoneNumber(phone),
                    from: new PhoneNumber(DeliveryConfig.SMS_PHONE),
                    body: DeliveryConfig.SMS_CONTENT(ot));


                return true;
            }
            catch(Exception ex)
            {
                Log._logger.Error(ex);
                return false;
            }
          
        }

        /// <summary>
        /// 檢查otp 有效性 
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        private CustomerResponseModel Verify(DeliveryAuthRequestModel req)
        {
            // All stored codes for the number are read; among those equal to the submitted code,
            // the newest by timestamp decides expiry. Example: if the newest match was saved 6
            // minutes ago the result is OTPExpired, and at 4 minutes it is Success.
            var otps = this.deliveryAuthSmsRepo.Read(req.customer.phone_no);

            if (otps.Count > 0)
            {
                if (otps.Any(x => x.otp == req.otp))
                {


                    var otpdb = otps.OrderByDescending(x => x.timestamp).Where(x => x.otp == req.otp).FirstOrDefault();

                    //檢查有效性
                    var t  = DateTime.Now;

                    // timestamp holds ticks, so subtracting it from DateTime.Now.Ticks gives the
                    // code's age; only an age above 5 minutes expires, so exactly 5.0 minutes
                    // still passes.
                    var ts = new TimeSpan(t.Ticks -  otpdb.timestamp);
                    if(ts.TotalMinutes > 5)
                    {
                        //expires
                        return new CustomerResponseModel(CustomerResponseStatus.OTPExpired);
                    }



                    return new CustomerResponseModel(CustomerResponseStatus.Suceess);


                }
                else
                {
                    return new CustomerResponseModel(CustomerResponseStatus.OTPInvalid);

                }
            }

            return new CustomerResponseModel(CustomerResponseStatus.OTPInvalid);
        }

      
        /// <summary>
        /// otp 登入驗證
        /// </summary>
        /// <param name="phone_no"></param>
        /// <param name="otp"></param>
        /// <returns></returns>
        public bool AuthByOtp(string phone_no, string otp)
        {
            // Uses the same newest-matching-code lookup as Verify but with a 10-minute window and
            // a boolean result, so a code 7 minutes old fails Verify yet passes here.
            var otps = this.deliveryAuthSmsRepo.Read(phone_no);

            if (otps.Count > 0)
            {
                if (otps.Any(x => x.otp == otp))
                {
                    var otpdb = otps.OrderByDescending(x => x.timestamp).Where(x => x.otp == otp).FirstOrDefault();

                    //檢查有效性
                    var t = DateTime.Now;

                    var ts = new TimeSpan(t.Ticks - otpdb.timestamp);
                    if (ts.TotalMinutes > 10)
                    {
                        //expires
                        return false;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }


        /// <summary>
        /// facebook login portal 
        /// </summary>
        /// <param name="phone_no"></param>
        /// <param name="facebook_id"></param>
        /// <returns></returns>
        public bool AuthByFacebook(string phone_no, string facebook_id)
        {
            // Unlike the fxid_ branch in Auth, this also needs the phone number to match a
            // non-deleted customer before facebook_id is compared.
            if (this.customerRepo.Exist(x => x.is_delete == false && x.phone_no == phone_no))
            {
                var c = this.customerRepo.ReadByPhoneNo(phone_no.Trim());
                if (c.facebook_id == facebook_id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// wechat login portal
        /// </summary>
        /// <param name="phone_no"></param>
        /// <param name="wechat_id"></param>
        /// <returns></returns>
        public bool AuthByWechat(string phone_no, string wechat_id)
        {
            // Requires a non-deleted customer with this phone number, then compares the stored
            // wechat_id exactly.
            if (this.customerRepo.Exist(x => x.is_delete == false && x.phone_no == phone_no))
            {
                var c = this.customerRepo.ReadByPhoneNo(phone_no.Trim());
                if (c.wechat_id == wechat_id)
                {
                    return true;
                }
            }
            return false;
        }








        /// <summary>
        /// 1.檢查otp當天發去總上限
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private static bool CheckDailyLimit(List<DeliveryAuthSmsEntity> list)
        {
            // Counts records whose tick timestamp falls on today's local date; the limit trips
            // only above 20, so a 21st send today is allowed and the request after it is refused.
            var nowtotd = DateTime.Now.Date;
            var i = list.Count(x => new DateTime(x.timestamp).Date == nowtotd);
            if (i > 20)
            {

                return true;
            }
            return false;
        }


        /// <summary>
        /// 2.檢查otp 發出時間是否太頻密
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private static bool CheckTimestamp(List<DeliveryAuthSmsEntity> list)
        {
            // Only the newest record matters, and callers reach this only with a non-empty list,
            // so otpdb is set; a code sent 90 seconds ago blocks the request, one sent 2 minutes
            // ago does not.
            var otpdb = list.OrderByDescending(x => x.timestamp).FirstOrDefault();

            //檢查有效性
            var t = DateTime.Now;

            var ts = new TimeSpan(t.Ticks - otpdb.timestamp);
            if (ts.TotalMinutes < 2)//有A條otp資料係過去2分鐘發出
            {

                return true;

            }

            return false;

        }





    }

}
