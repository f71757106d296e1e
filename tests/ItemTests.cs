/*
 * Checks how the plugin sets item max quality by category, by a custom list, and by a list of
 * ignored items. Both lists are rejected as a whole if any entry is malformed, and the error is
 * logged. Spawning an item changes its max quality if ObjectDB exists, or else on a later frame.
 * Material costs per level are scaled once.
 */
using UnityEngine;
using Xunit;
using ItemType = ItemDrop.ItemData.ItemType;
using SkillType = Skills.SkillType;

namespace Tests
{
    public class ItemTests
    {
        /// <summary>
        /// Each category is recognised by its item type together with its skill, so Bows and
        /// Crossbows share a type and differ only by skill.
        /// </summary>
        [Theory]
        [InlineData("Armor Chests", ItemType.Chest, SkillType.None)]
        [InlineData("Armor Helmets", ItemType.Helmet, SkillType.None)]
        [InlineData("Armor Legs", ItemType.Legs, SkillType.None)]
        [InlineData("Armor Shoulders", ItemType.Shoulder, SkillType.None)]
        [InlineData("Axes", ItemType.TwoHandedWeaponLeft, SkillType.Axes)]
        [InlineData("Bows", ItemType.Bow, SkillType.Bows)]
        [InlineData("Clubs", ItemType.OneHandedWeapon, SkillType.Clubs)]
        [InlineData("Crossbows", ItemType.Bow, SkillType.Crossbows)]
        [InlineData("Knives", ItemType.OneHandedWeapon, SkillType.Knives)]
        [InlineData("Pickaxes", ItemType.TwoHandedWeapon, SkillType.Pickaxes)]
        [InlineData("Polearms", ItemType.TwoHandedWeapon, SkillType.Polearms)]
        [InlineData("Shields", ItemType.Shield, SkillType.None)]
        [InlineData("Spears", ItemType.OneHandedWeapon, SkillType.Spears)]
        [InlineData("Staves Blood", ItemType.TwoHandedWeapon, SkillType.BloodMagic)]
        [InlineData("Staves Elemental", ItemType.TwoHandedWeapon, SkillType.ElementalMagic)]
        [InlineData("Swords", ItemType.OneHandedWeapon, SkillType.Swords)]
        [InlineData("Tools", ItemType.Tool, SkillType.None)]
        [InlineData("Unarmed", ItemType.Torch, SkillType.Unarmed)]
        public void EachItemLevelSettingSetsTheMaxQualityOfItsCategory(string setting, ItemType type, SkillType skill)
        {
            using Game game = new Game("[Item Levels]", setting + " = 11");
            Assert.Equal(11, game.SpawnNewItem(type, skill).m_itemData.m_shared.m_maxQuality);
        }

        [Fact]
        public void ItemLevelsKeepTheGameMaxAtZeroAndForItemsThatCannotBeUpgraded()
        {
            using Game game = new Game("[Item Levels]", "Swords = 10", "Shields = 0", "Tools = 9");
            Assert.Equal(10, game.MaxQuality("SwordIron"));
            // A setting of 0 leaves the game's max quality of 3 in place.
            Assert.Equal(3, game.MaxQuality("ShieldBlackmetal"));
            // The hammer has a max quality of 1 and cannot be upgraded, so Tools = 9 does not
            // raise it.
            Assert.Equal(1, game.MaxQuality("Hammer"));
        }

        [Fact]
        public void ItemThatWokeBeforeObjectDBIsChangedOnSlowUpdate()
        {
            using Game game = new Game();
            // With no ObjectDB instance, the item added and spawned next is left at the 4 it was
            // created with.
            ObjectDB.instance = null;
            ItemDrop item = game.SpawnNewItem(ItemType.OneHandedWeapon, SkillType.Swords);
            Assert.Equal(4, item.m_itemData.m_shared.m_maxQuality);

            ObjectDB.instance = game.Host.ObjectDB;
            // A single frame after ObjectDB returns is enough for the spawned item to pick up the
            // default sword level of 7.
            MonoBehaviour.RunFrame();

            Assert.Equal(7, item.m_itemData.m_shared.m_maxQuality);
        }

        [Fact]
        public void CustomItemListSetsMaxQualityByTokenOrPrefabName()
        {
            using Game game = new Game("[Item Levels]", "Custom Item List = $item_sword_iron:12, Hammer:2, Hammer:3");
            Assert.Equal(12, game.MaxQuality("SwordIron"));
            Assert.Equal(3, game.MaxQuality("Hammer"));
        }

        [Theory]
        [InlineData("Hammer:3,SwordIron")]
        [InlineData("Hammer:3,:5")]
        [InlineData("Hammer:3,SwordIron:x")]
        [InlineData("Hammer:3,SwordIron:0")]
        public void MalformedCustomItemListIsRejectedWhole(string list)
        {
            using Game game = new Game("[Item Levels]", "Custom Item List = " + list);
            Assert.Equal(1, game.MaxQuality("Hammer"));
            Assert.Contains("[Error] ", game.Log);
        }

        [Fact]
        public void IgnoredItemsKeepTheirLevelsAndMaterialCosts()
        {
            using Game game = new Game("[Item Levels]", "Ignore Item List = $item_sword_iron,Club");
            // SwordIron is ignored by its token and Club by its prefab name. Both keep their game
            // levels of 4 and their per-level costs.
            Assert.Equal(4, game.MaxQuality("SwordIron"));
            Assert.Equal(10, game.Amount("SwordIron", "Iron", 2));
            Assert.Equal(4, game.MaxQuality("Club"));
            Assert.Equal(0, game.Amount("Club", "Wood", 2));
            // An item that is not listed still gets the plugin's level.
            Assert.Equal(7, game.MaxQuality("PickaxeIron"));
        }

        [Fact]
        public void MalformedIgnoreItemListIsRejectedWhole()
        {
            using Game game = new Game("[Item Levels]", "Ignore Item List = $item_sword_iron,,Club");
            Assert.Equal(7, game.MaxQuality("SwordIron"));
            Assert.Contains("[Error] ", game.Log);
        }

        [Fact]
        public void MaterialsPerLevelAreScaledOnce()
        {
            using Game game = new Game("[Upgrade Costs]", "Materials Required Per Level (%) = 30");
            // At 30%, the sword's 10 iron per level becomes 3.
            Assert.Equal(3, game.Amount("SwordIron", "Iron", 2));
            Assert.Equal(1, game.Amount("SwordIron", "LeatherScraps", 2));
            // A cost that is 0 per level stays 0.
            Assert.Equal(0, game.Amount("SwordIron", "Wood", 2));
            Assert.Equal(1, game.Amount("ShieldBlackmetal", "FineWood", 2));
            // A recipe with no per-level costs: half of 6 at 30% is 0.9, raised to 1.
            Assert.Equal(1, game.Amount("Club", "Wood", 2));

            // Spawning the item again must not scale its costs a second time.
            game.Host.Spawn("SwordIron");

            Assert.Equal(3, game.Amount("SwordIron", "Iron", 2));
        }
    }
}
