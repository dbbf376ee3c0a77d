/*
 * Reads, saves and deletes the items that belong to one attribute, turning repository entities
 * into models on the way out. Read fetches the attribute's items that are not marked deleted and
 * builds one model per entity. Save first calls Repiar on the attribute and then saves each item
 * in turn. Deleting an attribute's items walks its attribute_item list and deletes each item by
 * id.
 */
namespace Selroro.Server.Service.Implementation.Product;

public class AttributeItemService
{
    private readonly Persistence.Implementation.AttributeItemRepo _attributeItemRepo;
    public AttributeItemService(   Persistence.Implementation.AttributeItemRepo attributeItemRepo)
    {
        this._attributeItemRepo=attributeItemRepo;
    }

    public List<Selroro.Server.Domain.Models.AttributeItemModel> Read(Domain.Models.AttributeModel attr)
    {
        // Filters on the parent attribute's id and leaves out rows with is_delete set, so
        // soft-deleted items never reach the returned models.
        List<Domain.Entities.AttributeItemEntity> list_entity = this._attributeItemRepo.Select(e=>e.attribute_id==attr.id&&!e.is_delete );
        List<Domain.Models.AttributeItemModel> list_model = this.Reader(list_entity);

        return list_model;
    }

    private Selroro.Server.Domain.Models.AttributeItemModel Reader(Selroro.Server.Domain.Entities.AttributeItemEntity e)
    {
        Selroro.Server.Domain.Models.AttributeItemModel m = new Selroro.Server.Domain.Models.AttributeItemModel();

        m.InitInhertedProperties(e);

        return m;
    }

    private List<Selroro.Server.Domain.Models.AttributeItemModel> Reader(IEnumerable<Domain.Entities.AttributeItemEntity> list_e)
    {
        List<Selroro.Server.Domain.Models.AttributeItemModel> list_m = new List<Domain.Models.AttributeItemModel>();
        foreach (Domain.Entities.AttributeItemEntity e in list_e)
    	{
    		list_m.Add(this.Reader(e));
    	}

        return list_m;
    }

    public void Save(Domain.Models.AttributeModel attr)
    {
        // A null item list means nothing to save, and an empty list saves nothing either.
        if(attr.attribute_item==null)return;
        
        // Repiar runs first so that every item is written with attribute_id copied from attr.id.
        this.Repiar(attr);

        foreach (Domain.Models.AttributeItemModel m in attr.attribute_item)
    	{
    		this._attributeItemRepo.Save(m);;
    	}
    }



    public void Delete(Domain.Models.AttributeItemModel m)
    {
        this._attributeItemRepo.Delete(m.id,false);
    }

    public bool Exist(int id, bool all=false)
    {
        return this._attributeItemRepo.Exist(id,all);
    }

    public void Delete(Domain.Models.AttributeModel attr)
    {
        // A null list deletes nothing. Otherwise each listed item is deleted one at a time by its
        // id.
        if(attr.attribute_item==null)return;

        foreach (Domain.Models.AttributeItemModel m in attr.attribute_item)
    	{
    		this.Delete(m);
    	}
    }

    public void Repiar(Domain.Models.AttributeModel attr)
    {
       

        if(attr.attribute_item==null)return;

        foreach (Domain.Models.AttributeItemModel m in attr.attribute_item)
        {
            m.attribute_id=attr.id;
            // Only items with id 0, which are not stored yet, get timestamps, and both are set to
            // the same moment. Items that already have an id keep their existing timestamps.
            if(m.id==0)m.datetime_create=m.datetime_update= DateTime.Now;
        }
    }
}
