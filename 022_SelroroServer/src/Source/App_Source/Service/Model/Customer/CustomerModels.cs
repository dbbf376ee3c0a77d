/*
 * Pairs a customer list with count_all, a long total kept separately from the list, so the two
 * need not agree.
 */
using System.Collections.Generic;

namespace Selroro.Server.Service.Model.Customer
{
    public class CustomerModels
    {
        private List<CustomerModel> _CustomerModels;
        private long _count_all;

        public List<CustomerModel> customer { get => _CustomerModels; set => _CustomerModels = value; }
        public long count_all { get => _count_all; set => _count_all = value; }
    }
}
