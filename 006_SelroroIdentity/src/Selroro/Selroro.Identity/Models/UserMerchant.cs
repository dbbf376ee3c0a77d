/*
 * Maps a user_merchants row giving a user a role at a merchant.
 */
using System;
using Selroro.Domain.Shared;
using ServiceStack.DataAnnotations;

namespace Selroro.Identity.Models;


[Alias("user_merchants")]
public class UserMerchant : ModelBase
{
   
   [AutoIncrement]
   [PrimaryKey]
   public int Id { get; set; }

   [Index]
   public int UserId { get; set; }
   
    [Index]
    public int MerchantId { get; set; }
    
    [Index]
    [References(typeof(Role))]
    public int RoleId { get; set; }
    
    /// <summary>
    /// OrmLite fills this only when loading references, for example with LoadSelect.
    /// </summary>
    [Reference]
    public Role Role { get; set; }
   
}
