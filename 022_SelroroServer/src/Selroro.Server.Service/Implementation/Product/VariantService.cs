/*
 * Keeps the variants of a PARENT item in step with storage: each variant links the parent
 * (item_id) to its own item row (variant_item_id) and carries definitions through
 * VariantDefinitionService. Reads return only rows not flagged is_delete, with definitions and the
 * linked item attached. Save repairs the links and then writes each variant, its definitions and
 * its item, building a VARIANT item from the parent when the linked item does not exist. Finally
 * it deletes the stored variants that the parent no longer lists.
 */
using System.Collections.Generic;
using System.Linq;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Product;

public partial class VariantService
{
    private readonly ItemRepo _itemRepo;
    private readonly VariantRepo _variantRepo;
    private readonly VariantDefinitionService _variantDefinitionService;

    public VariantService(VariantRepo variantRepo, ItemRepo itemRepo, VariantDefinitionService variantDefinitionService)
    {
        _variantRepo = variantRepo;
        _itemRepo = itemRepo;
        _variantDefinitionService = variantDefinitionService;
    }

    public void Assign(ItemModel item)
    {
        if (item.type != ItemType.PARENT) return;

        item.variant = Read(item);
    }

    public void Assign(List<ItemModel> itm_lst)
    {
        // Returns early when the list holds no PARENT item, so no read is made for lists of plain
        // items.
        if (itm_lst == null || itm_lst.Count(x => x.type == ItemType.PARENT) < 1) return;
        var list_m = Read(itm_lst);
        foreach (var itm in itm_lst.Where(x => x.type == ItemType.PARENT))
            if (list_m.Any(x => x.item_id == itm.id))
                itm.variant = list_m.Where(x => x.item_id == itm.id).ToList();
    }

    private List<VariantModel> Read(ItemModel item)
    {
        var list_entity = _variantRepo.Select(x => x.item_id == item.id && !x.is_delete);
        var list_model = Reader(list_entity);
        return list_model;
    }

    private VariantModel Reader(VariantEntity e, bool basic = false)
    {
        var model = new VariantModel();
        model.InitInhertedProperties(e);
        if (basic) return model;
        model.variant_definition = _variantDefinitionService.Read(model);
        model.item = _itemRepo.Read(model.variant_item_id);
        return model;
    }

    /// <summary>
    /// Builds basic models without per-variant lookups, fills definitions for all of them in one
    /// batch, and matches items against a single full read of the item table; a variant whose
    /// variant_item_id is not found keeps item unset.
    /// </summary>
    private List<VariantModel> Reader(IEnumerable<VariantEntity> list_e)
    {
        var list_m = new List<VariantModel>();

        var master = _itemRepo.Read();

        foreach (var e in list_e) list_m.Add(Reader(e, true));
        _variantDefinitionService.Assign(list_m);

        foreach (var v in list_m)
        {
            if (master.Any(x => x.id == v.variant_item_id))
                v.item = master.First(x => x.id == v.variant_item_id);
        }

        return list_m;
    }

    public void Save(ItemModel item)
    {
        if (item.type != ItemType.PARENT) return;
        Repair(item);

        // Stored variants are read before anything is saved, so the final loop can find the ones
        // dropped from item.variant.
        var variant_db = Read(item);

        // A null list means the parent has no variants, so every stored variant and its linked
        // item are deleted.
        if (item.variant == null)
        {
            Delete(variant_db);
            return;
        }

        // When the linked item already exists it is updated from m.item; otherwise a new item is
        // built below.
        foreach (var m in item.variant)
        {
            // Save Variant
            _variantRepo.Save(m);

            // Save Variant Definition
            _variantDefinitionService.Save(m);

            // Save Variant Item

            if (_itemRepo.Exist(m.variant_item_id))
            {
                _itemRepo.Save(m.item);
                continue;
            }

            // Create a new item for this variant
            var item_new = new ItemModel(item);
            // Starts from an ItemModel built from the parent, clears id so a new row is saved,
            // takes the variant's own name, price, stock and codes, and marks it VARIANT.
            item_new.id = 0;
            item_new.name = m.item.name;
            item_new.alias = m.item.alias;
            item_new.type = ItemType.VARIANT;

            item_new.price = m.item.price;
            item_new.stock = m.item.stock;
            item_new.cost = m.item.cost;

            item_new.codename = m.item.codename;
            item_new.barcode = m.item.barcode;

            m.item = item_new;

            _itemRepo.Save(m.item);

            m.variant_item_id = m.item.id;

            // The variant is saved a second time because variant_item_id is only known from
            // m.item.id after the new item is saved.
            _variantRepo.Save(m);
        }

        foreach (var m in variant_db)
            if (!item.variant.Any(x => x.id == m.id))
            {
                // Removes the dropped variant, its linked item and its definitions.
                Delete(m);

                _itemRepo.Delete(m.variant_item_id);
                _variantDefinitionService.Delete(m);
            }
    }

    public void Repair(ItemModel item)
    {
        if (item.variant == null) return;
        foreach (var m in item.variant)
        {
            m.item_id = item.id;
            // Both timestamps get the same current time on every save, existing variants included.
            m.datetime_create = m.datetime_update = System.DateTime.Now;
        }
    }

    public void Delete(int id, bool hard_delete = false)
    {
        _variantRepo.Delete(id, hard_delete);
    }

    public void Delete(VariantModel m, bool hard_delete = false)
    {
        Delete(m.id, hard_delete);
        _itemRepo.Delete(m.variant_item_id, hard_delete);
    }

    public void Delete(IEnumerable<VariantModel> list_m, bool hard_delete = false)
    {
        foreach (var m in list_m) Delete(m, hard_delete);
    }

    public void Delete(ItemModel item, bool hard_delete = false)
    {
        // Deletes only the variants present in the model; nothing is read from storage here.
        if (item.type != ItemType.PARENT || item.variant == null) return;
        foreach (var m in item.variant) Delete(m, hard_delete);
    }
}
