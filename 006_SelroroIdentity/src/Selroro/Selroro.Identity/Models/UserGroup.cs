/*
 * Maps a user_groups row per license, holding credit and point rates with override flags, a
 * minimum spending amount and an expiry length in days.
 */
using ServiceStack.DataAnnotations;
using Selroro.Domain.Shared;


namespace Selroro.Identity.Models;

[Alias("user_groups")]
public class UserGroup : ModelBase
{
    [PrimaryKey]
    [AutoIncrement]
    public int Id { get; set; }
    
    public int LicenseId { get; set; }
    public string Name { get; set; }
    public bool IsCreditRateOverride { get; set; }
    
    [DecimalLength(65, 2)]
    public decimal CreditRate { get; set; }
    
    public bool IsPointRateOverride { get; set; }
    
    [DecimalLength(65, 2)]
    public decimal PointRate { get; set; }
    
    [DecimalLength(65, 2)]
    public decimal MinSpending { get; set; }
    public int ExpirationInDay { get; set; }
}
