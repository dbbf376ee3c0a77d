/*
 * Pushes what CategoryService.Read returns as a "Category" message.
 */
using Selroro.Server.Service.Implementation.Product.Category;

namespace Selroro.Server.Socket;

public static partial class HubManager
{
    public static void PushCategory(CategoryService categoryService)
    {
        Push("Category", categoryService.Read());
    }
}
