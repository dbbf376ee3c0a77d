/*
 * Exposes item modifiers over HTTP through one ItemModifierService per controller instance: POST
 * passes the model to Update, PUT passes it to Create, and DELETE parses the id and removes that
 * modifier, each answering with a number instead of the model.
 */
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.Product.Item;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller
{
    public class ItemOptionController : AuthBaseController
    {
        private readonly ItemModifierService _modifier = new ItemModifierService();

        public ItemOptionController()
        {
        }

        public int Post(ItemModifierModel modifier)
        {
            if (_modifier.Update(modifier))
            {
                // Echoes the id already carried by the posted model once the service reports
                // success; 0 means the service returned false.
                return modifier.id;
            }
            return 0;
        }

        public int Put(ItemModifierModel modifier)
        { 
            if (_modifier.Create(modifier))
            {
                return modifier.id;
            }
            return 0;
        }

        public int Delete(string id)
        {
            // int.Parse throws on an empty or non-numeric id, so such a request fails before the
            // service is called.
            if (_modifier.Delete(int.Parse(id)))
            {
                return 1;
            }
            return 0;
        }
    }
}
