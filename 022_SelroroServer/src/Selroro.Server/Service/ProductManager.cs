/*
 * Declares an empty manager class whose only member is a parameterless constructor, so it holds no
 * state and does no work.
 */
using Selroro.Domain.Shared;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Enum.Request;
using Selroro.Server.Domain.Models;
using Selroro.Server.Printing;
using Microsoft.Extensions.DependencyInjection;
using Selroro.Server.Service.Implementation.Printer;
using Selroro.Server.Service.Implementation.Sale;
using Selroro.Server.Service.Implementation.Setting;

namespace Selroro.Server.Service
{
	 public class ProductManager
    {
        public ProductManager()
        {
        }
    }
}
