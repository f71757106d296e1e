/*
 * Raises the maximum upgrade quality of items, trims the per-level material costs of their
 * recipes, and caps the crafting-station level that upgrades demand. Awake reads the
 * configuration, parses three comma-separated lists into static collections and then applies every
 * Harmony patch in the assembly. The lists are read from these static collections on every later
 * call and are never reloaded. Whenever an ItemDrop wakes or runs its slow update,
 * ApplyItemCustomChanges picks a max quality from the custom list or the per-category settings.
 * UpdateItemData then writes that value into the matching recipe, once per item name. The
 * station-level prefix takes over the level calculation whenever the recipe has a required station
 * for the asked quality.
 */
using BepInEx;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jotunn.Utils;
using UnityEngine;

namespace FurtherUpgrades
{
    /// <summary>
    /// Jotunn is a hard dependency, and NetworkCompatibility makes Jotunn require the mod on every
    /// connected peer, with versions compared up to the minor number.
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInDependency(Jotunn.Main.ModGuid)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
    internal class FurtherUpgrades : BaseUnityPlugin
    {
        /// <summary>
        /// The GUID also serves as the Harmony id used to patch in Awake and to unpatch in
        /// OnDestroy.
        /// </summary>
        public const string PluginGUID = "FurtherUpgrades";
        public const string PluginName = "FurtherUpgrades";
        public const string PluginVersion = "1.2.0";

        /// <summary>
        /// Maps a station key to the highest level that station will be asked for. A key matches a
        /// station when it is a prefix of the station's GameObject name or equals its m_name.
        /// LoadCustomStations fills it, and every stored value is above 0.
        /// </summary>
        public static readonly Dictionary<string, int> CustomStations = new Dictionary<string, int>();
        /// <summary>
        /// Maps an item's shared name or drop-prefab name to its max quality. A match here takes
        /// priority over every per-category setting.
        /// </summary>
        public static readonly Dictionary<string, int> CustomItems = new Dictionary<string, int>();
        /// <summary>
        /// Holds shared item names or drop-prefab names that ApplyItemCustomChanges skips entirely.
        /// The comparison is exact and case-sensitive.
        /// </summary>
        public static readonly List<string> IgnoredItems = new List<string>();

        /// <summary>
        /// Holds the shared names whose recipe has already been rescaled. Without it, each
        /// SlowUpdate call would shrink the per-level costs again.
        /// </summary>
        private static readonly List<string> modifiedItems = new List<string>();
        /// <summary>
        /// Stays null until the first station-level query, then caches whether either of the two
        /// mod ids had patches. This makes the detection and the possible unpatch run only once.
        /// </summary>
        private static bool? hasWarfareMod;
        /// <summary>
        /// Stays null if Awake fails before its patch step. The prefix also uses it to remove a
        /// postfix owned by another Harmony id.
        /// </summary>
        private static Harmony harmony;

        private void Awake()
        {
            // Config entries must exist before the three loaders read them, and the lists must be
            // filled before patching so the patches see complete data.
            Configs.SetupConfigs(Config);
            // CoinCosts is initialized here, advanced every frame in Update and shut down in
            // OnDestroy.
            CoinCosts.Initialize();
            LoadCustomStations();
            LoadCustomItemList();
            LoadIgnoreItemList();
            // Applies every [HarmonyPatch] class in this assembly, including the UpgradeModifiers
            // patches, under the plugin GUID.
            harmony = Harmony.CreateAndPatchAll(Assembly.GetExecutingAssembly(), PluginGUID);
        }

        private void Update()
        {
            CoinCosts.Update();
        }

        private void OnDestroy()
        {
            CoinCosts.Shutdown();
            harmony?.UnpatchSelf();
        }

