/*
 * Sets the shop and kitchen slip languages in AppDb.config and checks the texts TranslationService
 * gives after each Init.
 */
using Selroro.Server.Domain.Models;
using Selroro.Server.Infrastructure;
using Selroro.Server.Service.Implementation.i18n;
using Xunit;

namespace Selroro.Tests.Infrastructure
{
    /// <summary>The kitchen slip's texts in the language the settings choose.</summary>
    [Collection("AppDb")]
    public class TranslationServiceTests
    {
        [Fact]
        public void Texts_come_in_the_kitchen_slip_language_else_the_shop_language_and_an_unknown_key_stays()
        {
            AppDb.config = new ConfigModel { Language = "en", kitchen_slip_language = "cn" };
            // Init has to follow each config change, because Translate uses the language loaded at
            // that point. Here kitchen_slip_language wins over Language.
            TranslationService.Init();
            Assert.Equal("堂食", TranslationService.Translate("dine_in"));
            Assert.Equal("已付", TranslationService.Translate(Selroro.Server.Domain.Enum.State.ObjectState.Paid.ToString()));
            // A key with no text comes back as the key itself.
            Assert.Equal("no_such_text", TranslationService.Translate("no_such_text"));

            AppDb.config = new ConfigModel { Language = "en" };
            TranslationService.Init();
            // Without a kitchen slip language, Language "en" decides the text.
            Assert.Equal("TAKE AWAY", TranslationService.Translate("take_away"));

            AppDb.config = new ConfigModel { Language = "fr" };
            TranslationService.Init();
            Assert.Equal("VOID", TranslationService.Translate(Selroro.Server.Domain.Enum.State.ObjectState.Void.ToString()));
        }
    }
}
