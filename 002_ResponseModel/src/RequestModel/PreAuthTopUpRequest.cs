/*
 * Adds nothing to PreAuthCompletionRequest, so a top-up uses the completion's fields and checksum.
 */
namespace PeldeVel.RequestModel
{
    public class PreAuthTopUpRequest : PreAuthCompletionRequest
    {
    }
}
