/*
 * Checks rules from the helper and model classes without a backend or phone: the room checklist
 * chosen by room type and furnished flag, the report group of a room type, the password and phone
 * checks, prices read from server settings, and map distance. Each test calls the member directly
 * and asserts on what it returns.
 */
using System.Globalization;
using LorreLio.Helpers;
using LorreLio.Models;
using Xunit;

namespace LorreLio.Tests
{
    // The rules the jobs rest on: room checklists, report groups and the sign-up checks.
    public class RulesTests
    {
        [Fact]
        public void BasicRoomChecklistGrowsWithFurnishingAndIsANewListEachCall()
        {
            // Passing true gives the five-item list led by Ceiling, while false yields 75 items,
            // so true selects the much shorter list.
            var bare = InventoryFilters.GetFilter("Basic Room", true);
            Assert.Equal(5, bare.Count);
            Assert.Equal("Ceiling", bare[0]);
            Assert.Equal(75, InventoryFilters.GetFilter("Basic Room", false).Count);
            // Clearing the returned list must not shrink the next call's result, which shows each
            // call hands back its own list rather than one shared instance.
            bare.Clear();
            Assert.Equal(5, InventoryFilters.GetFilter("Basic Room", true).Count);
        }

        [Fact]
        public void UnknownOrMisspeltRoomTypesGetTheFallbackChecklist()
        {
            var fallback = InventoryFilters.GetFilter(null, true);
            Assert.Contains("Radiator", fallback);
            // Room type matching is case sensitive: lower-case kitchen gets the same list as null,
            // while Kitchen gets a list of its own.
            Assert.Equal(fallback, InventoryFilters.GetFilter("kitchen", true));
            Assert.NotEqual(fallback, InventoryFilters.GetFilter("Kitchen", true));
        }

        [Theory]
        [InlineData("Compliance", "Compliance")]
        [InlineData("Utility", "Utility")]
        [InlineData("Keys", "Key")]
        [InlineData("Bedroom", "Inventory")]
        [InlineData(null, "Inventory")]
        public void RoomTypesMapToTheirReportGroup(string room, string group)
        {
            // Keys maps to the singular Key, and any type not listed, null included, lands in
            // Inventory.
            Assert.Equal(group, InventoryFilters.GetGroupFromRoom(room));
        }

        [Fact]
        public void PasswordNeedsEightCharactersADigitAndAnUpperCaseLetter()
        {
            Assert.True(ValidationHelper.ValidPassword("Secret123"));
            // Each false case breaks exactly one rule: no upper-case letter, no digit, then fewer
            // than eight characters.
            Assert.False(ValidationHelper.ValidPassword("secret123"));
            Assert.False(ValidationHelper.ValidPassword("SecretABC"));
            Assert.False(ValidationHelper.ValidPassword("Sec12"));
        }

        [Fact]
        public void PricesFallBackToTheirDefaultsAndReadADecimalPointInAnyCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            // German formatting uses a comma as the decimal separator, so reading 0.10 as 0.1 here
            // proves the parse ignores the current culture; FlatFee has no setting and falls back
            // to 15.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // The finally puts the caller's culture back so later tests on the same thread are not
            // affected.
            try
            {
                var prices = new ConstantParameters { ServerSettings = new AppSettings { GlobalSettings = new[] { new Globalsetting { Key = "VolumeMultiplier", Value = "0.10" } } } };
                Assert.Equal((15.0, 0.1), (prices.FlatFee.Value, prices.VolumeMultiplier.Value));
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void APointIsNoDistanceFromItself()
        {
            // Equal coordinates must give exactly zero; the service is built with null, which this
            // call tolerates.
            Assert.Equal(0, new LorreLio.Service.MapService(null).Distance(0.08, 1, 0.08, 1));
        }

        [Fact]
        public void PhoneMustBeAUkNumber()
        {
            // Both the 07 form and the +44 form pass with spaces in them, while a short digit
            // string fails.
            Assert.True(ValidationHelper.ValidPhone("07700 900123"));
            Assert.True(ValidationHelper.ValidPhone("+44 7700 900123"));
            Assert.False(ValidationHelper.ValidPhone("12345"));
        }
    }
}
