/*
 * Loads combo groups for combos, attaches their items through ComboItemService, and keeps stored
 * groups in step with a combo's in-memory list. Reads go through ComboGroupRepo, then each model
 * is filled from its entity and given its items. Assign hangs groups on combo models ordered by
 * sequence. Save writes each incoming group with its items, then removes stored groups the combo
 * no longer lists, and every group delete also removes that group's items.
 */
using System.Collections.Generic;
using System.Linq;
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Product.Combo
{
    public partial class ComboGroupService
    {
        public readonly ComboGroupRepo ComboGroupRepo;
        public readonly ComboItemService ComboItemService;

        public ComboGroupService(ComboGroupRepo comboGroupRepo, ComboItemService comboItemService)
        {
            ComboGroupRepo = comboGroupRepo;
            ComboItemService = comboItemService;
        }

        /// <summary>
        /// Loads groups whose combo_id matches the combo; all and is_delete are passed to the
        /// repository unchanged.
        /// </summary>
        public List<ComboGroupModel> Read(ComboModel combo, bool all = false, bool is_delete = false)
        {
            var list_db = ComboGroupRepo.Read("combo_id", combo.id, all, is_delete);
            var data = Reader(list_db);
            return data;
        }

        public ComboGroupModel Read(int id)
        {
            var db = ComboGroupRepo.Read(id);
            var data = Reader(db, true);
            return data;
        }

        /// <summary>
        /// Copies the entity's inherited fields into a new model and loads that group's items;
        /// read_once does not change the result here.
        /// </summary>
        private ComboGroupModel Reader(ComboGroupEntity e, bool read_once = true)
        {
            var m = new ComboGroupModel();
            m.InitInhertedProperties(e);

            ComboItemService.Assign(m);

            return m;
        }

        /// <summary>
        /// Items are attached twice: once per group inside the single Reader, then again in one
        /// batch call over the whole list.
        /// </summary>
        private List<ComboGroupModel> Reader(List<ComboGroupEntity> list_e)
        {
            var list_m = new List<ComboGroupModel>();

            foreach (var e in list_e)
            {
                list_m.Add(Reader(e, false));
            }

            ComboItemService.Assign(list_m);

            return list_m;
        }

        /// <summary>
        /// When the combo has no groups, combo.combo_group is left as it was rather than set to an
        /// empty list.
        /// </summary>
        public void Assign(ComboModel combo)
        {
            var list = Read(combo);

            if (list == null || list.Count < 1)
            {
                return;
            }

            list = list.OrderBy(x => x.sequence).ToList();
            combo.combo_group = list;
        }


        /// <summary>
        /// Groups for every combo are read in one call, then split by combo_id; a combo with no
        /// groups gets an empty list.
        /// </summary>
        public void Assign(List<ComboModel> combo_list)
        {
            if (combo_list == null || combo_list.Count < 1)
            {
                return;
            }

            var list = Read(combo_list);

            foreach (var combo in combo_list)
            {
                combo.combo_group = list.Where(x => x.combo_id == combo.id)
                    .OrderBy(x => x.sequence)
                    .ToList();
            }
        }

        public void Create()
        {
        }

        public void Update()
        {
        }

        /// <summary>
        /// The stored list is read before anything is written, so it is the baseline for deciding
        /// which groups were removed.
        /// </summary>
        public void Save(ComboModel combo)
        {
            var list_db = Read(combo);

            // An empty or null group list means the combo should have no groups, so every stored
            // group and its items are deleted.
            if (combo.combo_group == null || combo.combo_group.Count < 1)
            {
                foreach (var combo_group_db in list_db)
                {
                    Delete(combo_group_db.id);
                    ComboItemService.Delete(combo_group_db);
                }

                return;
            }


            foreach (var combo_group in combo.combo_group)
            {
                ComboGroupRepo.Save(combo_group);
                // Repair copies the group's id onto each item so the items saved next point at
                // this group.
                ComboItemService.Repair(combo_group);
                ComboItemService.Save(combo_group);
            }

            // A stored group is kept only when some incoming group has the same id; for example,
            // stored ids 1,2,3 against incoming 1,3 delete group 2.
            foreach (var combo_group_db in list_db)
            {
                if (!combo.combo_group.Any(x => x.id == combo_group_db.id))
                {
                    Delete(combo_group_db.id);
                    ComboItemService.Delete(combo_group_db);
                }
            }
        }

        public void Repair(ComboModel combo)
        {
            foreach (var cb in combo.combo_group)
            {
                cb.combo_id = combo.id;
            }
        }

        /// <summary>
        /// Expects combo.combo_group to be non-null; items are removed per group, then all groups
        /// of the combo in one repository call.
        /// </summary>
        public void Delete(ComboModel combo)
        {
            foreach (var cb_group in combo.combo_group)
            {
                ComboItemService.Delete(cb_group);
            }

            ComboGroupRepo.Delete("combo_id", combo.id);
        }

        /// <summary>
        /// The group is read first so its id is at hand for deleting its items before the group row
        /// itself.
        /// </summary>
        public bool Delete(int id, bool hard_delete = false)
        {
            var combo_group = Read(id);
            ComboItemService.Delete(combo_group);
            return ComboGroupRepo.Delete(id);
        }
    }
}
