/*
 * Checks how required station levels are computed. A divisor slows how the level rises with
 * quality, and each station's cap then limits it. Custom caps are matched by prefab-name prefix or
 * by token. A malformed custom list is rejected as a whole. With the Warfare compatibility setting
 * on, another mod's postfix is removed.
 */
using HarmonyLib;
using Xunit;

namespace Tests
{
    public class StationTests
    {
        [Fact]
        public void StationLevelsFollowTheDivisorAndEachStationsCap()
        {
            using Game game = new Game("[Station Requirements]", "Upgrade Required Level Divisor = 2",
                "Workbench = 2", "Forge = 0", "Black Forge = 3", "Galdr Table = 4");
            // SwordIron's forge has a cap of 0 and is not capped. Ten more qualities add only 5
            // levels, going from 3 at quality 3 to 8 at quality 13.
            Assert.Equal(3, game.StationLevel("SwordIron", 3));
            Assert.Equal(8, game.StationLevel("SwordIron", 13));
            // Club uses the workbench, which is capped at 2.
            Assert.Equal(2, game.StationLevel("Club", 7));
            Assert.Equal(3, game.StationLevel("ShieldBlackmetal", 9));
            Assert.Equal(4, game.StationLevel("ArmorMageChest", 9));
        }

        [Fact]
        public void CustomStationsCapByPrefabNamePrefixOrToken()
        {
            using (Game game = new Game("[Station Requirements]", "Custom Stations = Fletcher:6,Fletcher:4"))
            {
                // "Fletcher" matches the station by prefix. The repeated entry overrides the
                // first, so the cap is 4 rather than 6.
                Assert.Equal(4, game.StationLevel("BowFineWood", 7));
            }
            using (Game game = new Game("[Station Requirements]", "Custom Stations = $piece_fletcher_tw:3"))
            {
                Assert.Equal(3, game.StationLevel("BowFineWood", 7));
            }
        }

        [Theory]
        [InlineData("FletcherTable_TW:3,Forge")]
        [InlineData("FletcherTable_TW:3,Forge:x")]
        [InlineData("FletcherTable_TW:3,Forge:-1")]
        public void MalformedCustomStationsAreRejectedWhole(string list)
        {
            using Game game = new Game("[Station Requirements]", "Custom Stations = " + list);
            // With the list rejected, the bow keeps its uncapped level of 8.
            Assert.Equal(8, game.StationLevel("BowFineWood", 7));
            Assert.Contains("[Error] ", game.Log);
        }

        [Fact]
        public void RecipeWithoutStationKeepsTheGameLevel()
        {
            using Game game = new Game("[Station Requirements]", "Upgrade Required Level Divisor = 2");
            // Without a station there is no level to scale, so quality 7 keeps the game's level of
            // 7.
            game.Host.Recipe("Club").m_craftingStation = null;
            Assert.Equal(7, game.StationLevel("Club", 7));
        }

        [Theory]
        [InlineData(true, true, 5)]
        [InlineData(true, false, 99)]
        [InlineData(false, true, 99)]
        public void WarfareHelperPostfixIsRemovedWhenWarfareIsLoadedAndCompatibilityIsOn(bool warfareLoaded, bool compatibility, int expected)
        {
            using Game game = new Game("[Compatibility]", "Enable Compatibility With Warfare Mods = " + compatibility);
            Harmony warfare = new Harmony("Therzie.Warfare");
            Harmony helper = new Harmony("org.bepinex.helpers.ItemManager");
            try
            {
                if (warfareLoaded)
                {
                    // Patching this empty method under Warfare's id is only so that id owns a
                    // patch and counts as loaded.
                    warfare.Patch(AccessTools.Method(typeof(StationTests), nameof(WarfareMethod)), postfix: new HarmonyMethod(typeof(StationTests), nameof(WarfareMethod)));
                }
                helper.Patch(AccessTools.Method(typeof(Recipe), nameof(Recipe.GetRequiredStationLevel)), postfix: new HarmonyMethod(typeof(StationTests), nameof(HelperPostfix)));

                // The first result is discarded, and the assertion uses the second call.
                game.StationLevel("BowFineWood", 7);

                Assert.Equal(expected, game.StationLevel("BowFineWood", 7));
            }
            finally
            {
                // Harmony patches live for the whole process, so they are removed even when an
                // assertion fails.
                warfare.UnpatchAll(warfare.Id);
                helper.UnpatchAll(helper.Id);
            }
        }

        private static void WarfareMethod()
        {
        }

        private static void HelperPostfix(ref int __result)
        {
            __result = 99;
        }
    }
}
