/*
 * Payment method model adding subtotal, count, currency, error, action and image path to the
 * entity, with a copy constructor and an array wrapper.
 */
using System;
using Selroro.Interfaces;
using ServiceStack.DataAnnotations;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    [Serializable]
    public class PaymentMethodModel : PaymentMethodEntity
    {
        public decimal subtotal { get; set; }
        public int count { get; set; }

        public PaymentCurrencyModel currency { get; set; }
        public ErrorModel error { get; set; }
        public Selroro.Interfaces.ActionCode action { get; set; }

        public string image_path { get; set; }
        public PaymentMethodModel() { }
        /// <summary>
        /// A null source returns early with every field at its default, so PaymentModel and
        /// TableReservationModel receive an empty object instead of null. Only the entity fields
        /// plus subtotal and count are copied; currency, error, action and image_path stay unset on
        /// the copy.
        /// </summary>
        public PaymentMethodModel(PaymentMethodModel m)
        {
            if (m == null)
                return;
            id = m.id;
            sequence = m.sequence;
            codename = m.codename;
            name_abbrev = m.name_abbrev;
            name = m.name;
            enable_drawer = m.enable_drawer;
            enable_receipt = m.enable_receipt;
            is_cash = m.is_cash;
            datetime_create = m.datetime_create;
            is_delete = m.is_delete;
            subtotal = m.subtotal;
            count = m.count;
            is_sales_exclusive = m.is_sales_exclusive;
        }
    }
    [Serializable]
    public class PaymentMethodModels
    {
        public PaymentMethodModel[] payment_method { get; set; }
    }
}
