/*
 * An attribute entity with its items and an error slot, plus a copy constructor for duplicating
 * attributes. A wrapper class holds a list of attributes.
 */
using System;
using System.Collections.Generic;
using Selroro.Server.Domain.Entities;
using Selroro.Interfaces;

namespace Selroro.Server.Domain.Models
{
    [Serializable]
    public class AttributeModel : AttributeEntity
    {
        public List<AttributeItemModel> attribute_item { get; set; }
        public ErrorModel error { get; set; }

        public AttributeModel(){}

        //This constructor is a copy constructor
        public AttributeModel(AttributeModel m)
        {
            id = m.id;
            name = m.name;
            alias = m.alias;
            datetime_create = m.datetime_create;
            datetime_update = m.datetime_update;
            is_delete = m.is_delete;

            List<AttributeItemModel> items = new List<AttributeItemModel>();
            // m.attribute_item must not be null, because foreach over a null list throws. Each
            // copied item is built by AttributeItemModel's copy constructor, which leaves its item
            // reference unset.
            foreach (AttributeItemModel item in m.attribute_item)
            {
                AttributeItemModel model = new AttributeItemModel(item);
                items.Add(model);
            }
            attribute_item = items;
        }//end of copy constructor
    }//end of AttributeModel

    public class AttributeModels
    {
        public List<AttributeModel> attribute { get; set; }
        public ErrorModel error { get; set; }
    }
}
