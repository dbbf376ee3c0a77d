/*
 * Reads, saves and deletes the items of a package, keeping the stored rows in step with the
 * package's package_item list.
 */
using System.Collections.Generic;
using System.Linq;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;

namespace Selroro.Server.Service.Implementation.Product.Package;

public class PackageItemService
{
    private readonly PackageItemRepo _packageItemRepo;

    public PackageItemService(PackageItemRepo packageItemRepo)
    {
        _packageItemRepo = packageItemRepo;
    }

    public List<PackageItemModel> Read(PackageModel package)
    {
        var list_m = new List<PackageItemModel>();
        foreach (var e in _packageItemRepo.Read("package_id", package.id))
        {
            var m = new PackageItemModel();
            m.InitInhertedProperties(e);
            list_m.Add(m);
        }
        return list_m;
    }

    public void Save(PackageModel package)
    {
        // The stored rows are read before saving, so rows no longer in the list can be found
        // afterwards.
        var list_db = Read(package);

        foreach (var m in package.package_item)
        {
            m.package_id = package.id;
            _packageItemRepo.Save(m);
        }

        // Any stored row whose id no longer appears in the package's list is deleted.
        foreach (var m in list_db)
            if (!package.package_item.Any(x => x.id == m.id))
                _packageItemRepo.Delete(m.id);
    }

    public bool Delete(PackageModel package)
    {
        var result = true;
        // Every item is attempted even after a failed delete; the result is false if any delete
        // failed.
        foreach (var m in Read(package))
            if (!_packageItemRepo.Delete(m.id))
                result = false;
        return result;
    }
}
