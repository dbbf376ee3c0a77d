/*
 * Keeps the product category list in an in-memory cache under the key CATEGORY and changes it
 * through CategoryRepo. Create, Update and Delete save through the repository, rebuild the cache
 * with Get(true, true) and then call HubManager.PushCategory; SaveAll does the last two only when
 * rtc is true. Get either serves the cached array or reloads it from the repository, setting image
 * paths and sorting. Assign fills each category's items, sales subtotal and percent of a given
 * total.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Microsoft.Extensions.Caching.Memory;

using ServiceStack;

using Selroro.Server.Domain.Models;
using Selroro.Server.Global;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Socket;
using Selroro.Server.Utils;
using Selroro.Server.Infrastructure;

namespace Selroro.Server.Service.Implementation.Product.Category
{
  public class CategoryService
  {
    private readonly CategoryRepo _categoryRepo;
    private readonly IMemoryCache _memoryCache;

    public CategoryService(CategoryRepo categoryRepo, IMemoryCache memoryCache)
    {
      _categoryRepo = categoryRepo;
      _memoryCache = memoryCache;
    }

    /// <summary>
    /// With rtc false the cache is not rebuilt, so reads keep returning the old list until a later
    /// refresh or expiry.
    /// </summary>
    public CategoryModels SaveAll(CategoryModels ms, bool rtc = true)
    {
      _categoryRepo.SaveAll(ms.category);

      if (rtc)
      {
        Get(true, true);
        HubManager.PushCategory(this);
      }

      return ms;
    }

    public CategoryModels Read(bool all = false)
    {
     return Get(all);
    }

    /// <summary>
    /// Returns a new, empty CategoryModel rather than null for an unknown id; Exist is called with
    /// all true to match the Get(true) lookup, so deleted categories are found too.
    /// </summary>
    public CategoryModel Read(int id)
    {
      var c = new CategoryModel();
      if (Exist(id, true))
      {
        c = Get(true).category.FirstOrDefault(x => x.id == id);
      }
      return c;
    }

    public bool Exist(int id, bool all = false)
    {
      var c = _categoryRepo.Exist(id, all);
      return c;
    }

    public bool Create(CategoryModel m)
    {
      _categoryRepo.Save(m);
      Get(true, true);
      HubManager.PushCategory(this);
      return true;
    }

    public bool Update(CategoryModel m)
    {
      _categoryRepo.Save(m);
      Get(true, true);
      HubManager.PushCategory(this);
      return true;
    }

    public bool Delete(int id)
    {
      var r = _categoryRepo.Delete(id);
      Get(true, true);
      HubManager.PushCategory(this);
      return r;
    }

    /// <summary>
    /// Mutates the given models. Subtotal is the sum over every matching item's invoice_line_close
    /// lines, rounded to 2 places. Percent is subtotal over total times 100, so subtotal 25 with
    /// total 200 gives 12.5, and total 0 gives 0 instead of dividing by zero.
    /// </summary>
    public void Assign(List<CategoryModel> list, List<ItemModel> list_item, decimal total)
    {
      foreach (var c in list)
      {
        // Items are ordered by rank, highest first.
        c.item = list_item.Where(x => x.category_id == c.id).OrderByDescending(x => x.rank).ToList();
        c.subtotal = Math.Round(
         list_item.Where(x => x.category_id == c.id)
          .SelectMany(x => x.invoice_line_close)
          .Sum(x => x.subtotal),
          2,
          MidpointRounding.AwayFromZero
        );
        if (total == 0)
          c.percent = 0;
        else
          c.percent = Math.Round(c.subtotal / total * 100M, 2, MidpointRounding.AwayFromZero);
      }
    }

    public CategoryModels Get(bool all = false, bool refresh = false)
    {
      var exist = _memoryCache.TryGetValue("CATEGORY", out CategoryModels c);
      // An empty cached array counts as a miss and triggers a reload, as does refresh.
      if (exist && c.category.Length > 0 && !refresh)
      {
        // The cached models are shared instances and Assign may have set item on them, so item is
        // cleared before they are handed out.
        if (c.category.Any(x => x.item != null))
        {
          foreach (var _c in c.category)
          {
            _c.item = null;
          }
        }
        // With all false, a new wrapper holds the same model objects, minus the deleted ones.
        if (all) return c;
        else return new CategoryModels { 
         category = c.category.Where(x => x.is_delete == false).ToArray()
        };
      }
      else
      {
        var list = _categoryRepo.Read();
        c = new CategoryModels();
        var list_c = new List<CategoryModel>();

        foreach (var l in list)
        {
          var _c = new CategoryModel();
          _c.InitInhertedProperties(l);
          // Image paths are made relative by removing AppDb.path_root.
          _c.row_image_path = Location.CategoryRow($"{_c.id}.png").Replace(AppDb.path_root, string.Empty);
          _c.grid_image_path = Location.CategoryGrid($"{_c.id}.png").Replace(AppDb.path_root, string.Empty);
          list_c.Add(_c);
        }

        // Sequence 0 sorts last as int.MaxValue, and ties go by id: sequences 2, 0 and 1 come out
        // in the order 1, 2, 0.
        list_c = list_c.OrderBy(x => x.sequence == 0 ? int.MaxValue : x.sequence)
         .ThenBy(x => x.id).ToList();

        c.category = list_c.ToArray();

        // The entry expires 30 days after it is set unless a refresh replaces it sooner.
        _memoryCache.Set("CATEGORY", c, new MemoryCacheEntryOptions()
         .SetAbsoluteExpiration(TimeSpan.FromDays(30)));
        if (all) return c;
        return new CategoryModels
        {
          category = c.category.Where(x => x.is_delete == false).ToArray()
        };
      }
    }

    /// <summary>
    /// Replaces each name with ToolKit.ASCIIString of it and sets alias from ToolKit.NonASCIIString
    /// of the same original name; each Update also rebuilds the cache and pushes, once per
    /// category.
    /// </summary>
    public void Calibrate(bool all = false)
    {
      var m = Read(all);
      foreach (var c in m.category)
      {
        var name_ascii = ToolKit.ASCIIString(c.name);
        var alias_ascii = ToolKit.NonASCIIString(c.name);
        c.name = name_ascii;
        c.alias = alias_ascii;
        Update(c);
      }
    }
  }
}
