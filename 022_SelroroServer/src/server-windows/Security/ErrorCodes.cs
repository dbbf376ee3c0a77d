namespace Selroro.Server.Service.Implementation.Security;

/// <summary>Reasons DeviceAuth gives when it refuses a request.</summary>
public enum ErrorCodes
{
    POS0010, // no device id in the request
    POS0011, // device beyond the licence's device quota
    POS0015, // device not registered
    POS0016  // device refused by the licence audit
}
