/*
 * Builds and caches the full list of item models, and keeps the database, the in-memory cache and
 * connected clients in step when items change. Get is the hub: on a cache miss or forced refresh
 * it reads every item entity and runs each through Reader, which fills in modifiers, users,
 * packages, image paths, combos, variants and attributes, then orders the list with Sort and
 * stores it under the key "ITEM". Reads by id return the cached instances themselves, so in-place
 * edits (the sale counters, Calibrate) also change the cache. Mutating methods write through the
 * repositories and helper services, then call Get(true, true) to rebuild the cache and HubManager
 * to push the new state. Image methods create thumbnails on disk and upload the picture and
 * thumbnail to object storage.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Extensions.Caching.Memory;
using Selroro.License.Core.Model;
using Selroro.Server.Service.Implementation.License;
using Selroro.Server.Socket;
using Selroro.Server.Utils;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.State;
using Selroro.Server.Domain.Types;
using Selroro.Server.Global;
using Selroro.Server.Infrastructure;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Product.Category;
using Selroro.Server.Service.Implementation.Product.Combo;
using Selroro.Server.Service.Implementation.Product.Package;
using Selroro.Server.Service.Implementation.User;
using Selroro.Storage;
using Selroro.Storage.Model;

namespace Selroro.Server.Service.Implementation.Product.Item;
using Invoice = Selroro.Server.Domain.Entities.Invoice;

public class ItemService
{
    private readonly CategoryService _categoryService;
    private readonly ItemRepo _itemRepo;
    private readonly PackageService _packageService;
    private readonly ItemModifierRepo _itemModifierRepo;
    /// <summary>
    /// Not injected: the constructor builds it with a reference back to this service.
    /// </summary>
    private readonly ItemModifierService _itemModifierService;
    private readonly UserService _userService;
    private readonly ComboService _comboService;
    private readonly VariantService _variantService;
    private readonly AttributeService _attributeService;
    /// <summary>
    /// Holds the assembled ItemModels under the key "ITEM" with a 30-day absolute expiry; every
    /// refresh replaces that entry.
    /// </summary>
    private readonly IMemoryCache _memoryCache;


    public ItemService(CategoryService categoryService, 
        ItemModifierRepo itemModifierRepo,
        ItemRepo itemRepo, 
        PackageService packageService, 
        UserService userService, 
        ComboService comboService, 
        VariantService variantService, 
        AttributeService attributeService, 
        IMemoryCache memoryCache)
    {
        _categoryService = categoryService;
        _itemModifierRepo = itemModifierRepo;
        _itemRepo = itemRepo;
        _packageService = packageService;
        _userService = userService;
        _comboService = comboService;
        _variantService = variantService;
        _attributeService = attributeService;
        _memoryCache = memoryCache;
        
        // Built after every field is set, because it receives this instance and the shared cache.
        _itemModifierService = new ItemModifierService(_categoryService, _itemModifierRepo, _memoryCache, this);
    }

    public ItemModels Read(bool all = false)
    {
        ItemModels m = Get(all);
        return m;
    }

    /// <summary>
    /// Searches the list that includes deleted items, so a deleted id still resolves; an unknown id
    /// yields null, and the model created on the line before is discarded.
    /// </summary>
    public ItemModel Read(int id)
    {
        ItemModel e = new ItemModel();
        e = Get(true).item.FirstOrDefault(x => x.id == id);
        return e;
    }

    /// <summary>
    /// Goes straight to the repository and copies only the entity's own properties: no modifiers,
    /// images, combos, variants or ordering, and the cache is neither read nor written.
    /// </summary>
    public ItemModels ReadNoCache()
    {
        List<ItemEntity> eL = _itemRepo.Read();
        List<ItemModel> mL = new List<ItemModel>();
        ItemModels ms = new ItemModels();

        foreach (var e in eL)
        {
            ItemModel m = new ItemModel();
            m.InitInhertedProperties(e);
            
            mL.Add(m);
        }

        ms.item = mL;

        return ms;
    }

    /// <summary>
    /// Assembles one model from an entity. With read_once false, combos and variants are left for
    /// the list overload to fill in one batch.
    /// </summary>
    private ItemModel Reader(ItemEntity e, bool read_once = true)
    {
        ItemModel m = new ItemModel();
        m.InitInhertedProperties(e);
            
        _itemModifierService.Assign(m);
        _userService.Assign(m);
        _packageService.Assign(m);
        m.image_path = ReadImage(m);

        _itemModifierService.IsGroup(m);
            
        if (read_once)
        {
            _comboService.Assign(m);
            _variantService.Assign(m);
        }
            
        // A null or empty modifier list gives false; one modifier with a price above zero is
        // enough for true.
        m.plus_plus = m.modifier is { Count: > 0 } && m.modifier.Any(x => x.price > 0);
        return m;
    }

    /// <summary>
    /// Reads attributes only when at least one item is a variant, and assigns combos only when one
    /// is a combo, so lists without those types skip the extra work.
    /// </summary>
    private List<ItemModel> Reader(IEnumerable<ItemEntity> itm_e_list)
    {
        bool is_variant = false;
        bool is_combo = false;
        List<ItemModel> ms = new List<ItemModel>();
        foreach (ItemEntity e in itm_e_list)
        {
            ItemModel m = Reader(e, false);
            if (m.type is ItemType.Variant)
            {
                is_variant = true;
            }

            if (m.type is ItemType.Combo)
            {
                is_combo = true;
            }

            ms.Add(m);
        }

        if (is_variant)
        {
            List<AttributeModel> attributes = _attributeService.Read(true);
            _variantService.Assign(ms);
            _attributeService.Assign(ms, attributes);
        }

        if (is_combo)
        {
            _comboService.Assign(ms);
        }

        ms = Sort(ms);
        return ms;
    }

    /// <summary>
    /// Keeps categories in the order their first item appears, then orders each category's items by
    /// sequence and id. Example: sequences 3, 0, 1 on ids 5, 6, 7 give 7, 5, 6, because a sequence
    /// of 0 is treated as int.MaxValue and goes last.
    /// </summary>
    private List<ItemModel> Sort(IEnumerable<ItemModel> list)
    {
        List<ItemModel> sorted = new List<ItemModel>();
        List<int> cid_list = list.Select(x => x.category_id).Distinct().ToList();

        foreach (var category_id in cid_list)
        {
            List<ItemModel> list_bycid = list.Where(x => x.category_id == category_id).ToList();
            list_bycid = list_bycid.OrderBy(x => x.sequence == 0? int.MaxValue: x.sequence).ThenBy(x => x.id).ToList();
            sorted.AddRange(list_bycid);
        }

        return sorted;
    }

    /// <summary>
    /// Requires every invoice line to have a non-null item, since matching reads item.id. An item
    /// with no matches gets empty lists, not null.
    /// </summary>
    public void Assign(List<ItemModel> list, List<Invoice> invoice_close, List<Invoice> invoice_void)
    {
        foreach (ItemModel m in list)
        {
            m.invoice_line_close = invoice_close
                .SelectMany(x => x.invoice_line)
                .Where(x => x.item.id == m.id).ToList();
                
            m.invoice_line_void = invoice_void
                .SelectMany(x => x.invoice_line)
                .Where(x => x.item.id == m.id).ToList();
        }
    }
        
    /// <summary>
    /// Attaches the cached model to each line by item_id, deleted items included; a line whose id
    /// isn't cached keeps its current item.
    /// </summary>
    public void Assign(List<InvoiceLine> inv_ln_lst)
    {
        if (inv_ln_lst == null || inv_ln_lst.Count < 1)
        {
            return;
        }
            
        List<ItemModel> items = Read(true).item;

        foreach (var ln in inv_ln_lst)
        {
            if (items.Any(x => x.id == ln.item_id))
            {
                ln.item = items.First(x => x.id == ln.item_id);
            }
        }
    }

    public bool Exist(int id, bool all = false)
    {
        return _itemRepo.Exist(id, all);
    }


    /// <summary>
    /// The cache is used only when it holds a non-empty list and refresh is false, so an empty
    /// cached list always triggers a reload from the repository.
    /// </summary>
    public ItemModels Get(bool all = false, bool refresh = false)
    {
        if (_memoryCache.TryGetValue("ITEM", out ItemModels ms) && ms.item.Count > 0 && refresh == false)
        {
            // Cached models are shared instances, so invoice lines attached to them earlier would
            // otherwise carry into later reads; they are cleared before returning.
            if (ms.item.Any(x => x.invoice_line_close != null || x.invoice_line_void != null))
            {
                foreach (ItemModel m in ms.item)
                {
                    m.invoice_line_close = null;
                    m.invoice_line_void = null;
                }
            }
                
            if (all)
            {
                return ms;
            }

            // Returns a new list holding the same model instances, minus those flagged deleted;
            // the cached list itself is untouched.
            ItemModels result = new ItemModels
            {
                item = ms.item.Where(x => x.is_delete == false).ToList()
            };

            return result;
        }

        ms = new ItemModels();
        ms.item = Reader(_itemRepo.Read());
        _memoryCache.Set("ITEM", ms, new MemoryCacheEntryOptions().SetAbsoluteExpiration(TimeSpan.FromDays(30)));

        if (all)
        {
            return ms;
        }

        ItemModels ms2 = new ItemModels
        {
            item = ms.item.Where(x => x.is_delete == false).ToList()
        };

        return ms2;
    }

    /// <summary>
    /// rtc controls both the cache rebuild and the client push. Batch callers pass false and do
    /// both once at the end.
    /// </summary>
    public long Save(ItemModel m, bool rtc = true)
    {
        ItemModel e = Read(m.id);
            
        // A missing image URL on the incoming model keeps the stored one, so a save that omits the
        // CDN fields doesn't blank them.
        if (e != null)
        {
            if (m.image_cdn == null)
            {
                m.image_cdn = e.image_cdn;
            }
                
            if (m.image_thumbnail_cdn == null)
            {
                m.image_thumbnail_cdn = e.image_thumbnail_cdn;
            }
        }
            
        _itemRepo.Save(m);
        _itemModifierService.Save(m, false);
        _packageService.Save(m);
        _comboService.Save(m);
        _variantService.Save(m);

        if (rtc)
        {
            Get(true, true);
        }

        if (rtc)
        {
            HubManager.PushItem(_categoryService, this);
        }

        // The id is read after the repository save has run.
        return m.id;
    }

    public int Save(ItemModels ms, bool rtc = true)
    {
        int count = 0;
        foreach (ItemModel m in ms.item)
        {
            // Each item is saved without a refresh, so the lookup inside Save sees the cache as it
            // stood before this batch.
            long success = Save(m, false);

            if (success != 0)
            {
                count++;
            }
        }

        if (rtc)
        {
            Get(true, true);
        }

        if (rtc)
        {
            HubManager.PushItem(_categoryService, this);
        }

        return count;
    }

    /// <summary>
    /// Returns 1 only when the item exists and the repository delete succeeds, otherwise 0. The
    /// model is read before deleting so its modifiers, packages and variants can be removed after
    /// the row is gone.
    /// </summary>
    public long Delete(int id)
    {
        if (Exist(id))
        {
            ItemModel m = Read(id);
            if (_itemRepo.Delete(id))
            {
                _itemModifierService.Delete(m);
                _packageService.Delete(m);
                _variantService.Delete(m, false);
                Get(true, true);
                HubManager.PushItem(_categoryService, this);
                return 1;
            }

            return 0;
        }

        return 0;
    }
        
    public int Init()
    {
        List<ItemModel> list = Read().item.ToList();
        // Thumbnails are created before uploading because the upload worker reads the thumbnail
        // file and expects it to exist.
        GenerateThumbnail(list);
        UploadImageToCdn(list);
        Get(true, true);
        return 1;
    }
        
    public int Archive()
    {
        List<ItemModel> list = Read().item.ToList();
        GenerateThumbnail(list);
        Get(true, true);
        return 1;
    }

    /// <summary>
    /// A thumbnail is made only when the source PNG exists and no thumbnail file is present, so an
    /// existing thumbnail is never rebuilt, even if the source image changes later.
    /// </summary>
    private static void GenerateThumbnail(List<ItemModel> list)
    {
        foreach (ItemModel m in list)
        {
            string item_path = Location.Item($"{m.id}.png");
            if (File.Exists(item_path))
            {
                string thumbnail_path = Location.Item($"{m.id}.thumbnail.png");
                if (!File.Exists(thumbnail_path))
                {
                    ThumbnailCreator creator = new ThumbnailCreator();
                    byte[] result = creator.CreateThumbnailBytes(150, item_path, Format.Png);
                    File.WriteAllBytes(thumbnail_path, result);
                }
            }
        }
    }

    internal void GenerateThumbnail(ItemModel itemModel)
    {
        string item_path = Location.Item($"{itemModel.id}.png");
        if (File.Exists(item_path))
        {
            string thumbnail_path = Location.Item($"{itemModel.id}.thumbnail.png");
            if (!File.Exists(thumbnail_path))
            {
                ThumbnailCreator creator = new ThumbnailCreator();
                byte[] result = creator.CreateThumbnailBytes(150, item_path, Format.Png);
                File.WriteAllBytes(thumbnail_path, result);
            }
        }
    }

    /// <summary>
    /// Each stock and sold change is applied twice: as a delta through the repository, and on the
    /// cached model returned by Read, so the cache stays current without a rebuild. A slim (id,
    /// sold, stock) model is pushed to clients for every touched item.
    /// </summary>
    public void SaleIncrement(List<InvoiceLine> inv_ln_list)
    {
        if (inv_ln_list == null || inv_ln_list.Count < 1)
        {
            return;
        }

        ItemRepo ir = new ItemRepo();
        ItemModels ms = new ItemModels();

        foreach (InvoiceLine ivl in inv_ln_list)
        {
            ItemModel m = Read(ivl.item_id);

            // Relies on the line's item having been attached, for example by Assign. A combo line
            // with no itemized parts is skipped entirely, so neither the combo nor its parts
            // change.
            if (ivl.item.type is ItemType.Combo)
            {
                if (ivl.invoice_combo_itemized == null)
                {
                    continue;
                }

                foreach (var ivcomi in ivl.invoice_combo_itemized)
                {
                    ItemModel com = Read(ivcomi.combo_item.item_id);
                    // Each combo part moves by exactly one, whatever the line quantity.
                    ir.Update("sold", ivcomi.combo_item.item_id, 1);
                    com.sold++;
                    
                    ir.Update("stock", ivcomi.combo_item.item_id, -1);
                    com.stock--;

                    ms.item.Add(new ItemModel(com.id, com.sold, com.stock));
                }
            }

            // Example: quantity 2 on an item with stock 10 and sold 4 sends +2 to sold and -2 to
            // stock, leaving 8 in stock and 6 sold in the cache and in the pushed model.
            ir.Update("sold", ivl.item_id, ivl.quantity);
            m.sold += ivl.quantity;

            ir.Update("stock", ivl.item_id, ivl.quantity * -1);
            m.stock -= (int) ivl.quantity;
                
            ms.item.Add(new ItemModel(ivl.item_id, m.sold, m.stock));
        }

        HubManager.PushInventory(ms);
    }

    /// <summary>
    /// Mirrors SaleIncrement with the signs reversed, and acts only on lines whose state is Delete;
    /// with no such line it returns before pushing anything.
    /// </summary>
    public void SaleDecrement(List<InvoiceLine> list_invoice_line)
    {
        if (list_invoice_line == null || list_invoice_line.Where(x => x.state == ObjectState.Delete).ToList().Count < 1)
        {
            return;
        }

        ItemRepo ir = new ItemRepo();
        ItemModels ms = new ItemModels();

        foreach (InvoiceLine ivl in list_invoice_line.Where(x => x.state == ObjectState.Delete))
        {
            ItemModel m = Read(ivl.item_id);

            if (ivl.item.type is ItemType.Combo)
            {
                if (ivl.invoice_combo_itemized == null)
                {
                    continue;
                }

                foreach (var ivcomi in ivl.invoice_combo_itemized)
                {
                    ItemModel com = Read(ivcomi.combo_item.item_id);
                    ir.Update("sold", ivcomi.combo_item.item_id, -1);
                    com.sold--;

                    ir.Update("stock", ivcomi.combo_item.item_id, 1);
                    com.stock++;

                    ms.item.Add(new ItemModel(com.id, com.sold, com.stock));
                }
            }

            ir.Update("sold", ivl.item_id, ivl.quantity * -1);
            m.sold -= ivl.quantity;

            ir.Update("stock", ivl.item_id, ivl.quantity);
            m.stock += (int) ivl.quantity;

            ms.item.Add(new ItemModel(ivl.item_id, m.sold, m.stock));
        }

        HubManager.PushInventory(ms);
    }

    /// <summary>
    /// Returns the path relative to the application root, with the file's last-write time appended
    /// as a query value, so the URL changes whenever the PNG is overwritten. Gives null when there
    /// is no PNG.
    /// </summary>
    private string ReadImage(ItemModel m)
    {
        string item_path = Location.Item($"{m.id}.png");
        return File.Exists(item_path) ? item_path.Replace(AppDb.path_root, string.Empty) + "?timestamp=" + Timestamp(item_path) : null;
    }

    private string Timestamp(string path)
    {
        DateTime modification_time = File.GetLastWriteTime(path);
        return modification_time.ToUnixTimestamp().ToString();
    }

    /// <summary>
    /// Only items that appear on at least one invoice line get a rank: total weight for
    /// weight-priced items, total quantity for the rest. Other items keep their current rank.
    /// </summary>
    public void Sort(List<ItemModel> items, List<Invoice> invoices)
    {
        foreach (ItemModel i in items)
        {
            if (invoices.SelectMany(x => x.invoice_line).Where(x => x.item_id == i.id).Count() >= 1)
            {
                if (i.type == ItemType.Weight)
                {
                    i.rank = invoices.SelectMany(x => x.invoice_line).Where(x => x.item_id == i.id).Select(x => x.weight).Sum();   
                }
                else
                {
                    i.rank = invoices.SelectMany(x => x.invoice_line).Where(x => x.item_id == i.id).Select(x => x.quantity).Sum();
                }
            }
        }
            
        items = items.Where(x => x.rank <= 0).OrderByDescending(x => x.rank).ToList();
    }

    /// <summary>
    /// The repository clears the discount for the listed items, then the cache is rebuilt and
    /// clients are updated.
    /// </summary>
    public void ResetDiscount(DiscountModel discount)
    {
        _itemRepo.ResetDiscount(discount.applying_item_list);

        Get(true, true);
        HubManager.PushItem(_categoryService, this);
    }

    public void SetDiscount(DiscountModel discount)
    {
       _itemRepo.SetDiscount(discount, discount.applying_item_list);
        Get(true, true);
        HubManager.PushItem(_categoryService, this);
    }

    /// <summary>
    /// Does nothing without an internet connection or with a license id of 0. Only items that had a
    /// PNG when the cache was built are uploaded.
    /// </summary>
    private void UploadImageToCdn(IEnumerable<ItemModel> list)
    {
        SignedLicenseModel license = Licensing.Read(false);

        if (ToolKit.Internet() == false || license.id == 0)
        {
            return;
        }

        foreach (ItemModel m in list)
        {
            if (string.IsNullOrEmpty(m.image_path) == false)
            {
                UploadImageToCdnWorker(m);
            }
        }
    }

    public void UploadImageToCdn(ItemModel item)
    {
        SignedLicenseModel license = Licensing.Read(false);

        if (ToolKit.Internet() == false || license.id == 0 || string.IsNullOrEmpty(item.image_path))
        {
            return;
        }

        UploadImageToCdnWorker(item);
    }

    /// <summary>
    /// Every call uploads new objects under fresh GUID names, so running it again gives the item
    /// new URLs rather than replacing the old objects.
    /// </summary>
    private void UploadImageToCdnWorker(ItemModel item)
    {
        ObjectStorageService oss = new ObjectStorageService();

        string itemPath = Location.Item($"{item.id}.png");

        var itemModel = new ObjectModel
        {
            guid = Guid.NewGuid().ToString(),
            extension = "png",
            content_type = "image/png",
            file_stream = File.ReadAllBytes(itemPath),
        };

        var result = oss.UploadObject(itemModel);

        // On success only the image_cdn column is written for this id. A failure is logged to
        // Sentry, and the thumbnail upload still goes ahead.
        if (result.error is null)
        {
            item.image_cdn = "https://cdn.storage.example/" + itemModel.guid + "." + itemModel.extension;

            int success = _itemRepo.UpdateOnly(() => new ItemEntity
            {
                image_cdn = item.image_cdn
            }, x => x.id == item.id);
        }
        else
        {
            Sentry.SentrySdk.CaptureMessage(result.error.msg, Sentry.SentryLevel.Error);
        }

        
        // Reading this file throws if no thumbnail exists, which is why Init generates thumbnails
        // first.
        string thumbnailPath = Location.Item($"{item.id}.thumbnail.png");

        var thumbnailModel = new ObjectModel
        {
            guid = Guid.NewGuid().ToString(),
            extension = "png",
            content_type = "image/png",
            file_stream = File.ReadAllBytes(thumbnailPath),
        };

        result = oss.UploadObject(thumbnailModel);
        // A failed thumbnail upload is logged and leaves image_thumbnail_cdn unchanged.
        if (result.error is not null)
        {
            Sentry.SentrySdk.CaptureMessage(result.error.msg, Sentry.SentryLevel.Error);
            return;
        }

        item.image_thumbnail_cdn = "https://cdn.storage.example/" + thumbnailModel.guid + "." + itemModel.extension;

        int s = _itemRepo.UpdateOnly(() => new ItemEntity
        {
            image_thumbnail_cdn = item.image_thumbnail_cdn
        }, x => x.id == item.id);
    }

    /// <summary>
    /// A zero value means no change to that counter. Non-zero values go to the repository as
    /// deltas, following the same convention the sale counters use.
    /// </summary>
    public void UpdateLikeOrDislike(int item_id, int like = 0, int dislike = 0)
    {
        if (like != 0)
        {
            _itemRepo.Update("like", item_id, like);   
        }

        if (dislike != 0)
        {
            _itemRepo.Update("dislike", item_id, dislike);   
        }
    }

    /// <summary>
    /// Works on the cached instances, so the renamed values show up in the cache even before Save
    /// writes them and refreshes.
    /// </summary>
    public void Calibrate(bool all = false)
    {
        ItemModels mS = Read(all);

        foreach (ItemModel m in mS.item)
        {
            // The item's name becomes the ASCII result and its alias the non-ASCII result, so any
            // earlier alias is overwritten.
            string asciiCharactersOnly = ToolKit.ASCIIString(m.name);
            string nonAsciiCharactersOnly = ToolKit.NonASCIIString(m.name);
            m.name = asciiCharactersOnly;
            m.alias = nonAsciiCharactersOnly;

            if (m.modifier == null)
            {
                continue;
            }

            // Modifier names and aliases are split the same way, and they are saved as part of
            // each item's save.
            foreach (var i in m.modifier)
            {
                string asciiCharactersOnly23 = ToolKit.ASCIIString(i.name);
                string nonAsciiCharactersOnly23 = ToolKit.NonASCIIString(i.name);
                i.name = asciiCharactersOnly23;
                i.alias = nonAsciiCharactersOnly23;
            }
        }
            
        Save(mS, true);
    }
}
