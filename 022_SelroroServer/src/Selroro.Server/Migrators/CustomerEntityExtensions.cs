/*
 * Maps a stored customer entity to an identity Customer and stamps it with the id of the license
 * that is read when the conversion runs.
 */
using System.ComponentModel;
using Selroro.Identity.Models;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Migrators;

public static class CustomerEntityExtensions
{
    public static Customer ToCustomer(this CustomerEntity customerEntity)
    {
        // The license is read again on every call, so converting many entities repeats this read.
        var license = Service.Implementation.License.Licensing.Read(false);
		// The entity's single name fills both DisplayName and FullName. PhoneNumber is the country
		// code followed directly by the number, with no separator added.
		var c = new Customer
        {
            LicenseId = license.id,
            RefId = customerEntity.ref_id,
            BirthDate = customerEntity.dob,
            DisplayName = customerEntity.name,
            FullName = customerEntity.name,
            Ic = customerEntity.ic,
            Address = customerEntity.address,
            Postcode = customerEntity.postcode,
            Note = customerEntity.note,
            Language = customerEntity.lang_preferred,
            Email = customerEntity.email,
            PhoneNumber = customerEntity.phone_country_code+customerEntity.phone_no,
        };
      
        return c;
    }
}
