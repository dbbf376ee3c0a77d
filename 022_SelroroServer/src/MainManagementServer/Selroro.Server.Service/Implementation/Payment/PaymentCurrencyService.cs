/*
 * Maps payment currency records between the repository's entities and models, and passes writes
 * through to the repository. Reads convert each entity with Reader, which copies inherited
 * properties into a new model. The list read keeps only rows not marked deleted, while the single
 * read by id applies no such filter. Create and Update both end in Save, and Update saves only
 * after Exist confirms the id. Default picks a currency from a list the caller already holds.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using ServiceStack.OrmLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selroro.Server.Service.Implementation.Payment
{
    public class PaymentCurrencyService
    {
        private readonly PaymentCurrencyRepo _paymentCurrencyRepo;
        public PaymentCurrencyService(PaymentCurrencyRepo paymentCurrencyRepo)
        {
            _paymentCurrencyRepo = paymentCurrencyRepo;
        }

        public PaymentCurrencyModel Read(int id)
        {
            // Deleted rows are still returned here, unlike the list overload.
            var e = _paymentCurrencyRepo.Select(x => x.id == id).FirstOrDefault();
            var m = Reader(e);
            return m; 
        }

        public List<PaymentCurrencyModel> Read()
        {
            var list_e = _paymentCurrencyRepo.Select(x => !x.is_delete).ToList();
            var list = Reader(list_e);
            return list;

        }

        private List<PaymentCurrencyModel> Reader(List<PaymentCurrencyEntity> list_e)
        {
            List<PaymentCurrencyModel> list = new List<PaymentCurrencyModel>();
            foreach (var e in list_e)
            {
                list.Add(Reader(e));
            }
            return list;
        }
        public PaymentCurrencyModel Reader(PaymentCurrencyEntity e)
        {
            var m = new PaymentCurrencyModel();
            m.InitInhertedProperties(e);
           
            return m;
        }
        public PaymentCurrencyModel Create(PaymentCurrencyModel m)
        {
            // Any id the caller supplied is discarded, and the timestamp is the server's local
            // time.
            m.id = 0;
            m.datetime = DateTime.Now;

            Save(m);
            return m;
        }
        public PaymentCurrencyModel Update(PaymentCurrencyModel m)
        {
            // Returns null, without saving, when the id is not found.
            if (Exist(m.id)) { Save(m); return m; } else return null;
        }
        public PaymentCurrencyModel Default(List<PaymentCurrencyModel> list_m)
        {
            // Falls back to the first item when none is flagged, and an empty list yields null. If
            // several items are flagged as default, the first in list order wins.
            var m = list_m.Where(x => x.is_default).FirstOrDefault();
            if (m != null) return m;

            m = list_m.FirstOrDefault();

            return m;
        }
        public PaymentCurrencyModel Save(PaymentCurrencyModel m)
        {
            _paymentCurrencyRepo.Save(m);
        
            return m;
        }
        public bool Delete(int id, bool hard_delete=false)
        {

            return _paymentCurrencyRepo.Delete(id, hard_delete);
        }
        public bool Exist(int id, bool all = false)
        {
            var e = _paymentCurrencyRepo.Exist(id, all);
            
            return e;
        }
    }
}
