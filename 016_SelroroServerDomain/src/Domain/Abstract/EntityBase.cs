/*
 * Base class for the store-scoped entities: it adds a store_id that JSON skips and updates never
 * change, a virtual is_delete flag, and a reflection-based copy of non-null values from another
 * object.
 */
using Newtonsoft.Json;
using System.Reflection;
using ServiceStack.DataAnnotations;
using System;

namespace Selroro.Server.Domain.Abstract
{
    [Serializable]
    public abstract class EntityBase
    {
        [JsonIgnore]
        [IgnoreOnUpdate]
        public int store_id { get; set; }

        /// <summary>
        /// Copies each public property of the argument that holds a non-null value onto this
        /// instance. Value types are boxed, so they are never null and zeros are copied too. The
        /// argument's properties must exist and be writable on this type.
        /// </summary>
        public void InitInhertedProperties(object baseClassInstance)
        {
            if (baseClassInstance != null)
            {
                foreach (PropertyInfo item in baseClassInstance.GetType().GetProperties())
                {
                    var itemObjectValue = item.GetValue(baseClassInstance);
                    if (itemObjectValue != null)
                    {
                        item.SetValue(this, itemObjectValue);
                    }
                }
            }
        }

        public virtual bool is_delete { get; set; }
    }
}
