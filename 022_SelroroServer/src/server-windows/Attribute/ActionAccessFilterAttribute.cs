using System.Linq;
using NJsonSchema;
using NSwag;
using NSwag.Generation.Processors;
using NSwag.Generation.Processors.Contexts;

namespace Selroro.Server.Attribute;

/// <summary>
/// The Development Swagger document: an action behind [Authentication] asks for the device id header that
/// DeviceAuth reads, so that it can be called from the Swagger page.
/// </summary>
public class ActionAccessFilterAttribute : System.Attribute, IOperationProcessor
{
    public bool Process(OperationProcessorContext context)
    {
        if (context.MethodInfo.GetCustomAttributes(true).Concat(context.ControllerType.GetCustomAttributes(true))
            .OfType<AuthenticationAttribute>().Any())
            context.OperationDescription.Operation.Parameters.Add(new OpenApiParameter
            {
                Name = "selroro-device-id",
                Kind = OpenApiParameterKind.Header,
                IsRequired = true,
                Type = JsonObjectType.String
            });
        return true;
    }
}
