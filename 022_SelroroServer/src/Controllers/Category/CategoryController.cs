/*
 * Serves category listing and maintenance endpoints over CategoryService, mostly answering 1 or 0,
 * or the category id, as a success flag.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Product.Category;

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class CategoryController(CategoryService categoryService) : AuthBaseController
{
    private readonly CategoryService _categoryService = categoryService;

    [Route("api/categories")]
    [HttpGet]
    public CategoryModels GetCategories()
    {
        var m = _categoryService.Read(false);
        // Entries flagged internality are dropped here, so this list differs from api/Category,
        // which returns the same read unfiltered.
        m.category = m.category.Where(x => !x.internality).ToArray();
        return m;
    }


    [Route("api/Category")]
    [HttpGet]
    public object Read()
    {
        var m = _categoryService.Read(false);
        return m;
    }

    [Route("api/Category/Bulk")]
    [HttpPost]
    public CategoryModels Bulk(CategoryModels ms)
    {
        var m = _categoryService.SaveAll(ms, true);
        return m;
    }

    [Route("api/Category/Calibrate")]
    [HttpGet]
    public int Calibrate()
    {
        _categoryService.Calibrate(false);
        return 1;
    }

    [Route("api/Category/Refresh")]
    [HttpGet]
    public int Refresh()
    {
        // The value Get returns is discarded, and the endpoint reports 1 whenever the call
        // completes.
        _categoryService.Get(true, true);
        return 1;
    }

    [Route("api/Category/")]
    [HttpPost]
    public int Update(CategoryModel category)
    {
        if (!_categoryService.Update(category)) return 0;
        // Success returns the model's id as it stands after the service call, and failure returns
        // 0.
        return category.id;
    }

    [Route("api/Category/")]
    [HttpPut]
    public int Create(CategoryModel category)
    {
        if (!_categoryService.Create(category)) return 0;
        return category.id;
    }

    [Route("api/Category/{id}")]
    [HttpDelete]
    public long Delete(string id)
    {
        // int.Parse throws FormatException on a non-numeric id, so such a request ends in an
        // exception rather than 0.
        return _categoryService.Delete(int.Parse(id)) ? 1 : 0;
    }
}
