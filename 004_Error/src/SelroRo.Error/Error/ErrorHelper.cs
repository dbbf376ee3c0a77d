/*
 * Wraps an ErrorCode in a new ErrorModel whose message is the code's enum name.
 */
using Selroro.Enum;

namespace Selroro.Error
{
    public static class ErrorHelper
    {
        public static ErrorModel Select(ErrorCode code)
        {
            // The exception property is left null.
            return new ErrorModel() { code = code, msg = code.ToString() };
        }
    }
}
