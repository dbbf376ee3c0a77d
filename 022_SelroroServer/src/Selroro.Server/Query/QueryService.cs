/*
 * Declares a ServiceStack service class that has no request handlers.
 */
using ServiceStack;

namespace Selroro.Server.Query;

public class QueryService: ServiceStack.Service
{    
}
