/*
 * Serves product attributes through the attribute service. It offers a GET for all attributes, a
 * GET for one by id, and a PUT that creates an attribute and returns the created model.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.Product;

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class ProductController : AuthBaseController
{
    private readonly AttributeService _attributeService;

    public ProductController(AttributeService attributeService)
    {
        _attributeService = attributeService;
    }

    [HttpGet]
    [Route("api/product/attributes")]
    public AttributeModels GetAll()
    {
        return _attributeService.Read();
    }

    [HttpGet]
    [Route("api/product/attributes/attribute/{id}")]
    public AttributeModel Read(string id)
    {
        // int.Parse throws FormatException for a non-numeric id, so such a request never reaches
        // the service.
        return _attributeService.Read(int.Parse(id));
    }

    [HttpPut]
    [Route("api/product/attributes/attribute")]
    public AttributeModel Create(AttributeModel m)
    {
        return _attributeService.Create(m);
    }
}
