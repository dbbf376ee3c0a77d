/*
 * Holds one customer delivery address with its contact name and phone, postcode, two address
 * lines, instruction text, and deleted and default flags. The only constructor copies every field
 * from another instance, so a new object always starts as a duplicate of an existing one.
 */
namespace Selroro.Server.Service.Model.Delivery
{
    public class DeliveryAddressModel
    {
        private int _id;
        private int _customer_id;
        private string _name;
        private string _phone_no;
        private string _postcode;
        private string _address_1;
        private string _address_2;
        private string _delivery_instruction;
        private bool _is_delete;
        private bool _is_default;

        public int id { get => _id; set => _id = value; }
        public int customer_id { get => _customer_id; set => _customer_id = value; }
        public string name { get => _name; set => _name = value; }
        public string phone_no { get => _phone_no; set => _phone_no = value; }
        public string postcode { get => _postcode; set => _postcode = value; }
        public string address_1 { get => _address_1; set => _address_1 = value; }
        public string address_2 { get => _address_2; set => _address_2 = value; }
        public string delivery_instruction { get => _delivery_instruction; set => _delivery_instruction = value; }
        public bool is_delete { get => _is_delete; set => _is_delete = value; }
        public bool is_default { get => _is_default; set => _is_default = value; }

        /// <summary>
        /// Copies all ten fields one by one. Each is an int, bool or string, so later changes to
        /// the copy's properties leave m untouched. A null m throws NullReferenceException on the
        /// first read.
        /// </summary>
        public DeliveryAddressModel(DeliveryAddressModel m)
        {
            this.id = m.id;
            this.customer_id = m.customer_id;
            this.name = m.name;
            this.phone_no = m.phone_no;
            this.postcode = m.postcode;
            this.address_1 = m.address_1;
            this.address_2 = m.address_2;
            this.delivery_instruction = m.delivery_instruction;
            this.is_delete = m.is_delete;
            this.is_default = m.is_default;
        }
    }
}
