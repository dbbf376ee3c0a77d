/*
 * Reads and saves combos for items of combo type, handing each combo to ComboGroupService so its
 * groups are loaded or saved with it. The list form reads all combos in one query and then matches
 * each one back to its item by item_id.
 */
using System.Collections.Generic;
using System.Linq;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Product.Combo
{
    public class ComboService
    {
        private readonly ComboRepo _comboRepo;
        private readonly ComboGroupService _comboGroupService;

        public ComboService(ComboRepo comboRepo, ComboGroupService comboGroupService)
        {
            _comboRepo = comboRepo;
            _comboGroupService = comboGroupService;
        }

        private ComboModel Reader(ComboEntity e)
        {
            var m = new ComboModel();
            m.InitInhertedProperties(e);
            return m;
        }

        public void Assign(ItemModel item)
        {
            // Items of any other type, and combo items without a combo row, are left untouched.
            if (item.type != ItemType.Combo) return;

            var e = _comboRepo.Read("item_id", item.id).FirstOrDefault();
            if (e == null) return;

            item.combo = Reader(e);
            _comboGroupService.Assign(item.combo);
        }

        public void Assign(List<ItemModel> itm_lst)
        {
            var combos = itm_lst.Where(x => x.type == ItemType.Combo).ToList();
            // Without combo items there is nothing to query, so the repository is not called with
            // an empty id list.
            if (combos.Count < 1) return;

            var list_m = _comboRepo.Read("item_id", string.Join(",", combos.Select(x => x.id))).Select(Reader).ToList();
            _comboGroupService.Assign(list_m);

            foreach (var itm in combos)
                itm.combo = list_m.FirstOrDefault(x => x.item_id == itm.id);
        }

        public void Save(ItemModel item)
        {
            if (item.type != ItemType.Combo || item.combo == null) return;

            // The combo is linked to its item before it is saved.
            item.combo.item_id = item.id;
            _comboRepo.Save(item.combo);

            // Repair runs only when groups are present, and always before the groups are saved.
            if (item.combo.combo_group != null) _comboGroupService.Repair(item.combo);
            _comboGroupService.Save(item.combo);
        }
    }
}
