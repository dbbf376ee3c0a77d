/*
 * Turns CouponRepo entities into CouponModel objects and writes models back through the same
 * repository. Reads pass each entity through Reader, which also converts stored comma-separated
 * item and category ids into integer lists. Update and Validate first ask the repository whether
 * the id exists.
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
	public class CouponService
    {

		private readonly CouponRepo _couponRepo;
		public CouponService(CouponRepo couponRepo)
		{
			_couponRepo = couponRepo;
		}

		public CouponModels Read()
		{
			var e = new CouponModels();

			var coupons = _couponRepo.Read();
			e.coupon = Reader(coupons);

			return e;
		}

		public CouponModel Read(int id)
		{
			// Takes the first match for the id, so the result is null when none exists; Validate
			// checks Exist before calling this.
			var coupon = _couponRepo.Select(x => x.id == id).FirstOrDefault();

			return Reader(coupon);
		}
		/// <summary>
		/// Assing coupon to purchase if exist.
		/// </summary>
		/// <param name="purchase"></param>
		public void Assign(CouponPurchaseItemizedModel purchase)
		{
			// Passes all=true to the repository check, and leaves purchase.coupon unchanged when
			// no coupon is found.
			var exist = Exist(purchase.coupon_id, true);
			if (!exist) return;

			purchase.coupon = Read(purchase.coupon_id);
		}

		#region Reader

		CouponModel Reader(CouponEntity e)
		{
			var m = new CouponModel();
			m.InitInhertedProperties(e);

			// Lists start empty so callers never get null, and stay empty when the applying type
			// is ALL. Example: "3,7" becomes [3, 7]; a non-numeric entry makes int.Parse throw.
			m.applying_item_list = new List<int>();
			m.applying_category_list = new List<int>();
			if (m.applying_product_type != Interfaces.ApplyingType.ALL)
			{
				if (!string.IsNullOrEmpty(m.applying_item_ids))
				{
					m.applying_item_list = m.applying_item_ids.Split(',').Select(int.Parse).ToList();
				}
				if (!string.IsNullOrEmpty(m.applying_category_ids))
				{
					m.applying_category_list = m.applying_category_ids.Split(',').Select(int.Parse).ToList();
				}
			}

			return m;
		}

		List<CouponModel> Reader(List<CouponEntity> list_e)
		{
			var lm = new List<CouponModel>();

			foreach (var e in list_e)
			{
				lm.Add(Reader(e));
			}



			return lm;
		}

		#endregion

		#region Save

		public void Create(CouponModel m)
		{
			m.id = 0;
			m.datetime_create = DateTime.Now;
		}

		public int Update(CouponModel m)
		{
			var exist = Exist(m.id);
			if (!exist) return 0;

			Save(m);
			return m.id;
		}

		public void Save(CouponModel m)
		{
			// The update time is a Unix timestamp of the current UTC time, and clearing is_delete
			// means saving a soft-deleted coupon restores it.
			m.timestamp_update = DatetimeUtility.ConvertToUnixTimestamp(DateTime.UtcNow);
			m.is_delete = false;

			_couponRepo.Save(m);
		}

		public bool Delete(int id, bool hard_delete = false)
		{
			return _couponRepo.Delete(id, hard_delete);
		}
		#endregion 

		public bool Exist(int id, bool all = false)
		{
			return _couponRepo.Exist(id, all);
		}
		/// <summary>
		/// Validate coupon with basic rules. Use before any transaction
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public bool Validate(int id)
		{
			if (!Exist(id)) return false;

			var coupon = Read(id);
			if (coupon.is_disable) return false;
			// Expiry is compared with local time, and a coupon expiring exactly now still passes.
			if (coupon.datetime_expiry < DateTime.Now) return false;

			return true;
		}
    }
}
