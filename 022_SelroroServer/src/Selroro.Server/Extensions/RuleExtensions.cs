using Selroro.Server.Domain.Models;

namespace Selroro.Server.Extensions
{
    public static class RuleExtensions
    {
        /// <summary>
        /// The rule with the error set, to send back to the caller.
        /// </summary>
        public static Rule AddError(this Rule rule, string error)
        {
            rule.error = error;
            return rule;
        }
    }
}