        [HarmonyPatch(typeof(Recipe), nameof(Recipe.GetRequiredStationLevel))]
        public class Recipe_GetRequiredStationLevel_Patch
        {
            /// <summary>
            /// When the recipe has a required station for this quality, the prefix sets __result
            /// and returns false, so the original method never runs. With no station it returns
            /// true and the game's own method decides.
            /// </summary>
            public static bool Prefix(Recipe __instance, int quality, ref int __result)
            {
                if (!hasWarfareMod.HasValue)
                {
                    hasWarfareMod = Harmony.HasAnyPatches("Therzie.Warfare") || Harmony.HasAnyPatches("Therzie.WarfareFireAndIce");

                    if (hasWarfareMod.Value && Configs.EnableCompatibilityWithWarfareMods.Value)
                    {
                        // Postfixes still run after a prefix returns false. Removing this postfix
                        // keeps it from changing the level this prefix returns.
                        harmony.Unpatch(AccessTools.Method(typeof(Recipe), "GetRequiredStationLevel"), HarmonyPatchType.Postfix, "org.bepinex.helpers.ItemManager");

                        Jotunn.Logger.LogInfo("Unpatched method 'GetRequiredStationLevel' from 'org.bepinex.helpers.ItemManager' used by mods 'Therzie.Warfare' and 'Therzie.WarfareFireAndIce'.");
                    }
                }

                CraftingStation craftingStation = __instance.GetRequiredStation(quality);

                if (craftingStation != null)
                {
                    // The level rises by one for every divisor steps of quality and is offset by
                    // the recipe's minimum station level. For example, divisor 2, quality 5 and
                    // m_minStationLevel 3 give ceil(2.5) = 3 plus 2 = 5.
                    int level = Mathf.CeilToInt((float)quality / Configs.UpgradeRequiredLevelDivisor.Value) + (__instance.m_minStationLevel - 1);

                    // Built-in stations are matched by their localization token in m_name.
                    if (craftingStation.m_name == "$piece_workbench")
                    {
                        // A cap of 0 or less leaves the computed level uncapped; a cap of 4 turns
                        // a computed 5 into 4.
                        if (Configs.Workbench.Value > 0 && level > Configs.Workbench.Value)
                        {
                            __result = Configs.Workbench.Value;
                            return false;
                        }
                    }
                    else if (craftingStation.m_name == "$piece_forge")
                    {
                        if (Configs.Forge.Value > 0 && level > Configs.Forge.Value)
                        {
                            __result = Configs.Forge.Value;
                            return false;
                        }
                    }
                    else if (craftingStation.m_name == "$piece_blackforge")
                    {
                        if (Configs.BlackForge.Value > 0 && level > Configs.BlackForge.Value)
                        {
                            __result = Configs.BlackForge.Value;
                            return false;
                        }
                    }
                    else if (craftingStation.m_name == "$piece_magetable")
                    {
                        if (Configs.GaldrTable.Value > 0 && level > Configs.GaldrTable.Value)
                        {
                            __result = Configs.GaldrTable.Value;
                            return false;
                        }
                    }
                    else
                    {
                        // With no match, FirstOrDefault returns a default pair whose Key is null.
                        // When several keys match, whichever the dictionary enumerates first wins.
                        KeyValuePair<string, int> customStation = CustomStations.FirstOrDefault(x => craftingStation.gameObject.name.StartsWith(x.Key) || craftingStation.m_name == x.Key);

                        // No positive check is needed here, because LoadCustomStations rejects
                        // values of 0 or less.
                        if (customStation.Key != null && level > customStation.Value)
                        {
                            __result = customStation.Value;
                            return false;
                        }
                    }

                    // The uncapped level is still returned, so the game's formula is replaced for
                    // every recipe that has a station.
                    __result = level;
                    return false;
                }

                return true;
            }
        }

        [HarmonyPatch(typeof(ItemDrop), "Awake")]
        private static class ItemDrop_Awake_Patch
        {
            /// <summary>
            /// This also runs on each SlowUpdate. An item whose ObjectDB recipes are not ready at
            /// Awake therefore gets retried until UpdateItemData records it.
            /// </summary>
            private static void Postfix(ItemDrop __instance)
            {
                ApplyItemCustomChanges(__instance);
            }
        }

        [HarmonyPatch(typeof(ItemDrop), "SlowUpdate")]
        private static class ItemDrop_SlowUpdate_Patch
        {
            private static void Postfix(ItemDrop __instance)
            {
                ApplyItemCustomChanges(__instance);
            }
        }

