/*
 * Checks that the plugin writes every config section while keeping values already in the file, and
 * that its patches work until the plugin stops. Stopping removes the station cap and the coin
 * costs.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void PluginBindsItsConfigAndPatchesUntilDestroyed()
        {
            using Game game = new Game("[Station Requirements]", "Forge = 3", "[Upgrade Costs]", "Enable Coin Costs = true", "Global Coin Costs = 4");
            string file = File.ReadAllText(Game.ConfigFile);
            // The file is read after startup, so the sections were added by the plugin, and the
            // user's Forge = 3 survived.
            Assert.All(new[] { "[Compatibility]", "[Item Levels]", "[Station Requirements]", "[Upgrade Costs]", "[Upgrade Stats]", "Forge = 3" },
                x => Assert.Contains(x, file));
            Assert.Equal(7, game.MaxQuality("SwordIron"));
            // The forge cap of 3 holds the quality-4 requirement below the game's 5.
            Assert.Equal(3, game.StationLevel("SwordIron", 4));
            Assert.Equal(4, game.Amount("SwordIron", "Coins", 2));

            game.Host.StopPlugin();

            // With the plugin stopped, the uncapped game level and the coin-free cost return.
            Assert.Equal(5, game.StationLevel("SwordIron", 4));
            Assert.Equal(0, game.Amount("SwordIron", "Coins", 2));
        }
    }
}
