/*
 * Reads, saves and deletes the definitions that belong to a variant, matched on variant_id. Reads
 * return only rows not flagged is_delete. Save keeps the stored set in step with the variant's
 * list by saving every listed definition and then deleting stored ones the list no longer holds.
 */
using System.Collections.Generic;
using System.Linq;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Product;

public partial class VariantDefinitionService
{
    private readonly VariantDefinitionRepo _variantDefinitionRepo;

    public VariantDefinitionService(VariantDefinitionRepo variantDefinitionRepo)
    {
        _variantDefinitionRepo = variantDefinitionRepo;
    }

    public void Assign(VariantModel variant)
    {
        variant.variant_definition = Read(variant);
    }

    /// <summary>
    /// Fetches definitions for the whole list in one Read call and gives each variant the ones
    /// carrying its id; a variant with no match keeps whatever variant_definition it already had.
    /// </summary>
    public void Assign(List<VariantModel> var_lst)
    {
        if (var_lst == null || var_lst.Count == 0) return;
        var list_var_def_m = Read(var_lst);
        foreach (var v in var_lst)
            if (list_var_def_m.Any(x => x.variant_id == v.id))
                v.variant_definition = list_var_def_m.Where(x => x.variant_id == v.id).ToList();
    }

    public List<VariantDefinitionModel> Read(VariantModel variant)
    {
        var list_entity = _variantDefinitionRepo.Select(x => x.variant_id == variant.id && !x.is_delete);
        var list_model = Reader(list_entity);
        return list_model;
    }

    private VariantDefinitionModel Reader(VariantDefinitionEntity e)
    {
        var model = new VariantDefinitionModel();
        model.InitInhertedProperties(e);
        return model;
    }

    private List<VariantDefinitionModel> Reader(IEnumerable<VariantDefinitionEntity> list_e)
    {
        var list_m = new List<VariantDefinitionModel>();
        foreach (var e in list_e) list_m.Add(Reader(e));
        return list_m;
    }

    /// <summary>
    /// Repair runs first so every definition carries this variant's id before it is saved. The
    /// stored list is then re-read, and any row whose id is missing from variant.variant_definition
    /// is deleted, softly by default; a null list skips all of this, so nothing is removed.
    /// </summary>
    public void Save(VariantModel variant)
    {
        if (variant.variant_definition == null) return;
        Repair(variant);
        foreach (var def in variant.variant_definition) _variantDefinitionRepo.Save(def);
        var variant_def_db = Read(variant);
        foreach (var def in variant_def_db)
            if (!variant.variant_definition.Any(x => x.id == def.id))
                Delete(def);
    }

    public void Repair(VariantModel variant)
    {
        if (variant.variant_definition == null) return;
        foreach (var def in variant.variant_definition) def.variant_id = variant.id;
    }

    public void Delete(int id, bool hard_delete = false)
    {
        _variantDefinitionRepo.Delete(id, hard_delete);
    }

    public void Delete(VariantDefinitionModel m, bool hard_delete = false)
    {
        Delete(m.id, hard_delete);
    }

    /// <summary>
    /// Deletes only the definitions held in the model, not other stored rows for the same variant.
    /// </summary>
    public void Delete(VariantModel variant, bool hard_delete = false)
    {
        if (variant.variant_definition == null) return;

        foreach (var variant_definition in variant.variant_definition) Delete(variant_definition.id, hard_delete);
    }
}
