/*
 * Handles posted transactions by their action code under api/Transaction. Only the invoice tag
 * update action reaches the invoice service, which returns the updated model.
 */
using System.Web.Http;
using Selroro.Interfaces;
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Invoice;
using Selroro.Server.Service.Model;

namespace Selroro.Server.Controller
{
    [RoutePrefix("api/Transaction")]
    public class TransactionController : AuthBaseController
    {
        private readonly InvoiceService _ser = new InvoiceService();

        [HttpPost]
        [Route("")]
        public TransactionModel Process(TransactionModel trans)
        {
            switch (trans.action)
            {
                case ActionCode.TRANSACTION_INVOICE_TAG_UPDATE:
                    return _ser.UpdateTag(trans);
            }
            // Any other action code sends the posted model back untouched.
            return trans;
        }
    }
}
