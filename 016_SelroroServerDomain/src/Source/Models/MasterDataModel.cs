/*
 * Aggregate model built on RequestBase that gathers invoice lists, payments, items, tills,
 * categories, users, daily data and vouchers together with sales, cost, pax, discount and credit
 * totals. It is a plain container: no member computes anything, so every figure, including the
 * averages and per-pax values, must be filled in by the code that builds it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ServiceStack.DataAnnotations;
using Selroro.Server.Domain.Types;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Request.Abstract;

namespace Selroro.Server.Domain.Models
{
    public class MasterDataModel : RequestBase
    {
        /// <summary>
        /// Only this list starts empty; every other list here is null until assigned, so readers
        /// must null-check them.
        /// </summary>
        public List<Invoice> invoice_foc { get; set; } = new List<Invoice>();
        public List<Invoice> invoice_close { get; set; }
        public List<Invoice> invoice_void { get; set; }
        public List<Invoice> invoice_with_void_item { get; set; }
        public List<PaymentMethodModel> payment { get; set; }
        public List<PaymentMethodModel> foc_payment { get; set; }
        public List<ItemModel> item { get; set; }
        public OperationHistoryModel operation { get; set; }
        public List<TillModel> till { get; set; }
        public List<CategoryModel> category { get; set; }
        public List<UserModel> user { get; set; }
        public List<DailyDataModel> daily { get; set; }
        public List<VoucherModel> voucher { get; set; }
        public decimal balance_deduction_total { get; set; }
        public decimal cost { get; set; }
        public decimal average_sale_per_transaction { get; set; }
        public decimal average_item_per_transaction { get; set; }
        public decimal sale { get; set; }
        public decimal gross_sale { get; set; }
        public decimal net_sale { get; set; }
        public decimal net_profit { get; set; }
        public int pax { get; set; }
        public decimal sale_per_pax { get; set; }
        public decimal net_sale_per_pax { get; set; }
        /// <summary>
        /// Untyped, so its shape is whatever the producer assigns and serializers write it as-is.
        /// </summary>
        public object config { get; set; }
        public decimal discount { get; set; }
        public decimal total_rewarded_credit { get; set; }
        public decimal total_deducted_credit { get; set; }
    }
}
