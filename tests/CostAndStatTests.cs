/*
 * Checks the plugin's coin costs and stat gains through a running game. Coin costs use the item's
 * category list, or the global list when the category has none. The last value of a list repeats
 * for higher levels. Changing a setting at runtime takes effect on the next lookup, and a list
 * that fails to parse keeps the last valid costs. Stat multipliers scale only what each level
 * adds.
 */
using System.Linq;
using FurtherUpgrades;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CostAndStatTests
    {
        [Fact]
        public void CoinCostsFollowTheCategoryElseGlobalWithTheLastValueRepeating()
        {
            using Game game = new Game("[Upgrade Costs]", "Enable Coin Costs = true", "Global Coin Costs = 5,10", "Armor Coin Costs = 7", "Tool Coin Costs = 2,3");
            // Quality 1 is the craft, not an upgrade, so it costs no coins.
            Assert.Equal(0, game.Amount("SwordIron", "Coins", 1));
            Assert.Equal(5, game.Amount("SwordIron", "Coins", 2));
            // Quality 6 is past the two listed values, so the last one, 10, repeats.
            Assert.Equal(10, game.Amount("SwordIron", "Coins", 6));
            // Only armor and tools have their own lists here, so shields fall back to the global
            // list.
            Assert.Equal(5, game.Amount("ShieldBlackmetal", "Coins", 2));
            Assert.Equal(7, game.Amount("ArmorMageChest", "Coins", 4));
            // For tools, quality 3 takes the second value of "2,3".
            Assert.Equal(3, game.Amount("PickaxeIron", "Coins", 3));
        }

        [Fact]
        public void CoinCostChangesKeepValidCostsAndRefreshTheOpenPanelOnTheNextFrame()
        {
            using Game game = new Game("[Upgrade Costs]", "Global Coin Costs = 5");
            // Coin costs start disabled, so the global list has no effect yet.
            Assert.Equal(0, game.Amount("SwordIron", "Coins", 2));
            ItemDrop wood = game.Host.ObjectDB.GetItemPrefab("Wood").GetComponent<ItemDrop>();
            // This recipe exists only in ObjectDB's list. It is not reached through Host.Recipe,
            // so it shows what the next frame's refresh does to recipes.
            Recipe upgraded = new Recipe { m_item = game.Host.Recipe("Club").m_item, m_resources = new[]
            {
                new Piece.Requirement { m_resItem = wood, m_amount = 1 },
                new Piece.Requirement { m_resItem = wood, m_amountPerLevel = 1, m_upgraderResource = true }
            } };
            Recipe anyOne = new Recipe { m_item = upgraded.m_item, m_requireOnlyOneIngredient = true };
            game.Host.ObjectDB.m_recipes.AddRange(new[] { upgraded, anyOne });

            Configs.EnableCoinCosts.Value = true;

            // Lookups on known recipes change at once, but the extra recipe keeps its two wood
            // entries until a frame runs.
            Assert.Equal(5, game.Amount("SwordIron", "Coins", 2));
            Assert.Equal(2, upgraded.m_resources.Length);
            MonoBehaviour.RunFrame();
            // After the frame, its two coin entries must keep the upgrader flags of the two
            // entries they follow: false, then true.
            Assert.Equal(new[] { false, true }, upgraded.m_resources.Where(x => x.m_resItem.gameObject.name == "Coins").Select(x => x.m_upgraderResource));
            // A recipe that needs only one ingredient is left with no resources at all.
            Assert.Empty(anyOne.m_resources);

            // "x" is not a number, so the whole list fails and the earlier 5 stays in force, with
            // a warning.
            Configs.GlobalCoinCosts.Value = "1,x";

            Assert.Equal(5, game.Amount("SwordIron", "Coins", 2));
            Assert.Contains("[Warning] Global Coin Costs", game.Log);
        }

        [Fact]
        public void UpgradeModifiersMultiplyOnlyTheGainsPerLevel()
        {
            using Game game = new Game("[Upgrade Stats]", "Enable Upgrade Modifiers = true", "Armor Upgrade Multiplier (%) = 200",
                "Damage Upgrade Multiplier (%) = 0", "Durability Upgrade Multiplier (%) = 150");
            ItemDrop.ItemData chest = game.Host.Recipe("ArmorMageChest").m_item.m_itemData;
            ItemDrop.ItemData sword = game.Host.Recipe("SwordIron").m_item.m_itemData;
            // Without modifiers, chest armor is 12 at quality 3, so it gains 2 per level. At 200%
            // each level adds 4: 8 + 2 × 4 = 16.
            Assert.Equal(8f, chest.GetArmor(1, 0f));
            Assert.Equal(16f, chest.GetArmor(3, 0f));
            // A 0% damage multiplier removes the gains, leaving 55 of the 67.
            Assert.Equal(55f, sword.GetDamage(3, 0f).GetTotalDamage());
            // From 300 unmodified at quality 3 and 350 at 150%, each level adds 50 to a base of
            // 200: 200 + 2 × 75 = 350.
            Assert.Equal(350f, sword.GetMaxDurability(3));

            // Switching modifiers off applies without restarting the game.
            Configs.EnableUpgradeModifiers.Value = false;

            Assert.Equal(12f, chest.GetArmor(3, 0f));
            Assert.Equal(67f, sword.GetDamage(3, 0f).GetTotalDamage());
            Assert.Equal(300f, sword.GetMaxDurability(3));
        }
    }
}
