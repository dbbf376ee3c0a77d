/*
 * PushItem pushes the category list first and then every item from ItemService. PushItemModel
 * pushes a single item read by its id.
 */
using Selroro.Server.Service.Implementation.Product.Category;
using Selroro.Server.Service.Implementation.Product.Item;

namespace Selroro.Server.Socket;

public static partial class HubManager
{
    public static void PushItem(CategoryService categoryService, ItemService itemService)
    {
        PushCategory(categoryService);
        Push("Item", itemService.Read());
    }

    public static void PushItemModel(int item_id, ItemService itemService)
    {
        Push("ItemModel", itemService.Read(item_id));
    }
}
