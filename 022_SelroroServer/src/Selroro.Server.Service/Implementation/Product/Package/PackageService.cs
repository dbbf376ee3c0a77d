/*
 * Loads, saves and deletes the package attached to an item of type PACKAGE, together with its
 * package items through PackageItemService. Every read goes through Reader, which fills the model
 * from the entity and then loads its items, so a returned package comes with package_item filled.
 * Saving and deleting handle the package row first and its items second.
 */
using System.Linq;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Domain.Types;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Product.Package;

public class PackageService
{
    private readonly PackageRepo _packageRepo;
    private readonly PackageItemService _packageItemService;

    public PackageService(PackageRepo packageRepo, PackageItemService packageItemService)
    {
        _packageRepo = packageRepo;
        _packageItemService = packageItemService;
    }

    public PackageModel Read(int id)
    {
        var entity = _packageRepo.Read(id);
        var model = Reader(entity);
        return model;
    }

    private PackageModel Read(ItemModel item)
    {
        // Looks up by the item_id column and keeps only the first match, so an item is treated as
        // having at most one package.
        var entity = _packageRepo.Read("item_id", item.id).FirstOrDefault();
        var model = Reader(entity);
        return model;
    }

    public void Assign(ItemModel item)
    {
        if (item.type != ItemType.PACKAGE) return;
        item.package = Read(item);
    }

    private PackageModel Reader(PackageEntity e)
    {
        var model = new PackageModel();
        model.InitInhertedProperties(e);
        model.package_item = _packageItemService.Read(model).ToArray();
        return model;
    }

    public int Save(ItemModel item)
    {
        if (item.package == null) return 0;
        if (item.package.package_item == null || item.package.package_item.Length < 1) return 0;

        // An incoming package with id 0 for an item that already has one returns 0 without saving,
        // so a second package is not created for the same item.
        if (Exist(item) && item.package.id == 0) return 0;

        // Repair clears is_delete and links the package to the item before the package and its
        // items are saved.
        Repair(item);

        var pkg = item.package;

        _packageRepo.Save(pkg);
        _packageItemService.Save(pkg);

        return 1;
    }

    public bool Exist(ItemModel item)
    {
        return _packageRepo.Exist("item_id", item.id);
    }

    public void Repair(ItemModel item)
    {
        item.package.is_delete = false;
        item.package.item_id = item.id;
    }

    public bool Delete(ItemModel item)
    {
        if (item.type != ItemType.PACKAGE) return false;
        // A package that was never stored (id 0) counts as nothing to delete and returns true; its
        // package items are removed only after the package row delete succeeds.
        if (item.package == null || item.package.id == 0) return true;
        if (!Delete(item.package.id)) return false;
        return _packageItemService.Delete(item.package);
    }

    public bool Delete(int id)
    {
        return _packageRepo.Delete(id);
    }
}
