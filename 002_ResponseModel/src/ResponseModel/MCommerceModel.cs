/*
 * Adds an abstract settable Checksum that each concrete subclass must implement.
 */
namespace PeldeVel.ResponseModel
{
    public abstract class MCommerceModel : BaseModel
    {
        public abstract string Checksum { get; set; }
    }
}
