/*
 * Serves the user list from an in-memory cache under the key "USER". Create, Update and Delete
 * each save through the repo, then force a full reload of the cache and push the users through the
 * hub. Get reuses the cached array unless a refresh is asked for or the array is empty. It stores
 * a reload for 30 days, and it returns either all users or only those not flagged as deleted.
 */
using Microsoft.Extensions.Caching.Memory;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Socket;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selroro.Server.Service.Implementation.User
{
    public class UserService
    {
        readonly UserRepo _userRepo;
        readonly IMemoryCache _memoryCache;
        public UserService(UserRepo userRepo, IMemoryCache memoryCache)
        {
            _userRepo = userRepo;
            _memoryCache = memoryCache;
        }
        public void Assign(ItemModel item)
        {
            // Only service items get a user list, and only users that are not deleted.
            if (item.type != ItemType.SERVICE) return;

            item.user = Read().user;
        }

        public UserModel Read(int id)
        {
            UserModel m = new UserModel();
            // The existence check and the lookup both include deleted users. An unknown id returns
            // a new, empty UserModel rather than null.
            if (Exist(id, true))
                m = Get(true).user.FirstOrDefault(x => x.id == id);

            return m;
        }

        public UserModels Read(bool all = false)
        {
            return Get(all);
        }
        public int Create(UserModel m)
        {
            _userRepo.Save(m);

            // The refreshed cache has to be in place before PushUser is called with this service.
            Get(true, true);
            HubManager.PushUser(this);

            return m.id;
        }

        public int Update(UserModel m)
        {
            _userRepo.Save(m);

            Get(true, true);
            HubManager.PushUser(this);

            return m.id;
        }

        public int Delete(int id)
        {
            // The delete goes through the repo with isSync set to false.
            _userRepo.Delete(id, isSync: false);

            Get(true, true);
            HubManager.PushUser(this);

            return id;
        }

        public bool Exist(int id, bool all = false)
        {
            return _userRepo.Exist(id, all);
        }
        UserModels Get(bool all = false, bool refresh = false)
        {
            // An empty cached array counts as a miss, so while no users exist every call reads
            // from the repo.
            if (_memoryCache.TryGetValue("USER", out UserModels cachedResult) && cachedResult.user.Length > 0 && !refresh)
            {
                if (all)
                    return cachedResult;
                else
                    return new UserModels()
                    {
                        user = cachedResult.user.Where(x => !x.is_delete).ToArray()
                    };
            }
            else
            {
                cachedResult = new UserModels();
            }


            List<UserModel> list_m = new List<UserModel>();
            List<UserEntity> list_e = _userRepo.Read();
            foreach (UserEntity e in list_e)
            {
                UserModel m = new UserModel();
                m.InitInhertedProperties(e);

                list_m.Add(m);
            }

            // The cache always holds every user, deleted ones included; filtering happens only on
            // the returned copy.
            cachedResult.user = list_m.ToArray();
            var cacheEntryOptions = new MemoryCacheEntryOptions()
                                                .SetAbsoluteExpiration(TimeSpan.FromDays(30));

            _memoryCache.Set("USER", cachedResult, cacheEntryOptions);
            // With all false, a new array is built from the non-deleted users, for example 5
            // cached users with 2 deleted give 3.
            if (all)
                return cachedResult;
            else
                return new UserModels()
                {
                    user = cachedResult.user.Where(x => !x.is_delete).ToArray()
                };
        }
        
    }
}
