/*
 * Adds nothing to QueryTransactionRequest and keeps its exact shape and behaviour.
 */
namespace PeldeVel.RequestModel
{
    public class VoidRequest : QueryTransactionRequest
    {
    }
}
