/*
 * Manages registered devices against per-type license quotas and keeps the whole device table in
 * an in-memory cache. Get is the hub: it serves the cached list or reloads it from the repository,
 * then drops deleted devices and, unless told otherwise, keeps only as many devices of each type
 * as the license allows. Create, Update and Delete validate or look up by uid, write through the
 * repository, then force a cache reload so later reads see the change. Lookups of devices beyond
 * the quota still return them, but with a quota error set.
 */
using Selroro.Interfaces;
using Selroro.Server.Domain.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.License;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selroro.Server.Service.Implementation.Device
{
    public class DeviceService
    {
        private readonly DeviceRepo _deviceRepo;
        /// <summary>
        /// Holds the full device list, deleted rows included, under a single key shared by all
        /// reads.
        /// </summary>
        private readonly IMemoryCache _memoryCache;
        public DeviceService(DeviceRepo deviceRepo, IMemoryCache memoryCache)
        {
            this._deviceRepo = deviceRepo;
            this._memoryCache = memoryCache;
        }
        public Domain.Entities.Device Create(Domain.Entities.Device m)
        {
            if (!Validate(m))
            {
                return m;
            }

            if (Exist(m.uid))
            {
                // When the uid is already registered, the stored device is returned with a
                // DEVICE_EXIST error in place of the caller's model, and nothing is saved.
                m = Read(m.uid);
                m.error = ErrorHelper.Select(ErrorCode.DEVICE_EXIST);
                return m;
            }

            m.datetime_create = DateTime.Now;
            Save(m);
            // Reloading the cache after the write keeps later Get calls from serving the old list.
            Get(true, true, true);
            return m;
        }

        public Domain.Entities.Device Update(Domain.Entities.Device m)
        {
            if (!Validate(m, false))
            {
                return m;
            }

            if (Exist(m.uid))
            {
                // Devices are matched by uid, and the caller's id is replaced by the stored one
                // before saving.
                m.id = Read(m.uid).id;
                Save(m);
                Get(true, true, true);
                return m;
            }


            m.error = ErrorHelper.Select(ErrorCode.DEVICE_NOT_EXIST);
            return m;

        }

        public Domain.Entities.Device Delete(string uid)
        {
            Domain.Entities.Device result = new();
            if (Exist(uid))
            {
                result = Read(uid);
                // The device is removed with the hard-delete flag set, and the cache is then
                // reloaded.
                _deviceRepo.Delete(result.id, true);
                Get(true, true, true);
                return result;
            }
            result.error = ErrorHelper.Select(ErrorCode.DEVICE_NOT_EXIST);
            return result;
        }

        public DeviceModels Read(bool all = false, bool refresh = false)
        {
            return Get(all, refresh);
        }

        public Domain.Entities.Device Read(int id)
        {
            if (Exist(id))
            {
                Domain.Entities.Device result = new();
                // A device beyond its type's quota is still returned, read from the unfiltered
                // list, but it carries DEVICE_LICENSE_QUOTA_EXCEEDED.
                if (ExistByQuota(id))
                {
                    result = Get().device.FirstOrDefault(x => x.id == id);
                }
                else
                {
                    result = Get(quota: false).device.FirstOrDefault(x => x.id == id);
                    result.error = ErrorHelper.Select(ErrorCode.DEVICE_LICENSE_QUOTA_EXCEEDED);
                }

                return result;
            }
            return new Domain.Entities.Device
            {
                error = ErrorHelper.Select(ErrorCode.DEVICE_NOT_EXIST)
            };
        }

        public bool Exist(int id, bool all = false)
        {
            // Existence ignores the quota, and it counts deleted devices only when all is true.
            return Get(all, quota: false).device.Any(x => x.id == id);
        }

        public Domain.Entities.Device Read(string uid)
        {
            if (Exist(uid))
            {
                Domain.Entities.Device result = new();
                if (ExistByQuota(uid))
                {
                    result = Get().device.FirstOrDefault(x => x.uid == uid);
                }
                else
                {
                    result = Get(quota: false).device.FirstOrDefault(x => x.uid == uid);
                    result.error = ErrorHelper.Select(ErrorCode.DEVICE_LICENSE_QUOTA_EXCEEDED);
                }

                return result;
            }
            return new Domain.Entities.Device
            {
                error = ErrorHelper.Select(ErrorCode.DEVICE_NOT_EXIST)
            };
        }


        public bool Validate(Domain.Entities.Device m, bool create = true)
        {
            if (String.IsNullOrEmpty(m.uid))
            {
                m.error = ErrorHelper.Select(ErrorCode.DEVICE_UID_NOT_AVAILABLE);
                return false;
            }

            // Creating needs at least one free slot, while updating only needs the type not to be
            // over quota. With a quota of 2 and 2 devices, 0 slots remain, so a create fails and
            // an update passes.
            int create_counter = create ? 1 : 0;
            if (GetAvailableQuotaByDeviceType(m.type) < create_counter)
            {
                m.error = ErrorHelper.Select(ErrorCode.DEVICE_LICENSE_QUOTA_EXCEEDED);
                return false;
            }

            return true;
        }

        private void Save(Domain.Entities.Device m)
        {
            _deviceRepo.Save(m);
        }

        public DeviceModels Get(bool all = false, bool refresh = false, bool quota = true)
        {
            DeviceModels devices;
            const string cache_key = "DEVICE";

            // A refresh bypasses the cache even when an entry exists.
            if (_memoryCache.TryGetValue(cache_key, out devices) && !refresh)
            {
                if (all)
                {
                    // With all set, the cached object itself is returned, deleted devices are
                    // included, and no quota filter applies.
                    return devices;
                }
                else
                {
                    // A new list is built here, so filtering never changes the cached one.
                    DeviceModels non_deleted_devices = new()
                    {
                        device = devices.device.Where(x => !x.is_delete).ToList()
                    };

                    if (quota)
                    {
                        non_deleted_devices.device = FilterByQuota(non_deleted_devices.device);
                    }

                    return non_deleted_devices;
                }
            }

            devices = new DeviceModels
            {
                device = _deviceRepo.Read()
            };

            // The whole table, deleted rows included, is cached for 30 days unless a write reloads
            // it sooner.
            _memoryCache.Set(cache_key, devices, new MemoryCacheEntryOptions().SetAbsoluteExpiration(TimeSpan.FromDays(30)));

            if (all)
            {
                return devices;
            }
            else
            {
                DeviceModels non_deleted_devices = new()
                {
                    device = devices.device.Where(x => !x.is_delete).ToList()
                };

                if (quota)
                {
                    non_deleted_devices.device = FilterByQuota(non_deleted_devices.device);
                }

                return non_deleted_devices;
            }
        }

        public bool Exist(string uid, bool all = false)
        {
            return Get(all, quota: false).device.Any(x => x.uid == uid);
        }

        public bool ExistByQuota(string uid)
        {
            return Get(quota: true).device.Any(x => x.uid == uid);
        }

        private bool ExistByQuota(int id)
        {
            return Get(quota: true).device.Any(x => x.id == id);
        }

        private List<Domain.Entities.Device> FilterByQuota(List<Domain.Entities.Device> list)
        {
            List<Domain.Entities.Device> result = new List<Domain.Entities.Device>();

            foreach (Interfaces.SystemCode type in System.Enum.GetValues(typeof(Interfaces.SystemCode)))
            {
                List<Domain.Entities.Device> dev_lst_by_type = new List<Domain.Entities.Device>();
                // For each type, the first devices in list order up to the quota are kept; with a
                // quota of 2, devices A, B and C of one type yield A and B. Devices whose type is
                // not a declared SystemCode value are dropped.
                dev_lst_by_type = list.Where(x => x.type == type).Take(Licensing.GetDeviceQuota(type)).ToList();
                result.AddRange(dev_lst_by_type);
            }

            return result;
        }

        public int GetAvailableQuotaByDeviceType(Interfaces.SystemCode type)
        {
            int existing_count = Get(quota: false).device.Count(x => x.type == type);
            int quota = Licensing.GetDeviceQuota(type);
            // The count covers every non-deleted device of the type, with the quota ignored, so
            // the result goes negative when a type is over quota: a quota of 2 with 3 devices
            // gives -1.
            int result = quota - existing_count;
            return result;
        }
    }
}
