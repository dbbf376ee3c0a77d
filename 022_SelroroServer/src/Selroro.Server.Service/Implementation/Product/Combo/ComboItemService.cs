/*
 * Loads, attaches and saves the items of combo groups, each joined to the item it refers to.
 * Entities from ComboItemRepo become models, and each model's item is looked up in ItemRepo: one
 * query per row for a single read, or one full item read matched in memory for a list. Assign
 * overloads put the results on group models or on invoice itemized rows. Save makes the stored
 * items of a group match the group's in-memory list: it stamps the group id, writes all items, and
 * deletes stored rows that are no longer listed.
 */
using System.Collections.Generic;
using System.Linq;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Product.Combo
{
    public partial class ComboItemService
    {
        private readonly ComboItemRepo _comboItemRepo;
        private readonly ItemRepo _itemRepo;

        public ComboItemService(ComboItemRepo comboItemRepo, ItemRepo itemRepo)
        {
            _comboItemRepo = comboItemRepo;
            _itemRepo = itemRepo;
        }

        public ComboItemModel Read(int id)
        {
            var db = _comboItemRepo.Read(id);
            var data = Reader(db, true);
            return data;
        }

        /// <summary>
        /// Each itemized row gets the combo item whose id equals its combo_item_id; rows with no
        /// match keep their current combo_item.
        /// </summary>
        public void Assign(List<InvoiceComboItemizedModel> cb_itemized_list, bool all = false,
            bool is_delete = false)
        {
            var list = Read(cb_itemized_list, all, is_delete);

            foreach (var itemized in cb_itemized_list)
            {
                if (list.Any(x => x.id == itemized.combo_item_id))
                {
                    itemized.combo_item = list.First(x => x.id == itemized.combo_item_id);
                }
            }
        }

        private List<ComboItemModel> Read(ComboGroupModel combo_group, bool all = false, bool is_delete = false)
        {
            // With all set, deleted and active rows both come back; otherwise only rows whose
            // is_delete equals the argument, so the default returns active rows only.
            var list_db = all
                ? _comboItemRepo.Select(x => x.combo_group_id == combo_group.id, false)
                : _comboItemRepo.Select(x => x.combo_group_id == combo_group.id && x.is_delete == is_delete, false);

            var data = Reader(list_db);

            return data;
        }

        /// <summary>
        /// Expects a non-null list; items for all groups are read at once and split by
        /// combo_group_id, and a group with no items gets an empty list.
        /// </summary>
        public void Assign(List<ComboGroupModel> cb_grp_list, bool all = false, bool is_delete = false)
        {
            if (cb_grp_list.Count < 1)
            {
                return;
            }

            var list = Read(cb_grp_list, all, is_delete);

            foreach (var combo_group in cb_grp_list)
            {
                combo_group.combo_item =
                    list.Where(x => x.combo_group_id == combo_group.id)
                        .ToList();
            }
        }

        public void Assign(ComboGroupModel combo_group, bool all = false, bool is_delete = false)
        {
            combo_group.combo_item = Read(combo_group, all, is_delete);
        }

        private ComboItemModel Reader(ComboItemEntity e, bool read_once = true)
        {
            var m = new ComboItemModel();
            m.InitInhertedProperties(e);

            // Only a single read fetches the item here; list reads pass false and match items from
            // one bulk load instead.
            if (read_once)
            {
                m.item = _itemRepo.Read(m.item_id);
            }

            return m;
        }


        private List<ComboItemModel> Reader(List<ComboItemEntity> list_e)
        {
            var list_m = new List<ComboItemModel>();

            // Returning early on an empty list skips loading the whole item table.
            if (list_e.Count <= 0)
            {
                return list_m;
            }

            var item_list_db = _itemRepo.Read();

            foreach (var e in list_e)
            {
                var m = Reader(e, false);
                // FirstOrDefault leaves item null when no item has that item_id.
                m.item = item_list_db.FirstOrDefault(x => x.id == m.item_id);

                list_m.Add(m);
            }

            return list_m;
        }

        public void Update()
        {
        }

        public void Create()
        {
        }

        public void Save(ComboGroupModel combo_group)
        {
            // Stored items are read before saving, so that rows dropped from the group can be
            // found afterwards.
            var list_db = Read(combo_group);

            Repair(combo_group);

            // A group with no items is treated as emptied, so all of its stored items are deleted.
            if (combo_group.combo_item == null || combo_group.combo_item.Count < 1)
            {
                Delete(combo_group);
                return;
            }

            _comboItemRepo.SaveAll(combo_group.combo_item);

            foreach (var item_db in list_db)
            {
                // Removal is matched by id, so an incoming item is kept only if it has the same id
                // as the stored row; for example, stored ids 4,5 against incoming 4 delete row 5.
                if (!combo_group.combo_item.Any(x => x.id == item_db.id))
                {
                    Delete(item_db.id);
                }
            }

            list_db = Read(combo_group);
        }

        /// <summary>
        /// hard_delete is handed to the repository, which decides whether the row is removed or
        /// only flagged.
        /// </summary>
        public bool Delete(int id, bool hard_delete = false)
        {
            return _comboItemRepo.Delete(id, hard_delete);
        }

        /// <summary>
        /// Removes every item row of the group by its combo_group_id in one repository call.
        /// </summary>
        public void Delete(ComboGroupModel combo_group)
        {
            _comboItemRepo.Delete("combo_group_id", combo_group.id);
        }

        public bool Exist(int id, bool all = false)
        {
            return _comboItemRepo.Exist(id, all);
        }

        /// <summary>
        /// Sets each item's combo_group_id to the group's id; a null or empty item list is left as
        /// it is.
        /// </summary>
        public void Repair(ComboGroupModel combo_group)
        {
            if (combo_group.combo_item == null || combo_group.combo_item.Count < 1)
            {
                return;
            }

            foreach (var combo_item in combo_group.combo_item)
            {
                combo_item.combo_group_id = combo_group.id;
            }
        }
    }
}
