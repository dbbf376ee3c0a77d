using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Selroro.Server.Extensions
{
    public static class ListExtensions
    {
        private static readonly MethodInfo MemberwiseClone =
            typeof(object).GetMethod(nameof(MemberwiseClone), BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// A new list holding copies of the items, so that changing a copy leaves the item it came from as it was.
        /// </summary>
        public static List<T> Clone<T>(this List<T> list)
        {
            return list.Select(item => item == null ? item : (T)MemberwiseClone.Invoke(item, null)).ToList();
        }
    }
}
