// Stand-in for ServiceStack's AutoQuery service interface (ServiceStack is not served): the type that
// the server's TagService declares a property of. It has no members because nothing calls any.
namespace ServiceStack
{
    public interface IAutoQueryDb
    {
    }
}
