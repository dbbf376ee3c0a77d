/*
 * Reads, saves and deletes attributes, and works out which attributes and attribute items each
 * parent item's variants use. Reading turns each entity into a model and loads its non-deleted
 * items through AttributeItemService, so every model that is read comes with its items. Save
 * writes the attribute through the repository first and its items second. Assign takes an
 * attribute list that has already been read, fills names and aliases into every variant definition
 * of PARENT items, and gives each such item a deduplicated list of attribute copies that hold only
 * the items its variants use.
 */
namespace Selroro.Server.Service.Implementation.Product;

public class AttributeService
{
    private readonly Persistence.Implementation.AttributeRepo _attributeRepo;
    private readonly AttributeItemService _attributeItemService;
    public AttributeService(   Persistence.Implementation.AttributeRepo attributeRepo
                            , AttributeItemService attributeItemService
    )
    {
        this._attributeRepo=attributeRepo;
        this._attributeItemService=attributeItemService;
    }
    public void Assign(List<Domain.Models.ItemModel> list_item, List<Domain.Models.AttributeModel> list_attribute)
    {
        if(list_item==null)return;
        if(list_attribute==null)return;

        // Only PARENT items are processed. Items of other types keep their attribute list as it
        // is.
        foreach (Domain.Models.ItemModel item in list_item.Where(x=>x.type== Domain.Types.ItemType.PARENT) )
        {
            List<Domain.Models.AttributeModel> list_attributemodel = new List<Domain.Models.AttributeModel>();
            // Definitions from all of the item's variants are flattened into one sequence, so an
            // attribute that several variants use ends up as a single entry.
            foreach (Domain.Models.VariantDefinitionModel def in item.variant.SelectMany(x=>x.variant_definition) )
            {
                // First throws when no attribute matches def.attribute_id, and the same holds for
                // the item lookup below. list_attribute must therefore contain every referenced
                // attribute, each with its attribute_item list loaded, as Read provides.
                Domain.Models.AttributeModel attr = list_attribute.First(x=>x.id==def.attribute_id);
                def.attribute_name= attr?.name;
                def.attribute_alias = attr?.alias;

                Domain.Models.AttributeItemModel attr_item =  attr?.attribute_item.First(x=>x.id==def.attribute_item_id);
                def.attribute_item_name=attr_item?.name;
                def.attribute_item_alias= attr_item?.alias;

                // Example: definitions (color, red), (color, blue) and (size, L) give two entries,
                // color holding red and blue and size holding L. A repeated (color, red) adds
                // nothing.
                if(list_attributemodel.Count==0)
                {
                    // The copy gets a fresh attribute_item list, so adding the used items never
                    // touches attr.attribute_item on the shared input list.
                    Domain.Models.AttributeModel attrmod  = new Domain.Models.AttributeModel(attr);
                    attrmod.attribute_item = new List<Domain.Models.AttributeItemModel>();
                    attrmod.attribute_item.Add(attr_item);
                    list_attributemodel.Add(attrmod);
                }
                else
                {
                    if(list_attributemodel.Any(x=>x.id==attr?.id))
                    {
                        Domain.Models.AttributeModel ex_attr = list_attributemodel.First(x=>x.id==attr?.id);
                        if(!ex_attr.attribute_item.Any(x=>x.id==attr_item?.id))
                        {
                            ex_attr.attribute_item.Add(attr_item);
                        }
                    }
                    else
                    {
                        Domain.Models.AttributeModel attrmod  = new Domain.Models.AttributeModel (attr);
                        attrmod.attribute_item = new List<Domain.Models.AttributeItemModel>();
                        attrmod.attribute_item.Add(attr_item);
                        list_attributemodel.Add(attrmod);
                    }
                }

            }
            // This replaces whatever attribute list the item had. An item with no definitions ends
            // up with an empty list.
            item.attribute = list_attributemodel;
        }
        
    }
    public Domain.Models.AttributeModels Read()
    {
        Domain.Models.AttributeModels m = new Domain.Models.AttributeModels();
                m.attribute=this.Read(false,false);

        return m;
    }
    public Domain.Models.AttributeModel Read(int id)
    {
        Domain.Entities.AttributeEntity e = this._attributeRepo.Read(id);
        Domain.Models.AttributeModel m = this.Reader(e);

        return m;
    }

    public List<Domain.Models.AttributeModel> Read(bool all=false,bool is_delete=false)
    {
        List<Domain.Entities.AttributeEntity> list_e = this._attributeRepo.Read(is_delete);
        List<Domain.Models.AttributeModel> list_m = this.Reader(list_e);

        return list_m;
    }


    private Selroro.Server.Domain.Models.AttributeModel Reader(Selroro.Server.Domain.Entities.AttributeEntity e)
    {
        Selroro.Server.Domain.Models.AttributeModel m = new Selroro.Server.Domain.Models.AttributeModel();

        m.InitInhertedProperties(e);

        // Each attribute triggers its own item query, so reading N attributes costs one list read
        // plus N item reads.
        m.attribute_item = this._attributeItemService.Read(m);
        
        return m;
    }

    private List<Selroro.Server.Domain.Models.AttributeModel> Reader(IEnumerable<Domain.Entities.AttributeEntity> list_e)
    {
        List<Selroro.Server.Domain.Models.AttributeModel> list_m = new List<Domain.Models.AttributeModel>();
        foreach (Domain.Entities.AttributeEntity e in list_e)
    	{
    		list_m.Add(this.Reader(e));
    	}

        return list_m;

    }


    /// <summary>
    /// Create and Update both delegate to Save and return the same instance they were given.
    /// </summary>
    public Domain.Models.AttributeModel Create(Domain.Models.AttributeModel m)
    {
        this.Save(m);

        return m;
    }

    public Domain.Models.AttributeModel Update(Domain.Models.AttributeModel m)
    {
        this.Save(m);

        return m;
    }

    public void Save(Domain.Models.AttributeModel m)
    {
        // The attribute is saved before its items. AttributeItemService.Save copies m.id into each
        // item, so the items carry whatever id m holds after this call.
        this._attributeRepo.Save(m);
        this._attributeItemService.Save(m);
    }

    public void Delete(int id)
    {
        this._attributeRepo.Delete(id,false);
    }

    public void Delete(Domain.Models.ItemModel item)
    {
        // Only the attributes attached to this item model are deleted, and a null list does
        // nothing.
        if(item.attribute==null)return;

        foreach (Domain.Models.AttributeModel m in item.attribute)
    	{
    		this.Delete(m.id);
    	}
    }


    public void Repair(Selroro.Server.Domain.Models.AttributeModel m)
    {
        // Both timestamps are set to the same moment whether or not m is new.
        // AttributeItemService.Repiar, by contrast, stamps only items whose id is 0.
        m.datetime_create=m.datetime_update=DateTime.Now;
    }
}
