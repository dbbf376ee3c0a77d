/*
 * Maps a user_details row tying a user to a license, with spending totals and group membership.
 * Credit and Point are excluded from inserts and updates, so saving this model never writes them.
 */
using ServiceStack.DataAnnotations;
using System;
using Selroro.Domain.Shared;


namespace Selroro.Identity.Models;


[Alias("user_details")]
public class UserDetail :  ModelBase
{
    /// <summary>
    /// Defaults to the UTC time the object is built.
    /// </summary>
    public DateTime GroupExpiresAt { get; set; } = DateTime.UtcNow;

    public UserDetail(){}
    /// <summary>
    /// Arguments come license first, then user.
    /// </summary>
    public UserDetail(int licenseId, int userId)
    {
        UserId = userId;
        LicenseId = licenseId;
    }
    
    [PrimaryKey]
    [AutoIncrement]
    public int Id { get; set; }
    
    [Index]
    public int LicenseId { get; set; }
    [Index]
    public int UserId { get; set; }

    /// <summary>
    /// DecimalLength(65, 2) gives 65 digits with 2 after the point.
    /// </summary>
    [IgnoreOnUpdate]
    [IgnoreOnInsert]
    [DecimalLength(65, 2)]
    public decimal Credit { get; set; }
    
    [IgnoreOnUpdate]
    [IgnoreOnInsert]
    public int Point { get; set; }
    
    [DecimalLength(65, 2)]
    public decimal TransactionTotal { get; set; }
    public int TransactionTime { get; set; }
    
    [Index]
    public int UserGroupId { get; set; }
    public string UserGroupName { get; set; }

    public override bool IsDelete { get; set; }
    
}
