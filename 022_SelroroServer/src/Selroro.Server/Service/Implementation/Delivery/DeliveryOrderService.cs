/*
 * Records a customer's delivery order locally, passes the invoice on to InvoiceProcessService, and
 * keeps the stored order's sync_fail flag and delivery_id in step with whether that call produced
 * a delivery id. Process saves the same order object up to three times, so its id stays stable
 * across saves. In both outcomes Process reports success and starts Sync, a background call to the
 * configured local server made 20 seconds later. Update reloads an order by the invoice's
 * server_delivery_id, copies the new status and any reward points, and sends a push notification
 * for the three customer-facing stages. The Read methods rebuild each model's invoice from the
 * JSON stored with it.
 */
using Newtonsoft.Json;
using Selroro.Server.Cache;
using Selroro.Bot.Core.Helper;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Domain.Enum.Response;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Model.Customer;
using Selroro.Server.Service.Model.Delivery;
using Selroro.Server.Service.Model.Invoice;
using Selroro.Server.Domain.Enum.Status;
using System.Collections.Generic;
using System.Threading;

namespace Selroro.Server.Service.Implementation.Delivery
{
    public class DeliveryOrderService
    {
        private readonly DeliveryOrderRepo deliveryOrderRepo = new DeliveryOrderRepo();
        private readonly InvoiceProcessService invoiceProcessService = new InvoiceProcessService();

        public CustomerResponseModel Process(InvoiceModel invoice)
        {
            if (invoice == null)
            {
                return new CustomerResponseModel(CustomerResponseStatus.Failure);
            }

            DeliveryOrderModel order = new DeliveryOrderModel();
            // The snapshot is taken before server_delivery_id is assigned below, so the stored
            // JSON, and the invoice that Read later rebuilds from it, carries the invoice's
            // earlier value of that field.
            order.json = JsonConvert.SerializeObject(invoice);
            // The order is saved as unsynced first, so if InvoiceProcessService.Process throws,
            // the stored row remains marked sync_fail.
            order.sync_fail = true;
            order.customer_id = invoice.delivery_address.customer_id;
            order.invoice = invoice;
            order.push_notification_id = invoice.push_notification_id;
            // Relies on the repository save filling order.id, which is then copied onto the
            // invoice so later delivery updates can find this order through Read(int).
            Save(order);
            invoice.server_delivery_id = order.id;

            var result = invoiceProcessService.Process(invoice);

            var deliveryId = result.delivery_id;
            // A delivery_id of 0 means processing yielded no delivery. The order is re-saved still
            // flagged sync_fail and is still returned under the success status with the order as
            // payload.
            if (deliveryId == 0)
            {
                order.sync_fail = true;
                Save(order);
                CustomerResponseModel pending = new CustomerResponseModel(CustomerResponseStatus.Suceess);
                pending.payload = order;
                Sync();
                return pending;
            }

            order.sync_fail = false;
            order.delivery_id = deliveryId;
            order.status = DeliveryStatus.NewOrder;
            Save(order);

            CustomerResponseModel response = new CustomerResponseModel(CustomerResponseStatus.Suceess);
            response.payload = order;
            Sync();
            return response;
        }

        public void Sync()
        {            
            // A new thread is started per call and not joined, so Process returns without waiting
            // for the delayed request.
            Thread thd = new Thread(ThreadBody);
            thd.Start();
        }

        private void ThreadBody()
        {
            // Waits 20000 ms (20 s) before issuing the GET to the configured local server's
            // /invoice/delivery path using the local credentials.
            Thread.Sleep(20000);
            RestConnModel reqo4 = new RestConnModel()
            {
                auth_account = Storage.config.instance_local_usr,
                auth_password = Storage.config.instance_local_pwd,
                time_out = 50000,
                uri = $"{Storage.config.instance_local_svr}/invoice/delivery",
                url = Storage.config.instance_local_svr,
            };
            // The response of the GET is not read, and nothing here reports a failure back to the
            // caller.
            RestHelper.Get(reqo4);
        }

        public int Save(DeliveryOrderModel m)
        {
            deliveryOrderRepo.Save(m);
            return m.id;
        }

        public DeliveryOrderModels Read(CustomerModel customer)
        {
            DeliveryOrderModels models = new DeliveryOrderModels();
            List<DeliveryOrderModel> lst = new List<DeliveryOrderModel>();
            // Passes "created_date" and the customer's id to the repository; every entity returned
            // is converted, including its invoice JSON.
            List<DeliveryOrderEntity> lstEnt = deliveryOrderRepo.Read("created_date", customer.id);
            lst = ToDeliveryOrderModel(lstEnt);
            models.order = lst.ToArray();
            return models;
        }

        public void Update(InvoiceDeliveryModel m)
        {
            // Looks the order up by the delivery's server_delivery_id, the id that Process stamped
            // on the invoice.
            DeliveryOrderModel order = Read(m.server_delivery_id);
            order.status = m.status;
            // Points are only overwritten when positive, so a value of 0 or less keeps whatever
            // point_rewarded the order already had.
            if(m.invoice.rewarded_point > 0)
            {
                order.point_rewarded = m.invoice.rewarded_point;
            }
            deliveryOrderRepo.Save(order);

            // Statuses other than Prepare, OnDelivery and Delivered are saved but send no
            // notification; title and alert texts are rendered from config templates against the
            // order.
            if (order.status == DeliveryStatus.Prepare)
            {
                JpushHelper.Push(order.push_notification_id, TextRenderHelper.Do(Storage.config.delivery_push_on_prepare_alert, order), TextRenderHelper.Do(Storage.config.delivery_push_on_prepare_title, order));
            }else if(order.status == DeliveryStatus.OnDelivery)
            {
                JpushHelper.Push(order.push_notification_id, TextRenderHelper.Do(Storage.config.delivery_push_on_deliver_alert, order), TextRenderHelper.Do(Storage.config.delivery_push_on_deliver_title, order));
            }
            else if (order.status == DeliveryStatus.Delivered)
            {
                JpushHelper.Push(order.push_notification_id, TextRenderHelper.Do(Storage.config.delivery_push_on_delivered_alert, order), TextRenderHelper.Do(Storage.config.delivery_push_on_delivered_title, order));
            }
        }

        public DeliveryOrderModel Read(int id)
        {
            DeliveryOrderEntity ent = deliveryOrderRepo.Select(x => x.id == id);
            DeliveryOrderModel mdl = ToDeliveryOrderModel(ent);
            return mdl;
        }

        private DeliveryOrderModel ToDeliveryOrderModel(DeliveryOrderEntity x)
        {
            DeliveryOrderModel m = new DeliveryOrderModel();
            m.InitInhertedProperties(x);
            // Depends on json having been copied from the entity by InitInhertedProperties; the
            // invoice is a fresh deserialized object, not shared with any other model.
            m.invoice = JsonConvert.DeserializeObject<InvoiceModel>(m.json);
            return m;
        }

        private List<DeliveryOrderModel> ToDeliveryOrderModel(List<DeliveryOrderEntity> lstEnt)
        {
            List<DeliveryOrderModel> lstOx = new List<DeliveryOrderModel>();
            foreach (DeliveryOrderEntity leEnt in lstEnt)
            {
                lstOx.Add(ToDeliveryOrderModel(leEnt));
            }
            return lstOx;
        }
    }
}
