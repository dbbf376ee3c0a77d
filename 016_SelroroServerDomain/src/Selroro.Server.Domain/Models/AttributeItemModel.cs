using System;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    [Serializable]
    public class AttributeItemModel: AttributeItemEntity
    {
        public ItemEntity item { get; set; }

        public AttributeItemModel() {}

        //This constructor is a copy constructor
        public AttributeItemModel(AttributeItemModel m)
        {
            id = m.id;
            attribute_id = m.attribute_id;
            name = m.name;
            alias = m.alias;
            datetime_create = m.datetime_create;
            datetime_update = m.datetime_update;
            is_delete = m.is_delete;
        }//end of copy constructor
    }//class ends
}//namespace ends
