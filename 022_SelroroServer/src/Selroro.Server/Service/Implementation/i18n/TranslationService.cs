using System.Collections.Generic;
using Selroro.Server.Domain.Enum.State;
using Selroro.Server.Infrastructure;

namespace Selroro.Server.Service.Implementation.i18n
{
    /// <summary>
    /// Texts the slips print, in the kitchen slip's language (else the shop's language; "en" or "cn").
    /// A state is looked up by its name as ToString gives it (Void and Paid are other states' values).
    /// </summary>
    public static class TranslationService
    {
        private static readonly Dictionary<string, Dictionary<string, string>> Texts = new Dictionary<string, Dictionary<string, string>>
        {
            ["en"] = new Dictionary<string, string>
            {
                ["dine_in"] = "DINE IN",
                ["take_away"] = "TAKE AWAY",
                [ObjectState.Void.ToString()] = "VOID",
                [ObjectState.Paid.ToString()] = "PAID"
            },
            ["cn"] = new Dictionary<string, string>
            {
                ["dine_in"] = "堂食",
                ["take_away"] = "外带",
                [ObjectState.Void.ToString()] = "取消",
                [ObjectState.Paid.ToString()] = "已付"
            }
        };

        private static Dictionary<string, string> _texts = Texts["en"];

        public static void Init()
        {
            var language = AppDb.config?.kitchen_slip_language;
            if (string.IsNullOrEmpty(language))
            {
                language = AppDb.config?.Language;
            }

            _texts = language != null && Texts.TryGetValue(language, out var texts) ? texts : Texts["en"];
        }

        /// <summary>The text of the key; the key itself where there is none.</summary>
        public static string Translate(string key)
        {
            return key != null && _texts.TryGetValue(key, out var text) ? text : key;
        }
    }
}
