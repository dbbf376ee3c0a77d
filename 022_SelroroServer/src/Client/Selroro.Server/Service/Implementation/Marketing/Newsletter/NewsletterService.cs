/*
 * Sends an SMS newsletter to the customers returned by CustomerService.Read(false). Work starts
 * Worker on a new thread, so the caller returns at once. Worker sends m.content to one customer at
 * a time and logs any failure.
 */
using Selroro.Server.Helper;
using Selroro.Server.Service.Implementation.Customer;
using Selroro.Server.Service.Model.Customer;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Models;
using Selroro.Server.Utils;
using System.Collections.Generic;
using System.Linq;

namespace Selroro.Server.Service.Implementation.Marketing.Newsletter
{
    public class NewsletterService
    {
        private readonly CustomerService _customerService = new CustomerService();

        public NewsletterService()
        {    
        }

        public void Work(NewsletterModel m)
        {
            
            // The thread is started and not joined, so Work returns before any message goes out.
            var th = new System.Threading.Thread(() => Worker(m));
            th.Start();
           
        }

        public void Worker(NewsletterModel m)
        {
            List<CustomerModel> list = _customerService.Read(false).customer.ToList();

            foreach (var cus in list)
            {
                try
                {
                    List<string> destination = new List<string>();
                    // The number is the trimmed country code followed by phone_no, so "+60 " and
                    // "123456" give "+60123456"; a null field throws and is logged.
                    destination.Add(cus.phone_country_code.Trim()+cus.phone_no);
                    var smsModel = new SMSModel
                    {
                        destination_list = destination,
                        message = m.content
                    };
                    
                    SmsHelper.Send(smsModel);

                }
                catch (System.Exception e)
                {
                    Log._logger.Error(e);
                }

                // The pause also follows failed sends, so 10 customers take about 50 seconds.
                System.Threading.Thread.Sleep(5000);
            }

        }
    }
}
