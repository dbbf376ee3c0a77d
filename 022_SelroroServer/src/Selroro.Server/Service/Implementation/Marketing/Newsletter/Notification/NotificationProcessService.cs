using System.Collections.Generic;
 using Newtonsoft.Json;
 using Selroro.Server.Domain.Entities;
 using Selroro.Server.Domain.Models;
 using Selroro.Server.Helper;
 using Selroro.Server.Infrastructure;
 using Selroro.Server.Service.Implementation.Customer;
 using Selroro.Server.Service.Implementation.Payment;
 using Selroro.Server.Utils;
 
 namespace Selroro.Server.Service.Implementation.Marketing.Newsletter.Notification;
using Invoice = Selroro.Server.Domain.Entities.Invoice;
 
 public class NotificationProcessService
 {
     private readonly IdentityService _identityService;
 
     public NotificationProcessService(IdentityService identityService)
     {
         _identityService = identityService;
     }
 
     public void SmsNotifier(Invoice invoice)
     {
         if(invoice.customer_id == 0) { return; }
         if (!AppDb.config.marketing.point.sms_notification && !AppDb.config.marketing.credit.sms_notification) { return; }
         if(!MiscUtils.Internet() || AppDb.config.offline_mode) { return;}
 
         var msg_m = AppDb.config.marketing.notification.msg;
         var msg = (string)msg_m.GetType().GetProperty(_identityService.LanguagePreference(invoice.customer))?.GetValue(msg_m, null);
         if(string.IsNullOrEmpty(msg)) { return; }
 
         invoice.customer_point_total = invoice.customer.Point;
         invoice.customer_balance_total = invoice.customer.Credit;
         
         msg = TextRenderHelper.Do(input: msg,data: invoice);
 
         var destination_list = new List<string>();
         destination_list.Add(invoice.customer.PhoneNumber);
         
         SMSModel msg_model = new SMSModel();  
         msg_model.destination_list= destination_list;                  
         msg_model.message=msg;
         SmsHelper.Send(msg_model);
     }
 }