        /// <summary>
        /// Loads entries in the form "name:level", separated by commas. Any bad entry clears every
        /// entry already loaded, so a config is taken whole or not at all. A repeated name keeps
        /// its last level.
        /// </summary>
        public static void LoadCustomStations()
        {
            if (!string.IsNullOrEmpty(Configs.CustomStations.Value))
            {
                string[] stations = Configs.CustomStations.Value.Split(',');

                foreach (string stationAndMaxLevel in stations)
                {
                    // Extra colon parts are ignored. For example, "forge2:3:9" parses with level
                    // 3.
                    string[] keyValue = stationAndMaxLevel.Trim().Split(':');

                    if (keyValue.Length < 2)
                    {
                        Jotunn.Logger.LogError("Custom Stations not in the expected format. Please see the documentation and adhere to the correct format.");
                        CustomStations.Clear();
                        return;
                    }

                    string stationName = keyValue[0].Trim();
                    // TryParse accepts a sign, so "-3" parses here and is then rejected by the
                    // level check.
                    bool success = int.TryParse(keyValue[1].Trim(), out int value);

                    if (stationName.Length == 0 || !success)
                    {
                        Jotunn.Logger.LogError("Custom Stations not in the expected format. Please see the documentation and adhere to the correct format.");
                        CustomStations.Clear();
                        return;
                    }

                    if (value <= 0)
                    {
                        Jotunn.Logger.LogError("Max Station Level cannot be equal or lower than 0.");
                        CustomStations.Clear();
                        return;
                    }

                    // The indexer overwrites an existing key, so a repeated name keeps its last
                    // level.
                    CustomStations[stationName] = value;
                }

                Jotunn.Logger.LogInfo("Custom Stations loaded successfully.");
            }
        }

        /// <summary>
        /// Uses the same "name:maxQuality" format and all-or-nothing rule as LoadCustomStations. A
        /// duplicate name keeps its last level here too.
        /// </summary>
        public static void LoadCustomItemList()
        {
            if (!string.IsNullOrEmpty(Configs.CustomItemList.Value))
            {
                string[] items = Configs.CustomItemList.Value.Split(',');

                foreach (string itemNameAndMaxQuality in items)
                {
                    string[] keyValue = itemNameAndMaxQuality.Trim().Split(':');

                    if (keyValue.Length < 2)
                    {
                        Jotunn.Logger.LogError("Custom Item List not in the expected format. Please see the documentation and adhere to the correct format.");
                        CustomItems.Clear();
                        return;
                    }

                    string itemName = keyValue[0].Trim();
                    bool success = int.TryParse(keyValue[1].Trim(), out int value);

                    if (itemName.Length == 0 || !success)
                    {
                        Jotunn.Logger.LogError("Custom Item List not in the expected format. Please see the documentation and adhere to the correct format.");
                        CustomItems.Clear();
                        return;
                    }

                    if (value <= 0)
                    {
                        Jotunn.Logger.LogError("Max Item Level cannot be equal or lower than 0.");
                        CustomItems.Clear();
                        return;
                    }

                    // Keys are later compared exactly and case-sensitively with item names and
                    // drop-prefab names.
                    CustomItems[itemName] = value;
                }

                Jotunn.Logger.LogInfo("Custom Item List loaded successfully.");
            }
        }

        /// <summary>
        /// Splits on commas with no further structure. An empty segment, as from a doubled or
        /// trailing comma, clears every name already added and stops. Each name is trimmed, and
        /// repeats are kept.
        /// </summary>
        public static void LoadIgnoreItemList()
        {
            if (!string.IsNullOrEmpty(Configs.IgnoreItemList.Value))
            {
                string[] items = Configs.IgnoreItemList.Value.Split(',');

                foreach (string item in items)
                {
                    if (string.IsNullOrEmpty(item))
                    {
                        Jotunn.Logger.LogError("Ignore Item List not in the expected format. Please see the documentation and adhere to the correct format.");
                        IgnoredItems.Clear();
                        return;
                    }

                    IgnoredItems.Add(item.Trim());
                }

                Jotunn.Logger.LogInfo("Ignore Item List loaded successfully.");
            }
        }

