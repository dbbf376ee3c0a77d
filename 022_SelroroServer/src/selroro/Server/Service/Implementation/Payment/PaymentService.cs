/*
 * Loads, attaches, saves and deletes the payment rows of invoices and tidies payment amounts
 * before saving. Reads turn repository entities into payment models and attach each payment's
 * method through PaymentMethodService. Repair prepares an invoice's payments: it adds a missing
 * deposit payment, resolves payment methods, adjusts tender amounts and works out cash change.
 * Save writes the invoice's payments and soft-deletes any stored ones that are gone from the
 * invoice.
 */
using Selroro.Server.Domain.Entities;
 using Selroro.Server.Domain.Enum.Action;
 using Selroro.Server.Domain.Models;
 using Selroro.Server.Persistence.Implementation;
 
 namespace Selroro.Server.Service.Implementation.Payment;
using Invoice = Selroro.Server.Domain.Entities.Invoice;
 
 public partial class PaymentService
 {
     private readonly PaymentRepo _paymentRepo;
     private readonly PaymentMethodService _paymentMethodService;
 
     public PaymentService(PaymentRepo paymentRepo, PaymentMethodService paymentMethodService)
     {
         _paymentRepo = paymentRepo;
         _paymentMethodService = paymentMethodService;
     }
 
     /// <summary>
     /// The payment method is looked up once for each payment row.
     /// </summary>
     public IEnumerable<PaymentModel> Read(Invoice invoice)
     {
         var rtn = new List<PaymentModel>();
         var e_lst = _paymentRepo.Read(invoice);
         foreach (var e in e_lst)
         {
             var m = new PaymentModel();
 
             m.InitInhertedProperties(e);
             m.payment_method = _paymentMethodService.Read(m.payment_method_id);
 
             rtn.Add(m);
         }
 
         return rtn;
 
     }
 
     /// <summary>
     /// Payments for the whole list come from one read and are then matched to each invoice by
     /// invoice_id; an invoice with no match keeps whatever payment value it already had.
     /// </summary>
     public void Assign(List<Invoice> inv_lst)
     {
         if (inv_lst == null) { return; }
 
         var e_lst = Read(inv_lst);
 
         foreach (var inv in inv_lst) {
             if (e_lst.Any(x => x.invoice_id == inv.id)) {
                 inv.payment = e_lst.Where(x => x.invoice_id == inv.id).ToList();
             }
         }
     }
 
     public List<PaymentModel> Read(string ids, bool all = false, bool is_delete = false)
     {
         var rtn = new List<PaymentModel>();
         
         // The ids string is matched against the invoice_id column, and the all and is_delete
         // flags are passed through unchanged.
         var e_lst = _paymentRepo.Read("invoice_id",ids,all,is_delete);
         foreach (var e in e_lst)
         {
             var m = new PaymentModel();
 
             m.InitInhertedProperties(e);
             m.payment_method = _paymentMethodService.Read(m.payment_method_id);
 
             rtn.Add(m);
         }
         
         return rtn;
     }
 
     /// <summary>
     /// With basic left at true, the model is returned without its payment method.
     /// </summary>
     private PaymentModel Reader(PaymentEntity e, bool basic = true)
     {
         var rtn = new PaymentModel();
         
         rtn.InitInhertedProperties(e);
         if (basic) { return rtn;  }
 
         rtn.payment_method = _paymentMethodService.Read(rtn.payment_method_id);
 
         return rtn;
     }
 
     /// <summary>
     /// Null or empty input gives an empty list. Every payment method is read in one call and
     /// matched by id, and a payment whose method id is not found keeps a null payment_method.
     /// </summary>
     private List<PaymentModel> Reader(List<PaymentEntity> e_lst)
     {
         var rtn = new List<PaymentModel>();
         
         if(e_lst == null || e_lst.Count < 1){ return rtn; }
         
         foreach (var e in e_lst) { rtn.Add(Reader(e));}
         
         var payment_methods =_paymentMethodService.Read(true) ;
         foreach (var r in rtn)
         {
             if(payment_methods.payment_method.Any( x => x.id == r.payment_method_id) ) { r.payment_method = payment_methods.payment_method.First(x => x.id == r.payment_method_id); }
         }
 
         return rtn;
     }
 
     /// <summary>
     /// Unlike Save, ids are set to 0 before each write, so a stored id on the models is not sent
     /// to the repository.
     /// </summary>
     public void Create(Invoice invoice)
     {
         if (invoice.payment == null) { return; }
         foreach (var payment in invoice.payment)
         {
             payment.id = 0;
             _paymentRepo.Save(payment);
         }
     }
 
     public void Save(Invoice invoice)
     {
         // The stored payments are read before anything is written, so the comparison below sees
         // the old rows. If the invoice has no payments, the method returns without deleting the
         // stored rows.
         var e_lst = Read(invoice);
 
         if (invoice.payment == null || invoice.payment.Count < 1) { return; }
 
         foreach (var payment in invoice.payment)
         {
             _paymentRepo.Save(payment);
         }
 
         // Stored rows whose id is absent from the invoice are soft-deleted: with stored ids 5, 6
         // and 7 and invoice ids 5, 7 and 0, all three payments are saved and row 6 is deleted.
         foreach (var e in e_lst)
         {
             if (invoice.payment.Any(x => x.id == e.id)) { continue; }
             Deleter(e.id,false);
         }
     }
 
     public void Repair(Invoice invoice)
     {
         var total_tender_amount = 0.0M;
 
         // deposit
 
         if (invoice.reservation != null && invoice.deposit > 0)
         {
             // A deposit payment built from the invoice and reservation is added only when no
             // existing payment's note contains "deposit"; the list is copied so the new payment
             // is added to a fresh list.
             if (invoice.payment == null || invoice.payment.Count < 1 || !invoice.payment.Any( x => x.note.Contains("deposit") ))
             {
                 var payments = invoice.payment?.ToList() ?? new List<PaymentModel>();
                 var payment = new PaymentModel(invoice, invoice.reservation);
                 payments.Add(payment);
                 invoice.payment = payments;
             }                  
         }
         
         // tender 
 
         if (invoice.payment != null)
         {
             foreach (var m in invoice.payment)
             {
                 // When only a method code is given, it is resolved to an id before the method
                 // itself is loaded.
                 if (m.payment_method_id == 0 && !string.IsNullOrEmpty(m.payment_method_code))
                 {
                     m.payment_method_id = _paymentMethodService.Read(m.payment_method_code).id;
                 }
 
                 m.payment_method = _paymentMethodService.Read(m.payment_method_id);
                 m.invoice_id = invoice.id;
             }
 
             var member_payment = invoice.payment.Where(x => x.payment_method.payment_method_code == "MBCD").FirstOrDefault();            
             // A member-card (MBCD) payment whose tender equals the deduction balance is set to 0:
             // with a deduction of 20 and a tender of 20, it adds nothing to the total below.
             if(member_payment != null && invoice.deduction_balance > 0  && invoice.deduction_balance == member_payment.tender_amount)
             {
                 member_payment.payment_method =_paymentMethodService.Read(member_payment.payment_method_id);
                 member_payment.tender_amount = 0.0M;
             }
 
             // Only a single payment on a POS or restaurant sale is adjusted. Cash below the total
             // is raised to it (50 on 80 becomes 80). Cash on a zero total becomes 0. Non-cash
             // always equals the total (100 on 80 becomes 80). Cash above the total is kept, so
             // 100 on 80 leaves change of 20.
             if(invoice.payment.Count == 1)
             {
                 if (invoice.action is InvoiceAction.POS_SELL or InvoiceAction.RESTAURANT_SELL )
                 {
                     if(invoice.payment[0].payment_method.is_cash && invoice.payment[0].tender_amount < invoice.grand_total)
                     {
                         invoice.payment[0].tender_amount = invoice.grand_total;
                     }
 
                     if (invoice.payment[0].payment_method.is_cash && invoice.grand_total == 0 && invoice.payment[0].tender_amount != invoice.grand_total)
                     {
                         invoice.payment[0].tender_amount = invoice.grand_total;
                     }
                     if(!invoice.payment[0].payment_method.is_cash &  invoice.payment[0].tender_amount != invoice.grand_total)
                     {
                         invoice.payment[0].tender_amount = invoice.grand_total;
                     }
                 }
             }
 
             total_tender_amount = invoice.payment.Sum(x => x.tender_amount);
         }
 
         // change
 
         if (invoice.payment != null) {
             if(invoice.payment.Any( x => x.payment_method.is_cash ))
             {
                 // Change goes on the first cash payment and is the whole tender minus the grand
                 // total: cash 30 plus card 40 on a total of 80 gives -10.
                 invoice.payment.First(x => x.payment_method.is_cash) .change_amount = total_tender_amount - invoice.grand_total;                
             }
         }
 
     }
 
     /// <summary>
     /// Clears the ids in memory only; nothing is written.
     /// </summary>
     public void StripId(Invoice invoice)
     {
         if (invoice.payment == null) { return; }
         foreach (var payment in invoice.payment)
         {
             payment.id = 0;
         }
 
     }
     
     /// <summary>
     /// Returns how many payments were actually deleted; ids that do not exist are skipped and not
     /// counted.
     /// </summary>
     public int Delete(Invoice invoice)
     {
         if(invoice.payment == null) { return 0; }
         if(invoice.payment.Count<1) { return 0; }
 
         var affected = 0;
 
         foreach (var payment in invoice.payment)
         {
             if(Deleter(payment.id)) { affected++; }
         }
 
         return affected;
     }
 
     /// <summary>
     /// Checks that the row exists before deleting it, and passes the current time to the
     /// repository; hard_delete defaults to false.
     /// </summary>
     private bool Deleter(int id,bool hard_delete = false)
     {
         if (!Exist(id)) { return false; }
         return _paymentRepo.Delete(id,hard_delete, DateTime.Now);
     }
 
     public bool Exist(int id, bool all = false) => _paymentRepo.Exist(id,all);
 
 }
