/*
 * Requires every concrete model here to render itself as a JSON string.
 */
namespace PeldeVel.ResponseModel
{
    public abstract class BaseModel
    {
        public abstract string ToJson();
    }
}
