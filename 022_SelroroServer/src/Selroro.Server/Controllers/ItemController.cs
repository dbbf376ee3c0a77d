/*
 * Serves the item catalogue over HTTP: listing, single reads, create, update, delete and bulk
 * save, modifier reads and creation, image upload, and sold-out and restock actions. Most
 * endpoints pass straight to ItemService or ItemModifierService. GetItems also trims the list by
 * dropping internal items, items in internal categories and internal modifiers, then builds
 * modifier groups. Several writes are followed by the same _itemService.Get(true, true) call the
 * Refresh endpoint makes, and the stock and image actions then call HubManager.PushItem with the
 * category and item services.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Selroro.Interfaces;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum;
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Product.Category;
using Selroro.Server.Service.Implementation.Product.Item;
using Selroro.Server.Socket;
using Selroro.Server.Utils;

namespace Selroro.Server.Controllers;

public class ItemController : AuthBaseController
{
    private readonly ItemService _itemService;
    private readonly ItemModifierService _itemModifierService;
    private readonly CategoryService _categoryService;
    private readonly ItemRepo _itemRepo;
    
    public ItemController(ItemService itemService, ItemModifierService itemModifierService, CategoryService categoryService, ItemRepo itemRepo)
    {
        _itemService = itemService;
        _itemModifierService = itemModifierService;
        _categoryService = categoryService;
        _itemRepo = itemRepo;
    }

    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/items")]
    [HttpGet]
    public ItemModels GetItems()
    {
        // Two separate reads are taken: s is filtered and returned, while ct is only used below
        // for the package lookup, which goes through ct.item rather than the trimmed s.item.
        var ct = _itemService.Read(false);
        var s = _itemService.Read(false);
        // Despite its name, this holds the ids of categories whose internality flag is false, i.e.
        // the categories allowed in the output.
        var catInternalIds = _categoryService.Read(false).category.Where(x => !x.internality).Select(x => x.id)
            .ToList();
        // An item is kept only if it is not internal and its category_id is one of those
        // non-internal categories.
        s.item = s.item.Where(x => !x.internality && catInternalIds.Contains(x.category_id)).ToList();
        
        foreach (var itm in s.item)
        {
            // Items with a null or empty modifier list skip group building, so their
            // modifier_groups and is_modifier_group keep the values the read produced.
            if (itm.modifier?.Count > 0)
            {
                itm.modifier = itm.modifier.Where(x => !x.is_internal).ToList();

                if (itm.modifier == null) continue;
                // One group per distinct group_name, taking the quota of the first modifier with
                // that name; e.g. (A, 1), (A, 2), (B, 3) give groups B/3 then A/1 after the
                // descending sort below.
                var distinctModifiers = itm.modifier.DistinctBy(x => x.group_name).Select(x => x).ToList();
                var list = new List<ModifierGroup>();
                    
                foreach (var mt in distinctModifiers)
                {
                    list.Add(new ModifierGroup
                    {
                        name = mt.group_name,
                        quota = mt.group_quota
                    });
                }
                    
                itm.modifier_groups = list.OrderByDescending(x => x.quota).ToList();
                if (itm.modifier_groups.Count > 0)
                {
                    itm.is_modifier_group = true;
                }
                else
                {
                    itm.is_modifier_group = false;
                }
            }

            // s.package_item is set at most once: the first item with a nonzero package_item_id
            // whose id is found in ct decides it, and later items cannot replace it.
            if (itm.etc.package_item_id != 0)
            {
                if (s.package_item == null)
                {
                    s.package_item = ct.item?.Where(x => x.id == itm.etc.package_item_id).FirstOrDefault();
                }
            }
        }
        return s;
    }
    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/Item/{id}")]
    [HttpGet]
    public ItemModel GetOne(string id)
    {
        // int.Parse throws a FormatException for a non-numeric id.
        return _itemService.Read(int.Parse(id));
    }

    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/Item/Init")]
    [HttpGet]
    public int Init()
    {
        return _itemService.Init();
    }

    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/Item/Refresh")]
    [HttpGet]
    public int Refresh()
    {
        _itemService.Get(true, true);
        return 1;
    }

    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/Item/Archive")]
    [HttpGet]
    public int Archive()
    {
        return 1;
    }

    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/Item/Image")]
    [HttpPost]
    public int Image(FileUploadRequest req)
    {
        // The upload is accepted only when name, base64 and format are non-empty, name carries no
        // directory part because Path.GetFileName must return it unchanged, and the kind is
        // FileKind.Item; otherwise nothing is written and 0 is returned.
        if (!string.IsNullOrEmpty(req.name)
            && Path.GetFileName(req.name) == req.name
            && !string.IsNullOrEmpty(req.base64)
            && !string.IsNullOrEmpty(req.format)
            && req.type == FileKind.Item)
        {
            // Both files always get a .png extension whatever req.format says.
            var path = Global.Location.Item(req.name + ".png");
            var thumbnail_path = Global.Location.Item(req.name + ".thumbnail.png");
            
            // A leading data-URI header such as data:image/png;base64, is stripped so only the
            // Base64 payload is decoded; Convert.FromBase64String throws FormatException if the
            // rest is not valid Base64.
            req.base64 = Regex.Replace(req.base64, @"^data:image\/[a-zA-Z]+;base64,", string.Empty);
            System.IO.File.WriteAllBytes(path, System.Convert.FromBase64String(req.base64));
            // The thumbnail is built from the file just written, so that write must come first.
            var bytes = new ThumbnailCreator().CreateThumbnailBytes(150,path, Format.Png);
            System.IO.File.WriteAllBytes(thumbnail_path, bytes);
            _itemService.Get(true, true);
            
            // Only names that parse as an integer are treated as item ids; for those the item is
            // read, its image sent to the CDN, Get runs again and HubManager pushes the items.
            if (int.TryParse(req.name, out int item_id))
            {
                var item = _itemService.Read(item_id);
                _itemService.UploadImageToCdn(item);
                _itemService.Get(true, true);
                HubManager.PushItem(_categoryService,_itemService);
            }
            
            return 1;
        }
        
        return 0;
    }
    

    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/Item/Calibrate")]
    [HttpGet]
    public int Calibrate()
    {
        _itemService.Calibrate(false);
        return 1;
    }

    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/Item")]
    [HttpGet]
    public object Read()
    {
        return _itemService.Read(false);
    }

    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/Item")]
    [HttpPost]
    public long Update(ItemModel item)
    {
        // POST and PUT both call the same Save with true, so creating versus updating is decided
        // inside Save.
        return  _itemService.Save(item,true);
    }  
    
    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/Item")]
    [HttpPut]
    public long Create(ItemModel item)
    {
        return  _itemService.Save(item,true);
    }

    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/Item/{id}")]
    [HttpDelete]
    public long Delete(string id)
    {
        return _itemService.Delete(int.Parse(id));
    }

    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/Item/Bulk")]
    [HttpPost]
    public int Bulk(ItemModels ms)
    {
        var res = _itemService.Save(ms, true);

        return res;
    }

    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/Item/Modifier")]
    [HttpGet]
    public object ReadModifier()
    {
        return _itemModifierService.Read(false, true);
    }
    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/Item/Modifier")]
    [HttpPut]
    public object CreateModifier(ItemModifierModel m)
    {
        var res = _itemModifierService.Create(m);
        _itemService.Get(true, true);
        return res;
    }
    
    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/v3/items/item/sold-out")]
    [HttpPost]
    public object SoldoutItem(ItemModel m)
    {
        SetItemStockTo(m, 0);
        HubManager.PushItem(_categoryService,_itemService);
        return m;
    }
    
    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/v3/items/sold-out")]
    [HttpPost]
    public object SoldoutItems(List<ItemModel> items)
    {
        foreach (var item in items)
        {
            SetItemStockTo(item, 0);
        }
        HubManager.PushItem(_categoryService,_itemService);
        return items;
    }
    
    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/v3/items/item/restock")]
    [HttpPost]
    public object RestockItem(ItemModel m)
    {
        IncrementItemStockBy(m, m.restock);
        HubManager.PushItem(_categoryService,_itemService);
        return m;
    }
    
    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/v3/items/restock")]
    [HttpPost]
    public object RestockItems(List<ItemModel> items)
    {
        foreach (var item in items)
        {
            IncrementItemStockBy(item, item.restock);
        }
        HubManager.PushItem(_categoryService,_itemService);
        return items;
    }
    
    private void SetItemStockTo(ItemModel m, int stockQuantity)
    {
        if (_itemService.Exist(m.id))
        {
            // UpdateOnly writes just the stock column, setting it to 0 on the row with this id;
            // ids that Exist rejects are skipped.
            _itemRepo.UpdateOnly(() => new ItemEntity { stock = 0 } , where: x => x.id == m.id);
        }
        var new_data = _itemService.Get(false, true);
    }
    
    private void IncrementItemStockBy(ItemModel m, int stockQuantity)
    {
        // The quantity is multiplied by 100 before reaching the repository, e.g. a restock of 5 is
        // passed to Update as 500 for the stock column.
        stockQuantity = stockQuantity * 100;
        if (_itemService.Exist(m.id))
        {
            _itemRepo.Update(nameof(ItemEntity.stock),m.id, (decimal)stockQuantity);
        }
        var new_data = _itemService.Get(false, true);
    }
}
