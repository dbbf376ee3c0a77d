/*
 * Reads and writes appointments through AppointmentRepo and copies entities into models for
 * callers. Reads go by month or by id, and a missing id gives an empty model instead of null.
 * Update reports success as the id, Delete as 1, and each reports failure as 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Appointment {
    public class AppointmentService {
        private readonly AppointmentRepo _appointmentRepo;

        public AppointmentService(AppointmentRepo appointmentRepo) {
            _appointmentRepo = appointmentRepo;
        }

        public AppointmentModels Read(DateTime month) {
            var list_e = _appointmentRepo.ReadByMonth(month);
            return new AppointmentModels {appointment = list_e.Select(Reader).ToArray()};
        }

        public AppointmentModel Read(int id) {
            if (!Exist(id)) return new AppointmentModel();
            return Reader(_appointmentRepo.Read(id));
        }

        private AppointmentModel Reader(AppointmentEntity e) {
            var m = new AppointmentModel();
            // Copies the entity's fields onto a new model.
            m.InitInhertedProperties(e);
            return m;
        }

        public int Create(AppointmentModel m) {
            // The id is zeroed and the create time set, so the model goes in as a new row; the
            // repo's returned id is cast to int.
            m.id = 0;
            m.datetime_create = DateTime.Now;
            return (int)_appointmentRepo.Create(m);
        }

        public int Update(AppointmentModel m) {
            // An unknown id saves nothing and returns 0.
            if (!Exist(m.id)) return 0;
            _appointmentRepo.Save(m);
            return m.id;
        }

        public bool Exist(int id) {
            return _appointmentRepo.Exist(id, false);
        }

        public int Delete(int id) {
            // The repo's true becomes 1 and false becomes 0.
            return _appointmentRepo.Delete(id) ? 1 : 0;
        }
    }
}
