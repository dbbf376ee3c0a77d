/*
 * Handles queue requests for a venue. Process checks a QueueModel against pax capacity, repairs
 * it, calls serviceQueue.Cancel, then picks a handler by action. Each handler sets a status and
 * creates or updates the stored entry. Waiting, SeatIn and Skip then push the queue to hub
 * clients. New waiting entries and reprints print a slip on the device's receipt printers. Seat-in
 * also starts a background thread that sends SMS reminders.
 */
using Selroro.Server.Cache;
using Selroro.Server.Domain.Enum.Action;
using Selroro.Server.Service.Implementation.Customer;
using Selroro.Server.Service.Implementation.Layout.Pax;
using Selroro.Server.Service.Implementation.Printer;
using Selroro.Server.Service.Model.Customer;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Enum.Status;
using Selroro.Server.Socket;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selroro.Server.Service.Implementation.Queue
{
    public class QueueProcessService
    {
        /// <summary>
        /// This one instance is used by every handler and also by the background reminder thread
        /// started from SendWaitingList.
        /// </summary>
        private readonly QueueService serviceQueue = new QueueService();
        private readonly PaxCapacityService servicePaxCapacity = new PaxCapacityService();
        private readonly QueueLogService serviceLog = new QueueLogService();
        private readonly PrinterService servicePrinter = new PrinterService();



        public QueueProcessService()
        {
        }

        /// <summary>
        /// Returns null when pax-capacity validation fails or no case matches the action; otherwise
        /// returns whatever the chosen handler returns.
        /// </summary>
        public QueueModel Process(QueueModel m)
        {
            QueueModel result = new QueueModel();

            if (!servicePaxCapacity.Validation(m))
            {
                return null;
            }
            // Repair only runs once Validation has passed, and it acts on m before any handler
            // reads it.
            servicePaxCapacity.Repair(m);
            // Cancel runs on every validated request, whatever the action.
            serviceQueue.Cancel();

            switch (m.action)
            {
                default:
                    result = null;
                    break;
                case QueueAction.Waiting:
                    result = Waiting(m);
                    break;
                case QueueAction.SeatIn:
                    result = SeatIn(m);
                    break;
                case QueueAction.Skip:
                    result = Skip(m);
                    break;
                case QueueAction.Call:
                    result = Call(m);
                    break;
                case QueueAction.Undo:
                    result = Undo(m);
                    break;
                case QueueAction.Reprint:
                    result = Reprint(m);
                    break;
                case QueueAction.Merge:
                    result = Merge(m);
                    break;
                case QueueAction.Assign:
                    result = Assign(m);
                    break;

            }
            
            return result;
        }

        /// <summary>
        /// The status is set before saving, so the stored entry carries Waiting. The slip prints
        /// only when the entry is new; updating an existing entry does not print again.
        /// </summary>
        private QueueModel Waiting(QueueModel m)
        {
            m.status = QueueStatus.Waiting;
            if (serviceQueue.Exist(m.id, false))
            {
               serviceQueue.Update(m);
            } else
            {
                serviceQueue.Create(m);
                SendWaitingSlip(m);
            }
            HubProcessor.PushQueue();
            return m;
        }
        private QueueModel SeatIn(QueueModel m)
        {
            m.status = QueueStatus.SeatIn;
            // Entries for this pax_capacity_id are completed before this entry is saved as SeatIn.
            serviceQueue.CompleteByPaxCapacity(m.pax_capacity_id);
            if (serviceQueue.Exist(m.id, false))
            {
                serviceQueue.Update(m);
            }
            else
            {
                serviceQueue.Create(m);
            }
            HubProcessor.PushQueue();
            // Runs after the hub push, on its own thread, so Process returns without waiting for
            // SMS sending.
            SendWaitingList();
            return m;
        }

        private QueueModel Skip(QueueModel m)
        {
            m.status = QueueStatus.Skip;
            if (serviceQueue.Exist(m.id, false))
            {
                serviceQueue.Update(m);
            }
            else
            {
                serviceQueue.Create(m);
            }
            HubProcessor.PushQueue();
            return m;
        }

        /// <summary>
        /// Unlike Waiting, SeatIn and Skip, this saves the entry without pushing the queue to hub
        /// clients.
        /// </summary>
        private QueueModel Call(QueueModel m)
        {
            m.status = QueueStatus.Call;
            if (serviceQueue.Exist(m.id, false))
            {
                serviceQueue.Update(m);
            }
            else
            {
                serviceQueue.Create(m);
            }
            return m;
        }

        private QueueModel Undo(QueueModel m)
        {
           
            return m;
        }
        /// <summary>
        /// Only existing entries are reprinted; the status is unchanged and nothing is saved.
        /// </summary>
        private QueueModel Reprint(QueueModel m)
        {
            if (serviceQueue.Exist(m.id, false))
            {
                SendWaitingSlip(m);
            }
            return m;
        }

        private QueueModel Merge(QueueModel m)
        {

            return m;
        }
        private QueueModel Assign(QueueModel m)
        {

            return m;
        }

        private void SendWaitingSlip(QueueModel m)
        {
            // waiting_ahead is filled in before the slip is built, so the printed slip shows the
            // current count.
            serviceQueue.AssignWaitingAhead(m);
            Printing.QueueSlip q = new Printing.QueueSlip();
            q.config = Storage.config;
            q.queue = m;
            PrinterModels printerList = servicePrinter.FindReceiptPrinter(m.device_id);
            // Prints one copy on each receipt printer that has a non-empty name; an empty list
            // prints nothing.
            foreach (PrinterModel p in printerList.printer)
            {
                if (!string.IsNullOrEmpty(p.printer_name))
                {
                    q.print(p.printer_name);
                }
            }
        }
        private void SendWaitingList()
        {
            System.Threading.Thread thread = new System.Threading.Thread(ExecuteSendWaitingList);
            thread.Start();
        }

        /// <summary>
        /// Reads the queue with its own QueueService and CustomerService instances. It does nothing
        /// when queue_sms_notification is off.
        /// </summary>
        private void ExecuteSendWaitingList()
        {
            QueueService service = new QueueService();
            CustomerService cs = new CustomerService();

            var lst = service.Read().queue_list;
            if (Storage.config.queue_sms_notification)
            {
                // Entries already called or seated are skipped.
                foreach (var m in lst.Where(p => p.status != QueueStatus.Call && p.status != QueueStatus.SeatIn))
                {

                    serviceQueue.AssignWaitingAhead(m);
                    // Example: with queue_sms_reminder 3, an entry with 2 ahead and sms_reminder 0
                    // gets a message. Once sms_reminder is non-zero, the entry is never messaged
                    // again.
                    if (m.waiting_ahead <= Storage.config.queue_sms_reminder && m.sms_reminder == 0)
                    {
                        if(cs.Exist(m.customer_id))

                        {

                            // Send SMS reminder.
                            SMSModel sms = new SMSModel();
                            var c = cs.Read(m.customer_id, true);
                            // Pads to three digits, so queue number 7 becomes "007".
                            string qno = m.queue_no.ToString("D3");

                            sms.message = string.Format("({0}) {1} is just {2} away for queue seat. please present your number and your name to {3} receptionist to proceed to queue seat. Thank you.", Storage.config.company_name, c.name, qno, m.waiting_ahead, Storage.config.company_address);
                            List<String> lstDestination = new List<string>();
                            // The country code and phone number are joined with no separator.
                            lstDestination.Add(c.phone_country_code + c.phone_no);
                            sms.destination_list = lstDestination;
                            bool isSuccess = Helper.SmsHelper.Send(sms);
                            // The counter only rises on success, so a failed send is tried again
                            // on the next seat-in.
                            if (isSuccess)
                            {
                                serviceQueue.IncrementSMSReminder(m, 1);
                            }
                        } else
                        {
                            // An entry with no matching customer is still counted, so it is not
                            // checked again.
                            serviceQueue.IncrementSMSReminder(m, 1);
                        }
                    }
                }
            }

        }



    }





}
