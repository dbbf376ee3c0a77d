/*
 * REGISTER is 0 and the default value, and UPDATE is 1.
 */
namespace Selroro.Server.Domain.Types
{
    public enum ControlAction
    {
        REGISTER,
        UPDATE
    }
}
