/*
 * Declares an empty marker interface with no members to implement.
 */
namespace Selroro.License.Core.Model
{
    public interface IModel
    {
    }
}
