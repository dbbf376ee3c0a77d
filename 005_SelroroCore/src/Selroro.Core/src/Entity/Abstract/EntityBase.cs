/*
 * Base for stored entities: a store id kept out of JSON and updates, a soft-delete flag, and a
 * reflection copy from another object.
 */
using Newtonsoft.Json;
using ServiceStack.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Reflection;

namespace Selroro.Core.Entity.Abstract
{
    public abstract class EntityBase
    {

        protected EntityBase()
        {

        }

        [JsonIgnore, IgnoreOnUpdate]
        public virtual int store_id { get; set; } = 0;

        public virtual bool is_delete { get; set; } = false;

        /// <summary>
        /// Properties come from the argument's runtime type, so this must be that type or a
        /// subclass; null values are skipped, keeping current ones.
        /// </summary>
        public void InitInhertedProperties(object baseClassInstance)
        {
            if (baseClassInstance != null)
            {
                PropertyInfo[] props = baseClassInstance.GetType().GetProperties();

                foreach (var prop in props)
                {
                    if (prop != null)
                    {
                        object propValue = prop.GetValue(baseClassInstance, null);
                        if (propValue != null)
                        {
                            prop.SetValue(this, propValue, null);
                        }
                    }
                }
            }
        }

    }
}
