/*
 * Builds a customer's paged transaction history. It loads the customer's non-deleted synced
 * invoices, turns each stored invoice JSON into an Invoice, and attaches the config of the node
 * whose store issued it. The node list is read once in the constructor, so nodes added later are
 * not seen by this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;

using Newtonsoft.Json;

namespace Selroro.Server.Service.Implementation.Customer
{
    using Invoice = Selroro.Server.Domain.Entities.Invoice;

    public class TransactionService
    {
        private readonly NodeService _nodeService;
        private readonly TransactionRepo _transactionRepo;

        /// <summary>
        /// Filled once in the constructor, which casts the GetAll result to List&lt;Node&gt;.
        /// </summary>
        private readonly List<Node> _nodes = new List<Node>();

        public TransactionService(NodeService nodeService, TransactionRepo transactionRepo)
        {
            _nodeService = nodeService;
            _transactionRepo = transactionRepo;
            _nodes = (List<Node>)_nodeService.GetAll().objects;
        }

        public ResponseObjects GetTxn(int customer_id, int rows, int skip)
        {

            var rt = new ResponseObjects();

            var list = _transactionRepo.Select(x=> !x.is_delete && x.customer_id == customer_id, rows, skip);

            rt.objects = list;

            // First throws if no cached node matches an invoice's store. Clearing inv_json means
            // the response carries only the parsed invoice, not the raw JSON as well. is_local is
            // true when the recording store also issued the invoice.
            foreach (SyncInv inv in (List<SyncInv>)rt.objects)
            {
                inv.invoice = JsonConvert.DeserializeObject<Invoice>(inv.inv_json);
                inv.config = _nodes.First(x=> x.node_store_id == inv.inv_store_id).config;
                inv.inv_json = string.Empty;
                inv.is_local = inv.store_id == inv.inv_store_id;
            }

            // count is the total number of matching rows, ignoring rows and skip, so callers can
            // page through the results.
            rt.count = _transactionRepo.Count(x => !x.is_delete && x.customer_id == customer_id);

            return rt;
        }

    }
}
