/*
 * Serializable model that reuses the payment currency entity without adding members.
 */
using System;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    [Serializable]
    public class PaymentCurrencyModel : PaymentCurrencyEntity
    {

    }
}
