/*
 * Checks what the first start leaves behind, namely the Privacy screen and the seeded drinks, and
 * that the country limits fall back to the English list.
 */
using System.Linq;
using Velbezo.Core;
using Velbezo.Core.Service;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Entity;
using Velbezo.Data.Enums;
using Xunit;

namespace Velbezo.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartOpensPrivacyAndSeedsTheDrinksOnce()
        {
            var app = TestApp.NewPhone().Start();

            Assert.IsType<PrivacyViewModel>(app.Host.Current);
            var database = app.Resolve<IDatabaseService>().Connection;
            var types = database.Table<AlcoholTypeEntity>().ToList();
            var alcohols = database.Table<AlcoholEntity>().ToList();
            // Exactly three alcohol types are seeded.
            Assert.Equal(new[] { AlcoholType.Beer, AlcoholType.StrongAlcohol, AlcoholType.Wine }, types.Select(t => t.AlcoholType).OrderBy(t => t));
            // Each seeded drink copies its icon and type from its type row and is not custom.
            Assert.All(alcohols, alcohol =>
            {
                var type = types.Single(t => t.Id == alcohol.AlcoholTypeId);
                Assert.Equal(type.Icon, alcohol.Icon);
                Assert.Equal(type.AlcoholType, alcohol.AlcoholType);
                Assert.False(alcohol.IsCustom);
            });
            Assert.Contains(alcohols, a => a.Name == "Vodka" && a.AlcoholContent == 40 && a.Icon == "ic_strong_alcohols");

            // A restart on the same data adds no drinks, so the seeding runs only once.
            app.Start();

            Assert.Equal(alcohols.Count, app.Resolve<IDatabaseService>().Connection.Table<AlcoholEntity>().Count());
        }

        [Fact]
        public void LimitsOfAnEmptyOrUnlistedLanguageFallBackToEnglishSortedByName()
        {
            // Only a fresh data folder is needed, since GetLimits is called without starting the
            // app.
            TestApp.NewPhone();
            SettingsService.DefaultLanguage = "en";
            var english = Common.GetLimits().Select(l => l.Name).ToList();

            SettingsService.DefaultLanguage = "de";
            var german = Common.GetLimits().Select(l => l.Name).ToList();
            // German and an unlisted code both give the English names, sorted by name.
            SettingsService.DefaultLanguage = "xx";
            var unlisted = Common.GetLimits().Select(l => l.Name).ToList();

            Assert.Contains("Poland (0.2)", english);
            Assert.Equal(english.OrderBy(n => n), english);
            Assert.Equal(english, german);
            Assert.Equal(english, unlisted);
        }
    }
}
