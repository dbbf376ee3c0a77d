/*
 * User extended with per-license credit, points, transaction totals and group membership, filled
 * by ToCustomer then MergeDetail, plus one error message.
 */
using Selroro.Domain.Shared;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Identity.Models
{
    public class Customer : User
    {
        public int LicenseId { get; set; }
		public decimal Credit {get;set;}
		public int Point {get;set;}
		public decimal TransactionTotal {get;set;}
		public int TransactionTime {get;set;}
		public int userGroupId {get;set;}
		public string UserGroupName {get;set;}
		public DateTime? GroupExpiresAt {get;set;}
		public string Error { get; set; }
	}
}
