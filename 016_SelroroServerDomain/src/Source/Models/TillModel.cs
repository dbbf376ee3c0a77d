/*
 * Till entry model with three constructors: an initial deposit from an operation, an invoice at
 * its grand total, or an invoice at the net amount of one payment.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Types;
using Selroro.Server.Domain.Enum.Action;

namespace Selroro.Server.Domain.Models
{
    public partial class TillModel : TillEntity
    {
        public TillAction action { get; set; }
        public string action_name { get; set; }

        public UserModel user { get; set; }
        public int device_id { get; set; }
    }
    public partial class TillModel
    {
        public TillModel() { }
        /// <summary>
        /// Amount comes from the operation's amount, which OrmLite does not map, so it must have
        /// been set in memory.
        /// </summary>
        public TillModel(OperationHistoryModel op)
        {
            this.amount = op.amount;
            this.operation_history_id = op.id;
            this.user_id = op.user_id;
            this.type = TillType.initial_deposit;
            this.action = TillAction.initial_deposit;
        }
        /// <summary>
        /// The user comes from the invoice, not from the operation.
        /// </summary>
        public TillModel(Invoice invoice, OperationHistoryModel op)
        {
            this.invoice_id = invoice.id;
            this.amount = invoice.grand_total;
            this.operation_history_id = op.id;
            this.user_id = invoice.user_id;
            this.type = TillType.invoice;
            this.action = TillAction.invoice;
        }
        public TillModel(Invoice invoice, OperationHistoryModel op, PaymentModel payment)
        {
            this.invoice_id = invoice.id;
            // Net amount kept: tender 50 with change 12.50 records 37.50.
            this.amount = payment.tender_amount - payment.change_amount;
            this.operation_history_id = op.id;
            this.user_id = invoice.user_id;
            this.type = TillType.invoice;
            this.action = TillAction.invoice;
        }
    }
}
