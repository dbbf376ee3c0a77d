/*
 * Attaches pax capacity models to queues and reads, creates, updates and deletes pax capacity
 * records through the repository. Lookups by id check Exist before reading. Models are built from
 * entities by copying their inherited properties.
 */
using System.Collections.Generic;
using System.Linq;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Layout.Pax {
    public class PaxCapacityService {
        private readonly PaxCapacityRepo _paxCapacityRepo;

        public PaxCapacityService(PaxCapacityRepo paxCapacityRepo) {
            _paxCapacityRepo = paxCapacityRepo;
        }

        public bool Validation(QueueModel queue) {
            return Exist(queue.pax_capacity_id);
        }

        /// <summary>
        /// Leaves queue.pax_capacity unchanged when the id is not found, unlike Assign, which
        /// resets it first.
        /// </summary>
        public void Repair(QueueModel queue) {
            if (!Exist(queue.pax_capacity_id)) return;
            queue.pax_capacity = Read(queue.pax_capacity_id);
        }

        public PaxCapacityModel Read(int id) {
            var e = _paxCapacityRepo.Select(x => x.id == id).FirstOrDefault();
            var m = Reader(e);
            return m;
        }

        /// <summary>
        /// Lists only records whose is_delete flag is false, while the lookup by id in Read(int)
        /// does not filter on that flag.
        /// </summary>
        public PaxCapacityModels Read() {
            var list_e = _paxCapacityRepo.Select(x => !x.is_delete);
            var list_m = Reader(list_e);
            var models = new PaxCapacityModels {pax_capacity = list_m};
            return models;
        }

        public void Assign(TableModel table) {
        }

        public void Assign(QueueModel queue) {
            // Reset first, so the queue always ends with a non-null model, which stays empty when
            // the id is 0 or not found.
            queue.pax_capacity = new PaxCapacityModel();
            if (queue.pax_capacity_id == 0) return;
            if (!Exist(queue.pax_capacity_id)) return;
            queue.pax_capacity = Read(queue.pax_capacity_id);
        }

        private PaxCapacityModel Reader(PaxCapacityEntity e) {
            var m = new PaxCapacityModel();
            m.InitInhertedProperties(e);
            return m;
        }

        private List<PaxCapacityModel> Reader(List<PaxCapacityEntity> list_e) {
            var list_m = new List<PaxCapacityModel>();
            foreach (var x in list_e) {
                list_m.Add(Reader(x));
            }

            return list_m;
        }

        public int Create(PaxCapacityModel m) {
            // Clears any caller-supplied id before saving. The returned value is whatever id m
            // holds after the repository saves it.
            m.id = 0;
            return Save(m);
        }

        public int Update(PaxCapacityModel m) {
            // Returns 0 without saving when no record has this id.
            if (!Exist(m.id)) return 0;
            return Save(m);
        }

        public int Save(PaxCapacityModel m) {
            _paxCapacityRepo.Save(m);
            return m.id;
        }

        public bool Exist(int id, bool all = false) {
            return _paxCapacityRepo.Exist(id, all);
        }

        public bool Delete(int id, bool hard_delete = false) {
            return _paxCapacityRepo.Delete(id, hard_delete);
        }
    }
}
