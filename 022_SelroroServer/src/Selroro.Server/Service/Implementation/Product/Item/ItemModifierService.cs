/*
 * Keeps item modifiers in a memory cache under a single key, loads them from the repository, and
 * serves filtered views of them. All reads go through Get, which returns the cached list or
 * reloads it. Without the all flag, soft-deleted entries (is_delete true) are dropped into a new
 * copy. Create, Update, Delete and Save write through the repository and then force a cache
 * reload. Save also deletes stored modifiers that the item no longer lists and pushes updates
 * through HubManager. Assign and IsGroup fill derived fields on an item model.
 */
using Microsoft.Extensions.Caching.Memory;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Product.Category;
using Selroro.Server.Socket;

namespace Selroro.Server.Service.Implementation.Product.Item;

public class ItemModifierService
{
    private readonly CategoryService          _categoryService;
    private readonly ItemModifierRepo         _itemModifierRepo;
    private readonly ItemService              _itemService;
    
    private readonly IMemoryCache             _memoryCache;

    public ItemModifierService(
        CategoryService categoryService,
        ItemModifierRepo itemModifierRepo, 
        IMemoryCache memoryCache,
        Service.Implementation.Product.Item.ItemService itemService)
    {
        _categoryService = categoryService;
        _itemModifierRepo       = itemModifierRepo;
        _itemService            = itemService;
        _memoryCache            = memoryCache;
    }

    public void Assign(ItemModel item)
    {
        // Subitems get no modifiers, and their modifier field is left untouched.
        if(item.type == Domain.Types.ItemType.Subitem)
            return;
            
        // Read with default flags excludes soft-deleted modifiers.
        item.modifier = Read().modifier.Where(x => x.item_id == item.id).ToList();
    }

    public ItemModifierModels Read(bool all = false, bool unique = false)
    {
        if (unique is false)
            return Get(all);

        var m = new ItemModifierModels();
        var l = new List<ItemModifierModel>();

        foreach (var e in Get(all).modifier)
        {
            // Duplicates are matched on trimmed, lowercased name plus equal price, and the first
            // one in cache order is kept. For example, "Cheese " at 1.00 and "cheese" at 1.00
            // collapse to one entry, while "cheese" at 1.50 stays.
            if (l.Any(x => string.Equals(x.name.Trim().ToLower(), e.name.Trim().ToLower()) && x.price == e.price)) continue;
            l.Add(e);
        }

        m.modifier = l.ToList();

        return m;
        
    }

    private ItemModifierModel Reader(Domain.Entities.ItemModifierEntity e)
    {
        var m = new ItemModifierModel();
        m.InitInhertedProperties(e);
        return m;
    }

    private List<ItemModifierModel> Reader(List<Domain.Entities.ItemModifierEntity> list_e)
    {
        var list_m = new List<ItemModifierModel>();
        foreach (var e in list_e)
        {
            list_m.Add(Reader(e));
        }
        return list_m;
    }

    private ItemModifierModels Read(ItemModel item)
    {
        var m = new ItemModifierModels
        {
            modifier = Get().modifier.Where(x => x.item_id == item.id).ToList()
        };
        return m;
    }

    public ItemModifierModel Read(int id)
    {
        var m = new ItemModifierModel();
        // The lookup includes deleted modifiers, so a deleted id still returns its model. An
        // unknown id returns a fresh empty model.
        if (Exist(id, true) is true)
            m = Get(true).modifier.FirstOrDefault(x => x.id == id);
        return m;
    }

    public bool Exist(int id, bool all = false)
    {
        return Get(all).modifier.Any(x => x.id == id);
    }

    public ItemModifierModels Get(bool all = false, bool refresh = false)
    {
        
        // An empty cached list counts as a miss, so an empty table is reread from the repository
        // on every call. Passing refresh as true always reloads.
        if (_memoryCache.TryGetValue("ITEM_MODIFIER", out ItemModifierModels m) && m.modifier.Count > 0 && refresh is false)
        {
            if (all is true) return m;
            return new ItemModifierModels
            {
                modifier = m.modifier.Where(x => x.is_delete is not true).ToList()
            };
        }

        m = new ItemModifierModels
        {
            modifier = Reader(_itemModifierRepo.Read())
        };
        
        // The full list, deleted entries included, is cached for 30 days. Callers passing all as
        // true receive this cached instance itself rather than a copy.
        _memoryCache.Set("ITEM_MODIFIER", m, new MemoryCacheEntryOptions().SetAbsoluteExpiration(TimeSpan.FromDays(30)));
        
        if(all) return m;
        return new ItemModifierModels
        {
            modifier = m.modifier.Where(x => x.is_delete is not true).ToList()
        };
        
    }
    
    /// <summary>
    /// Sets every listed modifier's item_id to the item's id, so entries added without an owner are
    /// saved under this item.
    /// </summary>
    private void Repair(ItemModel item)
    {
        if(item.modifier is null) 
            return;

        foreach (var u in item.modifier)
        {
            u.item_id = item.id;
        }

    }
    
    public void Save(ItemModel m, bool rtc = true)
    {
        if(m.modifier is null) 
            return;

        // Snapshot of this item's cached, non-deleted modifiers, taken before any writes. It
        // serves as the baseline for finding modifiers removed from the incoming list.
        var modifiers = Read(m).modifier;
        
        Repair(m);
        
        foreach (var u in m.modifier)
        {
            _itemModifierRepo.Save(u);
        }

        // Each Delete call reloads the cache by itself, before the final reload below.
        foreach (var modifierModel in modifiers)
        {
            if (m.modifier.Any(x => x.id == modifierModel.id) is false)
                Delete(modifierModel.id);
        }
        
        Get(true, true);
        
        // With rtc false, the HubManager push is skipped.
        if(rtc is true)
            HubManager.PushItem(_categoryService, _itemService);
    }

    public bool Create(ItemModifierModel modifier)
    {
        var result = _itemModifierRepo.Save(modifier);
        
        Get(true, true);
        
        HubManager.PushItemModel(modifier.item_id, _itemService);

        return result;
    }

    public bool Update(ItemModifierModel modifier)
    {
        var result = _itemModifierRepo.Save(modifier); 
        
        Get(true, true);
        
        HubManager.PushItemModel(modifier.item_id, _itemService);
        
        return result;
    }

    public bool Delete(int id)
    {
        var result = _itemModifierRepo.Delete(id);
        Get(true, true);
        return result;
    }

    public bool Delete(ItemModel item)
    {
        var result = true;

        if (item.modifier is null) 
            return true;
        
        foreach (var u in item.modifier)
        {
            // One failed delete makes the result false, but the loop still tries the remaining
            // ids.
            if (Delete(u.id) == false)
                result = false;
        }
        
        Get(true, true);

        return result;
    }

    public void IsGroup(ItemModel item)
    {
        // The flag is reset first, so an item with null or ungrouped modifiers ends up false. Any
        // modifier with a nonzero group sets it to true.
        item.is_modifier_group = false;
        
        if(item.modifier is null) return;

        foreach (var u in item.modifier)
        {
            if (u.group != 0)
            {
                item.is_modifier_group = true;
                break;
            }
        }
    }
}
