using System;
using System.Globalization;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Infrastructure;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Gto
{
    /// <summary>
    /// Uploads the mall sales (GTO) file of each closed day through the service that config's gto_interface
    /// names (e.g. "npc" for NpcGtoService). A day gets one GTO row: its id is the file's sequence number and
    /// upload says whether the file went up; a day that failed is tried again at the next audit.
    /// </summary>
    public class GtoService
    {
        private readonly GTORepo _gtoRepo;
        private readonly IServiceProvider _services;

        public GtoService(GTORepo gtoRepo, IServiceProvider services)
        {
            _gtoRepo = gtoRepo;
            _services = services;
        }

        public void Audit()
        {
            var service = Interface();
            if (service == null)
                return;

            // the day before is closed once today's gto_upload_time (HH:mm) has passed
            var now = DateTime.Now;
            var last = now.Date.AddDays(-1);
            if (TimeSpan.TryParse(AppDb.config.gto_upload_time, out var uploadTime) && now.TimeOfDay < uploadTime)
                last = last.AddDays(-1);
            var day = DateTime.TryParse(AppDb.config.gto_genesis_date, CultureInfo.InvariantCulture, DateTimeStyles.None, out var genesis)
                ? genesis.Date
                : last;

            for (; day <= last; day = day.AddDays(1))
            {
                var gto = _gtoRepo.Select(x => x.datetime == day).FirstOrDefault();
                if (gto == null)
                {
                    gto = new GtoEntity { datetime = day };
                    gto.id = (int)_gtoRepo.Create(gto);
                }
                else if (gto.upload)
                    continue;

                var m = new GtoModel { id = gto.id, datetime = day };
                gto.upload = service.GenerateAndUpload(m);
                _gtoRepo.Save(gto);
            }
        }

        private dynamic Interface()
        {
            var name = AppDb.config.gto_interface;
            if (string.IsNullOrEmpty(name))
                return null;
            var type = GetType().Assembly.GetTypes().FirstOrDefault(t => t.Namespace == GetType().Namespace &&
                string.Equals(t.Name, name + nameof(GtoService), StringComparison.OrdinalIgnoreCase));
            return type == null ? null : _services.GetRequiredService(type);
        }
    }
}
