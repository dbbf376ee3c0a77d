/*
 * Gives RepoBase access to UserEntity rows and adds no members beyond a constructor that passes
 * true to the base class.
 */
namespace Selroro.Server.Persistence.Implementation
{
    using System;
    using Selroro.Server.Domain.Entities;
    using Selroro.Server.Persistence.Abstract;
    using ServiceStack.OrmLite;
    using Status = Domain.Enum.Status;

    public class UserRepo : RepoBase<UserEntity>
    {

        public UserRepo() : base(true)
        {
            
        }
        
    }
}
