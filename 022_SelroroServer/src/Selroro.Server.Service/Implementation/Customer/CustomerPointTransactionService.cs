/*
 * Records customer loyalty points as transaction rows tied to an invoice: earned from the grand
 * total, redeemed from the invoice's deducted points, spent on coupon purchases, or reversed. A
 * reversal copies the earlier row of that type, negates its points and saves the copy as a new
 * Reverse row, so history is added to rather than edited. New rows all go through Create, which
 * stamps a local creation time and a UTC Unix update time before saving.
 */
using System;
using System.Linq;
using Selroro.Interfaces;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using Microsoft.Extensions.Configuration;
using Selroro.Server.Domain.Types;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Infrastructure;
using Selroro.Server.Utils;

namespace Selroro.Server.Service.Implementation.Customer
{
    using Invoice = Selroro.Server.Domain.Entities.Invoice;
    public class CustomerPointTransactionService
    {
       private readonly CustomerPointTransactionRepo    _customerPointTransactionRepo;

        public CustomerPointTransactionService(CustomerPointTransactionRepo customerPointTransactionRepo)
        {
            this._customerPointTransactionRepo = customerPointTransactionRepo;
        }

        public decimal Reward(Invoice invoice)
        {
            
            // A zero or negative conversion rate turns earning off, and no row is written.
            if (AppDb.config.marketing.point.conversion_rate<=0)
            {
                return 0;
            }
            // An earn row already tied to this invoice blocks a second award, so a repeated call
            // writes nothing.
            if (Exist(invoice, TransactionType.Earn))
            {
                return 0;//already rewarded
            }

            // Points are the grand total times the configured rate, rounded down; for example,
            // 123.45 at rate 0.1 gives 12.345, which is stored as 12.
            decimal amount = Math.Floor(invoice.grand_total * AppDb.config.marketing.point.conversion_rate);
            CustomerPointTransactionModel m=new CustomerPointTransactionModel(invoice,amount, TransactionType.Earn);
            Create(m);
            // Only the in-memory invoice object receives the awarded count, cast to int.
            invoice.rewarded_point = (int)amount;
            return amount;
        }

        public decimal Undo(Invoice invoice)
        {
            if (!Exist(invoice,TransactionType.Earn))
            {
                return 0;
            }
            CustomerPointTransactionModel m =Read(invoice, TransactionType.Earn);

            // Clearing the id and changing the type turns the copied earn row into a new Reverse
            // row; an earn of 12 yields a reverse of -12, which is also the return value.
            m.id = 0;
            m.type = TransactionType.Reverse;
            m.point *= -1;

            Create(m);
            return m.point;
        }

        public decimal Redeem(Invoice invoice)
        {
            // The deduction is stored as a negative amount, so a deduction of 50 is saved as -50.
            CustomerPointTransactionModel m = new CustomerPointTransactionModel(invoice, -1*invoice.deduction_point, TransactionType.Redeem);
            Create(m);
            return m.point;
        }

        public decimal RedeemReverse(Invoice invoice)
        {
            if (!Exist(invoice, TransactionType.Redeem))
            {
                return 0;
            }
            CustomerPointTransactionModel m = Read(invoice, TransactionType.Redeem);

            m.id = 0;
            m.type = TransactionType.Reverse;
            m.point *= -1;

            Create(m);
            return m.point;
        }

        public decimal Spent(CouponPurchaseItemizedModel purchase)
        {
            CustomerPointTransactionModel m = new CustomerPointTransactionModel(purchase);
            Create(m);
            return m.point;
        }

        /// <summary>
        /// Only the first non-deleted row for the invoice and type is used.
        /// </summary>
        public CustomerPointTransactionModel Read(Invoice invoice,TransactionType type)
        {
            var e= _customerPointTransactionRepo.Select(x => x.invoice_id == invoice.id && x.type==type && x.is_delete==false).FirstOrDefault();
            var m = Reader(e);
            return m;
        }

        public CustomerPointTransactionModel Reader(CustomerPointTransactionEntity e)
        {
            CustomerPointTransactionModel m=new CustomerPointTransactionModel();
            m.InitInhertedProperties(e);
            return m;
        }

        public int Create(CustomerPointTransactionModel m)
        {
            
            // Any id on the incoming model is discarded before Save, and the returned id is
            // whatever the model holds after Save.
            m.id = 0;
            m.datetime_create = DateTime.Now;
            m.timestamp_update = DatetimeUtility.ConvertToUnixTimestamp(DateTime.UtcNow);
            _customerPointTransactionRepo.Save(m);

            return m.id;
        }

        /// <summary>
        /// Saves only when a row with this id exists and returns 0 otherwise; the creation time is
        /// left as it was.
        /// </summary>
        public int Update(CustomerPointTransactionModel m)
        {
            if (Exist(m.id))
            {
                m.timestamp_update = DatetimeUtility.ConvertToUnixTimestamp(DateTime.UtcNow);
                _customerPointTransactionRepo.Save(m);
                return m.id;
            }

            return 0;
        }

        public bool Exist(int id, bool all = false)
        {
            return _customerPointTransactionRepo.Exist(id, all);
        }

        public bool Exist(Invoice invoice,TransactionType type)
        {
            return _customerPointTransactionRepo.Exist(x => x.invoice_id == invoice.id && x.type==type);
        }

        public bool Delete(int id, bool hard_delete = false)
        {
            return _customerPointTransactionRepo.Delete(id, hard_delete);
        }
    }
}
