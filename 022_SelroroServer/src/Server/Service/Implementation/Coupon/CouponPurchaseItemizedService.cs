/*
 * Reads and saves itemized coupon purchases, and attaches each purchase's coupon through
 * CouponService when it is read or repaired. Void gives a spend's quantity back to its purchase.
 * Create and Update both write through Save, which stamps the UTC update time and clears
 * is_delete, so any write also undeletes the purchase.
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
	public class CouponPurchaseItemizedService
	{
		private readonly CouponPurchaseItemizedRepo _couponPurchaseItemizedRepo;
		private readonly CouponService _couponService;

		public CouponPurchaseItemizedService(CouponPurchaseItemizedRepo couponPurchaseItemizedRepo, CouponService couponService)
		{
			_couponPurchaseItemizedRepo = couponPurchaseItemizedRepo;
			_couponService = couponService;
		}

		#region Read

		public CouponPurchaseItemizedModel Read(int id)
		{
			// Unlike FindByCustomerId, this lookup does not leave out rows marked deleted.
			var e = _couponPurchaseItemizedRepo.Select(x => x.id == id).FirstOrDefault();

			return Reader(e);
		}

		public List<CouponPurchaseItemizedModel> FindByCustomerId(int customer_id)
		{
			// Only the customer's purchases that are not marked deleted.
			var list_e = _couponPurchaseItemizedRepo.Select(x => !x.is_delete && x.customer_id == customer_id);

			return list_e.Select(Reader).ToList();
		}

		#endregion

		#region Reader

		CouponPurchaseItemizedModel Reader(CouponPurchaseItemizedEntity e)
		{
			var m = new CouponPurchaseItemizedModel();
			// Copies the entity's fields onto the model before the coupon is attached.
			m.InitInhertedProperties(e);
			_couponService.Assign(m);

			return m;
		}

		#endregion

		/// <summary>
		/// Assign the coupon to each purchase sent by the client.
		/// </summary>
		/// <param name="list_purchase"></param>
		public void Repair(List<CouponPurchaseItemizedModel> list_purchase)
		{
			foreach (var purchase in list_purchase)
			{
				_couponService.Assign(purchase);
			}
		}

		/// <summary>
		/// Give back to its purchase what a deleted spend had used.
		/// </summary>
		/// <param name="spend"></param>
		public void Void(CouponSpendItemizedModel spend)
		{
			// If the spend's purchase is not found, nothing changes.
			if (!Exist(spend.coupon_purchase_itemized_id)) return;

			var purchase = Read(spend.coupon_purchase_itemized_id);
			// Example: a usage_count of 3 and a spend quantity of 2 leave 1, and the purchase is
			// marked as not spent.
			purchase.usage_count -= spend.quantity;
			purchase.is_spend = false;

			Update(purchase);
		}

		#region Save

		public int Create(CouponPurchaseItemizedModel m)
		{
			// The id is reset so the model is saved as a new row; the id returned is whatever m.id
			// holds after Save.
			m.id = 0;
			m.datetime_create = DateTime.Now;
			Save(m);
			return m.id;
		}

		public int Update(CouponPurchaseItemizedModel m)
		{
			var exist = Exist(m.id);
			// An unknown id saves nothing and returns 0.
			if (!exist) return 0;

			Save(m);
			return m.id;
		}

		public void Save(CouponPurchaseItemizedModel m)
		{
			// The update stamp is taken from UTC time.
			m.timestamp_update = DatetimeUtility.ConvertToUnixTimestamp(DateTime.UtcNow);
			// Every save clears the delete flag, so saving a deleted purchase brings it back.
			m.is_delete = false;

			_couponPurchaseItemizedRepo.Save(m);
		}

		#endregion

		public bool Exist(int id, bool all = false)
		{
			return _couponPurchaseItemizedRepo.Exist(id, all);
		}
	}
}
