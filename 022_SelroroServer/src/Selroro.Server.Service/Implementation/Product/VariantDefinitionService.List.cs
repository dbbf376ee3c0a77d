/*
 * Loads the definitions of several variants in one repository read, matching variant_id against
 * the variants' ids joined with commas.
 */
using System.Collections.Generic;
using System.Linq;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Service.Implementation.Product;

public partial class VariantDefinitionService
{
    public List<VariantDefinitionModel> Read(List<VariantModel> var_lst)
    {
        return Reader(_variantDefinitionRepo.Read("variant_id", string.Join(",", var_lst.Select(x => x.id))));
    }
}
