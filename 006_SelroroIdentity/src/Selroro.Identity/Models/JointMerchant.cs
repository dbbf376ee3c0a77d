/*
 * JointMerchant ties a primary license to other license ids stored as one string column; the list
 * form is not persisted. JointMerchantRequest names a source and a target merchant.
 */
using Selroro.Domain.Shared;
using ServiceStack.DataAnnotations;
using System.Collections.Generic;

namespace Selroro.Identity.Models
{
    [Alias("joint_merchant")]
    public class JointMerchant : ModelBase
    {
        [PrimaryKey, AutoIncrement] public int Id { get; set; }
        public int PrimaryLicenseId { get; set; }
        public string JointLicenseIds { get; set; }
        [Ignore] public List<int> JointLicenseIdList { get; set; }
    }
    public class JointMerchantRequest
    {
        public int TargetMerchantId {get;set;}
		public int SourceMerchantId {get;set;}
    }

}
