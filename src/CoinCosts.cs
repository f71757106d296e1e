/*
 * Adds configurable Coins costs to item crafting and upgrade recipes. Recipes reaching the
 * crafting list or ObjectDB registration get a Coins requirement, which is either reused if
 * present or appended with a zero base amount, and each such requirement is remembered with its
 * recipe. A Harmony postfix on the requirement's amount then adds the cost for the requested
 * quality, taken from per-category comma-separated config lists. Initialize must run first to
 * parse those lists and hook config events. Later changes re-parse the list and set a flag that
 * Update turns into a crafting panel refresh.
 */
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Managers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace FurtherUpgrades
{
    internal static class CoinCosts
    {
        /// <summary>
        /// Weak keys let requirements be collected along with their recipes, and the value tells
        /// GetCost which recipe, and so which category, a requirement charges for.
        /// </summary>
        private static readonly ConditionalWeakTable<Piece.Requirement, Recipe> trackedRequirements =
            new ConditionalWeakTable<Piece.Requirement, Recipe>();
        /// <summary>
        /// Parsed cost arrays per config entry. Null means the entry is blank, which makes GetCost
        /// fall back to the global list.
        /// </summary>
        private static readonly Dictionary<ConfigEntry<string>, int[]> costs = new Dictionary<ConfigEntry<string>, int[]>();
        /// <summary>
        /// Set by config changes and cleared by Update only once the crafting UI can actually be
        /// redrawn.
        /// </summary>
        private static bool refreshPending;

        [HarmonyPatch(typeof(Piece.Requirement), nameof(Piece.Requirement.GetAmount))]
        private static class GetAmountPatch
        {
            /// <summary>
            /// Runs after other postfixes, so the coins are added to the final amount they produce.
            /// </summary>
            [HarmonyPriority(Priority.Last)]
            private static void Postfix(Piece.Requirement __instance, int qualityLevel, ref int __result)
            {
                if (trackedRequirements.TryGetValue(__instance, out Recipe recipe))
                {
                    // Summing in long and clamping keeps a large config value from wrapping to a
                    // negative amount.
                    __result = (int)Math.Min(int.MaxValue, (long)__result + GetCost(recipe, qualityLevel));
                }
            }
        }

        [HarmonyPatch(typeof(InventoryGui), "UpdateRecipeList")]
        private static class UpdateRecipeListPatch
        {
            private static void Prefix(List<Recipe> recipes)
            {
                // Registering before each list rebuild catches recipes added after ObjectDB
                // registration. Repeats find the existing coin requirement, so nothing is appended
                // twice.
                RegisterRecipes(recipes);
            }
        }

        public static void Initialize()
        {
            foreach (ConfigEntry<string> entry in new[]
            {
                Configs.ArmorCoinCosts,
                Configs.GlobalCoinCosts,
                Configs.ShieldCoinCosts,
                Configs.ToolCoinCosts,
                Configs.WeaponCoinCosts
            })
            {
                // Seeds the key so that if the first parse fails the entry holds null rather than
                // being missing.
                costs[entry] = null;
                LoadCosts(entry);
                entry.SettingChanged += OnCostsChanged;
            }

            _ = ItemManager.Instance;
            ItemManager.OnItemsRegistered += RegisterRecipes;
            Configs.EnableCoinCosts.SettingChanged += OnEnabledChanged;
        }

        public static void Shutdown()
        {
            ItemManager.OnItemsRegistered -= RegisterRecipes;
            Configs.EnableCoinCosts.SettingChanged -= OnEnabledChanged;
            foreach (ConfigEntry<string> entry in costs.Keys)
            {
                entry.SettingChanged -= OnCostsChanged;
            }
            costs.Clear();
        }

        public static void Update()
        {
            // If the GUI is hidden or no player exists, the flag stays set and the refresh happens
            // on a later call.
            if (refreshPending && InventoryGui.instance != null && Player.m_localPlayer != null && InventoryGui.IsVisible())
            {
                refreshPending = false;
                InventoryGui.instance.UpdateCraftingPanel(false);
            }
        }

        private static void OnEnabledChanged(object sender, EventArgs args)
        {
            refreshPending = true;
        }

        private static void OnCostsChanged(object sender, EventArgs args)
        {
            LoadCosts((ConfigEntry<string>)sender);
            refreshPending = true;
        }

        private static void LoadCosts(ConfigEntry<string> entry)
        {
            if (string.IsNullOrWhiteSpace(entry.Value))
            {
                costs[entry] = null;
                return;
            }

            string[] values = entry.Value.Split(',');
            int[] parsed = new int[values.Length];
            for (int i = 0; i < values.Length; ++i)
            {
                // NumberStyles.None accepts digits only, so signs and empty items such as in
                // "5,,10" fail. Trimming first still allows spaces after commas.
                if (!int.TryParse(values[i].Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out parsed[i]))
                {
                    Jotunn.Logger.LogWarning(entry.Definition.Key + " must contain comma-separated nonnegative " +
                        "integers. Keeping the previous valid costs.");
                    // Returning here discards the partly filled array and leaves the previous
                    // entry in costs untouched.
                    return;
                }
            }

            costs[entry] = parsed;
        }

        private static void RegisterRecipes()
        {
            if (ObjectDB.instance != null)
            {
                RegisterRecipes(ObjectDB.instance.m_recipes);
            }
        }

        private static void RegisterRecipes(List<Recipe> recipes)
        {
            if (ObjectDB.instance == null || recipes == null)
            {
                return;
            }

            GameObject coinsObj = ObjectDB.instance.GetItemPrefab("Coins");
            ItemDrop coins = coinsObj != null ? coinsObj.GetComponent<ItemDrop>() : null;
            if (coins == null)
            {
                return;
            }

            foreach (Recipe recipe in recipes)
            {
                // One-ingredient recipes are skipped, consistent with GetCost charging nothing for
                // them.
                if (recipe == null || recipe.m_item == null || recipe.m_resources == null || recipe.m_requireOnlyOneIngredient)
                {
                    continue;
                }

                RegisterRequirement(recipe, coins, false);
                // The upgrader-side coin requirement is added only when the recipe already has
                // upgrader resources.
                if (recipe.m_resources.Any(x => x.m_upgraderResource))
                {
                    RegisterRequirement(recipe, coins, true);
                }
            }
        }

        private static void RegisterRequirement(Recipe recipe, ItemDrop coins, bool upgraderResource)
        {
            // Matches by shared item name, so an existing coin cost is reused and the config cost
            // is added on top of its amount.
            Piece.Requirement requirement = recipe.m_resources.FirstOrDefault(x => x.m_upgraderResource == upgraderResource
                && x.m_resItem != null && x.m_resItem.m_itemData.m_shared.m_name == coins.m_itemData.m_shared.m_name);
            if (requirement == null)
            {
                // Zero base amounts make the whole charge come from the GetAmount postfix.
                requirement = new Piece.Requirement
                {
                    m_resItem = coins,
                    m_amount = 0,
                    m_amountPerLevel = 0,
                    m_recover = false,
                    m_upgraderResource = upgraderResource
                };
                recipe.m_resources = recipe.m_resources.Concat(new[] { requirement }).ToArray();
            }

            // ConditionalWeakTable.Add throws on an existing key, so repeated registration checks
            // first.
            if (!trackedRequirements.TryGetValue(requirement, out _))
            {
                trackedRequirements.Add(requirement, recipe);
            }
        }

        private static ConfigEntry<string> GetCategory(Recipe recipe)
        {
            ItemDrop.ItemData.SharedData item = recipe.m_item.m_itemData.m_shared;
            // Checked before the type switch, so a pickaxe-skill item counts as a tool whatever
            // its item type.
            if (item.m_skillType == Skills.SkillType.Pickaxes || item.m_itemType == ItemDrop.ItemData.ItemType.Tool)
            {
                return Configs.ToolCoinCosts;
            }

            switch (item.m_itemType)
            {
                case ItemDrop.ItemData.ItemType.Helmet:
                case ItemDrop.ItemData.ItemType.Chest:
                case ItemDrop.ItemData.ItemType.Legs:
                case ItemDrop.ItemData.ItemType.Shoulder:
                    return Configs.ArmorCoinCosts;
                case ItemDrop.ItemData.ItemType.Shield:
                    return Configs.ShieldCoinCosts;
                case ItemDrop.ItemData.ItemType.OneHandedWeapon:
                case ItemDrop.ItemData.ItemType.Bow:
                case ItemDrop.ItemData.ItemType.TwoHandedWeapon:
                case ItemDrop.ItemData.ItemType.Torch:
                case ItemDrop.ItemData.ItemType.TwoHandedWeaponLeft:
                    return Configs.WeaponCoinCosts;
                default:
                    return Configs.GlobalCoinCosts;
            }
        }

        private static int GetCost(Recipe recipe, int qualityLevel)
        {
            // Quality levels of 1 or below always cost nothing, as does everything while the
            // feature is disabled.
            if (!Configs.EnableCoinCosts.Value || qualityLevel <= 1 || recipe == null || recipe.m_item == null ||
                recipe.m_requireOnlyOneIngredient)
            {
                return 0;
            }

            // A blank category list falls back to the global list. If that is blank too, the cost
            // is 0.
            int[] values = costs[GetCategory(recipe)] ?? costs[Configs.GlobalCoinCosts];
            // Index 0 is quality 2 and the last value repeats. With "10,20,30", quality 2 costs
            // 10, and quality 5 uses index min(3,2) and costs 30.
            return values != null ? values[Math.Min(qualityLevel - 2, values.Length - 1)] : 0;
        }
    }
}