        /// <summary>
        /// Settles on at most one max quality per item, in priority order. An ignored name stops
        /// everything. Next comes a CustomItems entry by shared name, then one by drop-prefab name,
        /// then the first per-category setting that matches and is positive. If none applies, the
        /// item is left unchanged.
        /// </summary>
        private static void ApplyItemCustomChanges(ItemDrop item)
        {
            ItemDrop.ItemData.SharedData info = item.m_itemData.m_shared;

            if (IgnoredItems.Contains(info.m_name) || (item.m_itemData.m_dropPrefab != null && IgnoredItems.Contains(item.m_itemData.m_dropPrefab.name)))
            {
                return;
            }

            // This is an exact key lookup that yields null when the name is absent.
            string key = CustomItems.Keys.FirstOrDefault(x => x == info.m_name);

            if (key == null && item.m_itemData.m_dropPrefab != null)
            {
                key = CustomItems.Keys.FirstOrDefault(x => x == item.m_itemData.m_dropPrefab.name);
            }

            if (key == null)
            {
                // Category settings only reach items that can already be upgraded; a max quality
                // of 1 stays as it is. Custom entries apply whatever the current max quality.
                if (info.m_maxQuality > 1)
                {
                    // If a Bow-type item finds no positive Bows or Crossbows setting here, no
                    // later check matches it, so it is left unchanged.
                    if (info.m_itemType == ItemDrop.ItemData.ItemType.Bow)
                    {
                        if (info.m_skillType == Skills.SkillType.Bows && Configs.Bows.Value > 0)
                        {
                            UpdateItemData(item, Configs.Bows.Value);
                            return;
                        }
                        if (info.m_skillType == Skills.SkillType.Crossbows && Configs.Crossbows.Value > 0)
                        {
                            UpdateItemData(item, Configs.Crossbows.Value);
                            return;
                        }
                    }

                    // Among these weapon types, the skill type decides. The first positive setting
                    // returns, and a setting of 0 or less means no change.
                    if (info.m_itemType == ItemDrop.ItemData.ItemType.OneHandedWeapon
                        || info.m_itemType == ItemDrop.ItemData.ItemType.TwoHandedWeapon
                        || info.m_itemType == ItemDrop.ItemData.ItemType.TwoHandedWeaponLeft
                        || info.m_itemType == ItemDrop.ItemData.ItemType.Torch)
                    {
                        if (info.m_skillType == Skills.SkillType.Axes && Configs.Axes.Value > 0)
                        {
                            UpdateItemData(item, Configs.Axes.Value);
                            return;
                        }
                        if (info.m_skillType == Skills.SkillType.BloodMagic && Configs.StavesBlood.Value > 0)
                        {
                            UpdateItemData(item, Configs.StavesBlood.Value);
                            return;
                        }
                        if (info.m_skillType == Skills.SkillType.Bows && Configs.Bows.Value > 0)
                        {
                            UpdateItemData(item, Configs.Bows.Value);
                            return;
                        }
                        if (info.m_skillType == Skills.SkillType.Clubs && Configs.Clubs.Value > 0)
                        {
                            UpdateItemData(item, Configs.Clubs.Value);
                            return;
                        }
                        if (info.m_skillType == Skills.SkillType.Crossbows && Configs.Crossbows.Value > 0)
                        {
                            UpdateItemData(item, Configs.Crossbows.Value);
                            return;
                        }
                        if (info.m_skillType == Skills.SkillType.ElementalMagic && Configs.StavesElemental.Value > 0)
                        {
                            UpdateItemData(item, Configs.StavesElemental.Value);
                            return;
                        }
                        if (info.m_skillType == Skills.SkillType.Knives && Configs.Knives.Value > 0)
                        {
                            UpdateItemData(item, Configs.Knives.Value);
                            return;
                        }
                        if (info.m_skillType == Skills.SkillType.Pickaxes && Configs.Pickaxes.Value > 0)
                        {
                            UpdateItemData(item, Configs.Pickaxes.Value);
                            return;
                        }
                        if (info.m_skillType == Skills.SkillType.Polearms && Configs.Polearms.Value > 0)
                        {
                            UpdateItemData(item, Configs.Polearms.Value);
                            return;
                        }
                        if (info.m_skillType == Skills.SkillType.Spears && Configs.Spears.Value > 0)
                        {
                            UpdateItemData(item, Configs.Spears.Value);
                            return;
                        }
                        if (info.m_skillType == Skills.SkillType.Swords && Configs.Swords.Value > 0)
                        {
                            UpdateItemData(item, Configs.Swords.Value);
                            return;
                        }
                        if (info.m_skillType == Skills.SkillType.Unarmed && Configs.Unarmed.Value > 0)
                        {
                            UpdateItemData(item, Configs.Unarmed.Value);
                            return;
                        }
                    }

                    // Armor, shields and tools are chosen by item type alone, each gated by a
                    // setting above 0.
                    if (info.m_itemType == ItemDrop.ItemData.ItemType.Chest && Configs.ArmorChests.Value > 0)
                    {
                        UpdateItemData(item, Configs.ArmorChests.Value);
                        return;
                    }

                    if (info.m_itemType == ItemDrop.ItemData.ItemType.Helmet && Configs.ArmorHelmets.Value > 0)
                    {
                        UpdateItemData(item, Configs.ArmorHelmets.Value);
                        return;
                    }

                    if (info.m_itemType == ItemDrop.ItemData.ItemType.Legs && Configs.ArmorLegs.Value > 0)
                    {
                        UpdateItemData(item, Configs.ArmorLegs.Value);
                        return;
                    }

                    if (info.m_itemType == ItemDrop.ItemData.ItemType.Shield && Configs.Shields.Value > 0)
                    {
                        UpdateItemData(item, Configs.Shields.Value);
                        return;
                    }

                    if (info.m_itemType == ItemDrop.ItemData.ItemType.Shoulder && Configs.ArmorShoulders.Value > 0)
                    {
                        UpdateItemData(item, Configs.ArmorShoulders.Value);
                        return;
                    }

                    if (info.m_itemType == ItemDrop.ItemData.ItemType.Tool && Configs.Tools.Value > 0)
                    {
                        UpdateItemData(item, Configs.Tools.Value);
                        return;
                    }
                }
            }
            else
            {
                UpdateItemData(item, CustomItems[key]);
            }
        }

