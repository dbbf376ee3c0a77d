/*
 * Sends the shop's customers that are not deleted, either all of them or a chosen subset, to the
 * identity server one by one through _identityService.CreateCustomer. It then reports how many
 * were selected and which of them failed. Each customer's local id goes across as RefId, together
 * with its contact details, balance, points and transaction totals.
 */
using System.Collections.Generic;
using System.Linq;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Migrators;

public partial class IdentityMigrator
{
    /// <summary>
    /// Creates the shop's customers on the identity (cloud) server: all of them, or those whose ids are
    /// listed ("1,2,3"). A customer the server did not take (no id back) is counted as failed.
    /// </summary>
    public CustomerSyncSummary SyncCustomersToCloud(string ids)
    {
        // The ids are split on commas and read with int.Parse, so an entry such as "1,a" throws
        // before any customer is sent. A null or empty string selects every customer that is not
        // deleted.
        var id_list = string.IsNullOrEmpty(ids) ? null : ids.Split(',').Select(int.Parse).ToList();
        List<CustomerEntity> customers = id_list == null
            ? _customerRepo.Select(x => !x.is_delete)
            : _customerRepo.Select(x => !x.is_delete && id_list.Contains(x.id));

        // all_count and ids describe only the customers actually selected. A listed id that is
        // deleted or unknown drops out here and is never counted as failed.
        var summary = new CustomerSyncSummary
        {
            all_count = customers.Count,
            ids = customers.Select(x => x.id).ToList(),
            failed_ids = new List<int>()
        };

        foreach (var c in customers)
        {
            // The phone number is sent as the country code followed by the number, so "60" and
            // "123456" go as "60123456".
            var result = _identityService.CreateCustomer(new Identity.Models.Customer
            {
                RefId = c.id.ToString(),
                FullName = c.name,
                Email = c.email,
                PhoneNumber = c.phone_country_code + c.phone_no,
                BirthDate = c.dob,
                Ic = c.ic,
                Address = c.address,
                Postcode = c.postcode,
                Note = c.note,
                Language = c.lang_preferred,
                Credit = c.balance,
                Point = c.point,
                TransactionTotal = c.transaction_total,
                TransactionTime = c.transaction_time
            });

            // A customer fails when there is no result, when the result has Id 0, or when Error is
            // non-empty. A failure does not stop the loop; the next customer is still sent.
            if (result == null || result.Id == 0 || !string.IsNullOrEmpty(result.Error))
            {
                summary.failed_ids.Add(c.id);
            }
        }

        // failed_count is set only after the loop, from the ids collected during it.
        summary.failed_count = summary.failed_ids.Count;
        return summary;
    }
}
