/*
 * Loads and stores coupon spend records, each tied to a coupon purchase and an invoice, through
 * CouponSpendItemizedRepo. Reads by invoice or by purchase skip soft-deleted rows, and entities
 * become models by copying inherited properties. The Assign methods attach spend lists to purchase
 * models, one purchase at a time or a batch in a single read keyed by the joined purchase ids.
 * Create clears the id and sets the creation time, then goes through Save, which stamps the update
 * time and clears the delete flag.
 */
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selroro.Server.Service.Implementation.Coupon
{
    using Invoice = Selroro.Server.Domain.Entities.Invoice;
    public class CouponSpendItemizedService
    {
		private readonly CouponSpendItemizedRepo _couponSpendItemizedRepo;
		private readonly CouponService _couponService;

		public CouponSpendItemizedService(CouponSpendItemizedRepo couponSpendItemizedRepo, CouponService couponService)
        {
			_couponSpendItemizedRepo = couponSpendItemizedRepo;
			_couponService = couponService;
        }

		#region Read
		public List<CouponSpendItemizedModel> Read(Invoice invoice)
		{
			var list_e = _couponSpendItemizedRepo.Select(x=> !x.is_delete && x.invoice_id == invoice.id);

			return Reader(list_e);
		}

		public List<CouponSpendItemizedModel> Read(string ids, bool all = false,bool is_delete=false)
		{
			// The purchase ids go in as a comma-separated string with the name
			// coupon_purchase_itemized; all and is_delete are handed through unchanged.
			var list_e = _couponSpendItemizedRepo.Read("coupon_purchase_itemized", ids, all, is_delete);

			return Reader(list_e);
		}

		public List<CouponSpendItemizedModel> Read(CouponPurchaseItemizedModel purchase)
		{
			var list_e = _couponSpendItemizedRepo.Select(x=> !x.is_delete && x.coupon_purchase_itemized_id == purchase.id);

			return Reader(list_e);
		}
		#endregion

		/// <summary>
		/// Assing spend coupon to it's usupned purchase.
		/// NOTE: CALL THIS METHOD AFTER ALL OF THE PURCHASES OBJECTS ACTUALLY CREATED IN INVOICE.
		/// </summary>
		/// <param name="list_purchase"></param>
		public void Assign(List<CouponPurchaseItemizedModel> list_purchase)
		{
			// Example: purchases with ids 4 and 9 give "4,9", read in one call; the ids must
			// already be set, so call this after the purchases are created.
			var purchase_ids = String.Join<int>(",", list_purchase.Select(x => x.id).ToArray());

			var list_spend = Read(purchase_ids);

			foreach (var purchase in list_purchase)
			{
				// Each purchase gets only the spends whose purchase id matches its own, and an
				// empty list when none match.
				purchase.coupon_spend_itemized = list_spend.Where(x => x.coupon_purchase_itemized_id == purchase.id).ToList();
			}
		}

		/// <summary>
		/// Assing spend coupon to it's purchase.
		/// </summary>
		/// <param name="purchase"></param>
		public void Assign(CouponPurchaseItemizedModel purchase)
		{
			// Exist and Read use the same not-deleted filter, so the property is never left null.
			if (Exist(purchase))
			{
				var spend_list = Read(purchase);
				purchase.coupon_spend_itemized = spend_list;
			}
			else
			{
				purchase.coupon_spend_itemized = new List<CouponSpendItemizedModel>();
			}
		}

		#region Reader

		List<CouponSpendItemizedModel> Reader(List<CouponSpendItemizedEntity> list_e)
		{
			var lm = new List<CouponSpendItemizedModel>();

			foreach (var e in list_e)
			{
				lm.Add(Reader(e));
			}

			return lm;
		}

		CouponSpendItemizedModel Reader(CouponSpendItemizedEntity e)
		{
			var m = new CouponSpendItemizedModel();
			m.InitInhertedProperties(e);

			return m;
		}

		#endregion

		#region Save

		public int Create(CouponSpendItemizedModel m)
		{
			m.id = 0;
			m.datetime_create = DateTime.Now;
			// Returns whatever id the model holds after the repository save.
			Save(m);
			return m.id;
		}

		public int Update(CouponSpendItemizedModel m)
		{
			var exist = Exist(m.id);
			if (!exist) return 0;

			Save(m);
			return m.id;
		}

		public void Save(CouponSpendItemizedModel m)
		{
			m.timestamp_update = DatetimeUtility.ConvertToUnixTimestamp(DateTime.UtcNow);
			m.is_delete = false;

			_couponSpendItemizedRepo.Save(m);
		}

		public bool Delete(int id, bool hard_delete = false)
		{
			return _couponSpendItemizedRepo.Delete(id, hard_delete);
		}
		#endregion 

		public bool Exist(int id, bool all = false)
		{
			return _couponSpendItemizedRepo.Exist(id, all);
		}
		public bool Exist(CouponPurchaseItemizedModel purchase)
		{
			return _couponSpendItemizedRepo.Exist(x=> !x.is_delete && x.coupon_purchase_itemized_id == purchase.id);
		}

		public bool Exist(int customer_id,int purchase_id)
		{
			return _couponSpendItemizedRepo.Exist(customer_id, purchase_id);
		}
	}
}