        /// <summary>
        /// Writes maxQuality to both the recipe's item prefab and this instance, then derives
        /// per-level material costs, once per shared name. If ObjectDB is missing, its recipe list
        /// is missing, or no recipe yields the item, nothing is recorded and a later call retries.
        /// </summary>
        private static void UpdateItemData(ItemDrop item, int maxQuality)
        {
            if (ObjectDB.instance != null && ObjectDB.instance.m_recipes != null && !modifiedItems.Contains(item.m_itemData.m_shared.m_name))
            {
                // Takes the first recipe whose output has the same shared name. The
                // null-conditional skips recipes with no m_item.
                Recipe recipe = ObjectDB.instance.m_recipes.FirstOrDefault(x => x.m_item?.m_itemData.m_shared.m_name == item.m_itemData.m_shared.m_name);

                if (recipe != null)
                {
                    // The chained assignment gives the recipe's item and this instance the same
                    // max quality.
                    recipe.m_item.m_itemData.m_shared.m_maxQuality = item.m_itemData.m_shared.m_maxQuality = maxQuality;
                    bool hasAmountPerLevel = false;

                    // Per-level costs above 1 are scaled by the percentage and floored, but never
                    // below 1. For example, 4 at 50% gives 2, and 3 at 25% gives max(0, 1) = 1. A
                    // cost of exactly 1 is kept but still counts.
                    foreach (Piece.Requirement resource in recipe.m_resources)
                    {
                        if (resource.m_amountPerLevel > 0)
                        {
                            if (resource.m_amountPerLevel > 1)
                            {
                                resource.m_amountPerLevel = Math.Max(Mathf.FloorToInt(resource.m_amountPerLevel * (Configs.MaterialsRequiredPerLevel.Value / 100f)), 1);
                            }

                            hasAmountPerLevel = true;
                        }
                    }

                    // Used only when no requirement had a per-level cost. Each base amount above 1
                    // gets a per-level cost of half that amount, scaled and floored to at least 1.
                    // For example, amount 10 at 100% gives 5, and amount 3 at 50% gives
                    // floor(0.75), raised to 1.
                    if (!hasAmountPerLevel)
                    {
                        foreach (Piece.Requirement resource in recipe.m_resources)
                        {
                            if (resource.m_amount > 1)
                            {
                                resource.m_amountPerLevel = Math.Max(Mathf.FloorToInt((resource.m_amount * 0.5f) * (Configs.MaterialsRequiredPerLevel.Value / 100f)), 1);
                            }
                        }
                    }

                    // Recorded only once a recipe is found, so the scaling above runs once per
                    // name.
                    modifiedItems.Add(item.m_itemData.m_shared.m_name);
                }
            }
        }
    }
}
