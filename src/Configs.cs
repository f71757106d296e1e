/*
 * Declares and binds the settings that control item upgrades: maximum levels per item category,
 * per-item overrides and exclusions, caps on the station level an upgrade requires, material and
 * coin costs, and multipliers for stat gains per level. SetupConfigs must run once with a
 * ConfigFile before any public entry field is read, because each field stays null until its Bind
 * call assigns it. Every key shown in the config file comes from GenerateConfigKey, which turns
 * the field name into spaced words. Renaming a field therefore renames its key, and values saved
 * under the old key are no longer picked up. Display hints come from the attribute objects and
 * SetOrder at the bottom, and the three long list settings use TextAreaDrawer for multi-line
 * editing.
 */
using BepInEx.Configuration;
using System.Linq;
using UnityEngine;


namespace FurtherUpgrades
{
    /// <summary>
    /// The settings are kept as static fields so any code can read the current Value. List settings
    /// are stored here as raw text only: this class neither splits nor validates them.
    /// </summary>
    public static class Configs
    {
        //Compatibility
        public static ConfigEntry<bool> EnableCompatibilityWithWarfareMods;

        //Item Levels
        public static ConfigEntry<int> ArmorChests;
        public static ConfigEntry<int> ArmorHelmets;
        public static ConfigEntry<int> ArmorLegs;
        public static ConfigEntry<int> ArmorShoulders;
        public static ConfigEntry<int> Axes;
        public static ConfigEntry<int> Bows;
        public static ConfigEntry<int> Clubs;
        public static ConfigEntry<int> Crossbows;
        public static ConfigEntry<int> Knives;
        public static ConfigEntry<int> Pickaxes;
        public static ConfigEntry<int> Polearms;
        public static ConfigEntry<int> Shields;
        public static ConfigEntry<int> Spears;
        public static ConfigEntry<int> StavesBlood;
        public static ConfigEntry<int> StavesElemental;
        public static ConfigEntry<int> Swords;
        public static ConfigEntry<int> Tools;
        public static ConfigEntry<int> Unarmed;
        /// <summary>
        /// Holds comma-separated token:level pairs as a single string. Nothing here checks the
        /// format, so bad entries pass the binding unchanged.
        /// </summary>
        public static ConfigEntry<string> CustomItemList;
        /// <summary>
        /// Holds a comma-separated token list as one raw string, with no per-token validation at
        /// bind time.
        /// </summary>
        public static ConfigEntry<string> IgnoreItemList;

        //Station Requirements
        public static ConfigEntry<int> UpgradeRequiredLevelDivisor;
        /// <summary>
        /// These station caps have no acceptable-value range, unlike the item levels, so any int
        /// saved in the file passes the binding, including negatives.
        /// </summary>
        public static ConfigEntry<int> BlackForge;
        public static ConfigEntry<int> Forge;
        public static ConfigEntry<int> GaldrTable;
        public static ConfigEntry<int> Workbench;
        /// <summary>
        /// Holds station_token:level pairs as raw text, in the same shape as CustomItemList.
        /// </summary>
        public static ConfigEntry<string> CustomStations;

        //Upgrade Costs
        public static ConfigEntry<int> MaterialsRequiredPerLevel;
        /// <summary>
        /// Turns on the coin lists that follow. The lists are still bound and editable while this
        /// is false.
        /// </summary>
        public static ConfigEntry<bool> EnableCoinCosts;
        /// <summary>
        /// Holds comma-separated coin amounts per upgrade step; the last amount applies to every
        /// later step, according to the shared description.
        /// </summary>
        public static ConfigEntry<string> GlobalCoinCosts;
        public static ConfigEntry<string> ArmorCoinCosts;
        public static ConfigEntry<string> ShieldCoinCosts;
        public static ConfigEntry<string> ToolCoinCosts;
        public static ConfigEntry<string> WeaponCoinCosts;

        //Upgrade Stats
        public static ConfigEntry<bool> EnableUpgradeModifiers;
        /// <summary>
        /// Holds percentages rather than factors: 100 keeps the normal gain per level.
        /// </summary>
        public static ConfigEntry<int> ArmorUpgradeMultiplier;
        public static ConfigEntry<int> DamageUpgradeMultiplier;
        public static ConfigEntry<int> DurabilityUpgradeMultiplier;

        /// <summary>
        /// Each Bind returns the value already saved under its section and key when one exists;
        /// otherwise it writes the default given here. The defaults therefore matter only for new
        /// or missing keys.
        /// </summary>
        public static void SetupConfigs(ConfigFile config)
        {
            // This is the only entry in the Compatibility section, and it defaults to on. It
            // receives the shared IsAdminOnly attributes object, not a new one.
            EnableCompatibilityWithWarfareMods = config.Bind("Compatibility", GenerateConfigKey(nameof(EnableCompatibilityWithWarfareMods)), true,
                new ConfigDescription("Enable compatibility with Warfare mods by replacing their changes to the station level requirements for item upgrades.\n" +
                "Disable this if you encounter compatibility issues.", null, IsAdminOnly));

            //Item Levels
            ArmorChests = config.Bind("Item Levels", GenerateConfigKey(nameof(ArmorChests)), 7,
                new ConfigDescription("Sets the maximum upgrade level for this item category.\nEnter 0 to leave the existing maximum levels unchanged.", new AcceptableValueRange<int>(0, 20), IsAdminOnly));
            // Every category entry uses the same range of 0 to 20. BepInEx clamps out-of-range
            // values, so a saved 25 is read as 20 and a saved -3 as 0.
            ArmorHelmets = config.Bind("Item Levels", GenerateConfigKey(nameof(ArmorHelmets)), 7,
                new ConfigDescription("Sets the maximum upgrade level for this item category.\nEnter 0 to leave the existing maximum levels unchanged.", new AcceptableValueRange<int>(0, 20), IsAdminOnly));
            ArmorLegs = config.Bind("Item Levels", GenerateConfigKey(nameof(ArmorLegs)), 7,
                new ConfigDescription("Sets the maximum upgrade level for this item category.\nEnter 0 to leave the existing maximum levels unchanged.", new AcceptableValueRange<int>(0, 20), IsAdminOnly));
            ArmorShoulders = config.Bind("Item Levels", GenerateConfigKey(nameof(ArmorShoulders)), 7,
                new ConfigDescription("Sets the maximum upgrade level for this item category.\nEnter 0 to leave the existing maximum levels unchanged.", new AcceptableValueRange<int>(0, 20), IsAdminOnly));
            Axes = config.Bind("Item Levels", GenerateConfigKey(nameof(Axes)), 7,
                new ConfigDescription("Sets the maximum upgrade level for this item category.\nEnter 0 to leave the existing maximum levels unchanged.", new AcceptableValueRange<int>(0, 20), IsAdminOnly));
            Bows = config.Bind("Item Levels", GenerateConfigKey(nameof(Bows)), 7,
                new ConfigDescription("Sets the maximum upgrade level for this item category.\nEnter 0 to leave the existing maximum levels unchanged.", new AcceptableValueRange<int>(0, 20), IsAdminOnly));
            Clubs = config.Bind("Item Levels", GenerateConfigKey(nameof(Clubs)), 7,
                new ConfigDescription("Sets the maximum upgrade level for this item category.\nEnter 0 to leave the existing maximum levels unchanged.", new AcceptableValueRange<int>(0, 20), IsAdminOnly));
            Crossbows = config.Bind("Item Levels", GenerateConfigKey(nameof(Crossbows)), 7,
                new ConfigDescription("Sets the maximum upgrade level for this item category.\nEnter 0 to leave the existing maximum levels unchanged.", new AcceptableValueRange<int>(0, 20), IsAdminOnly));
            Knives = config.Bind("Item Levels", GenerateConfigKey(nameof(Knives)), 7,
                new ConfigDescription("Sets the maximum upgrade level for this item category.\nEnter 0 to leave the existing maximum levels unchanged.", new AcceptableValueRange<int>(0, 20), IsAdminOnly));
            Pickaxes = config.Bind("Item Levels", GenerateConfigKey(nameof(Pickaxes)), 7,
                new ConfigDescription("Sets the maximum upgrade level for this item category.\nEnter 0 to leave the existing maximum levels unchanged.", new AcceptableValueRange<int>(0, 20), IsAdminOnly));
            Polearms = config.Bind("Item Levels", GenerateConfigKey(nameof(Polearms)), 7,
                new ConfigDescription("Sets the maximum upgrade level for this item category.\nEnter 0 to leave the existing maximum levels unchanged.", new AcceptableValueRange<int>(0, 20), IsAdminOnly));
            // Shields default to 5, while most weapon and armor categories default to 7.
            Shields = config.Bind("Item Levels", GenerateConfigKey(nameof(Shields)), 5,
                new ConfigDescription("Sets the maximum upgrade level for this item category.\nEnter 0 to leave the existing maximum levels unchanged.", new AcceptableValueRange<int>(0, 20), IsAdminOnly));
            Spears = config.Bind("Item Levels", GenerateConfigKey(nameof(Spears)), 7,
                new ConfigDescription("Sets the maximum upgrade level for this item category.\nEnter 0 to leave the existing maximum levels unchanged.", new AcceptableValueRange<int>(0, 20), IsAdminOnly));
            // Both staff categories default to 0, which the description defines as leaving
            // existing maximum levels unchanged, so staves are untouched until a level is set.
            StavesBlood = config.Bind("Item Levels", GenerateConfigKey(nameof(StavesBlood)), 0,
                new ConfigDescription("Sets the maximum upgrade level for this item category.\nEnter 0 to leave the existing maximum levels unchanged.", new AcceptableValueRange<int>(0, 20), IsAdminOnly));
            StavesElemental = config.Bind("Item Levels", GenerateConfigKey(nameof(StavesElemental)), 0,
                new ConfigDescription("Sets the maximum upgrade level for this item category.\nEnter 0 to leave the existing maximum levels unchanged.", new AcceptableValueRange<int>(0, 20), IsAdminOnly));
            Swords = config.Bind("Item Levels", GenerateConfigKey(nameof(Swords)), 7,
                new ConfigDescription("Sets the maximum upgrade level for this item category.\nEnter 0 to leave the existing maximum levels unchanged.", new AcceptableValueRange<int>(0, 20), IsAdminOnly));
            // Tools default to 5, the same as shields. Axes have their own entry even though they
            // are tools in play.
            Tools = config.Bind("Item Levels", GenerateConfigKey(nameof(Tools)), 5,
                new ConfigDescription("Sets the maximum upgrade level for this item category.\nEnter 0 to leave the existing maximum levels unchanged.", new AcceptableValueRange<int>(0, 20), IsAdminOnly));
            Unarmed = config.Bind("Item Levels", GenerateConfigKey(nameof(Unarmed)), 7,
                new ConfigDescription("Sets the maximum upgrade level for this item category.\nEnter 0 to leave the existing maximum levels unchanged.", new AcceptableValueRange<int>(0, 20), IsAdminOnly));
            // The key becomes "Custom Item List", the exact name the Ignore Item List description
            // refers to. Order -1 places this entry after the ordinary category entries in the
            // configuration manager, and TextAreaDrawer gives it a multi-line box instead of a
            // single-line field.
            CustomItemList = config.Bind("Item Levels", GenerateConfigKey(nameof(CustomItemList)), string.Empty,
                new ConfigDescription("Sets maximum upgrade levels for specific items, overriding the category settings.\n" +
                "Enter each item token followed by a colon and its maximum level, separating entries with commas.\n" +
                "Format: item_token_1:max_level,item_token_2:max_level.\n" +
                "Use whole-number levels greater than 0, with no trailing comma.\n" +
                "Example: $item_spear_bronze:10,$item_bow_finewood:20 allows the bronze spear to reach level 10 and the finewood bow to reach level 20.\n" +
                "See https://valheim-modding.github.io/Jotunn/data/objects/item-list.html for a list of item tokens.\n" +
                "Prefab names can be used instead of tokens.\n" +
                "Use exact token or prefab names, not translated item names.\n" +
                "Leave empty to use the category settings for all items.\n" +
                "Items in Ignore Item List are excluded, even if listed here.",
                null, new ConfigurationManagerAttributes { IsAdminOnly = true, Order = -1, CustomDrawer = TextAreaDrawer }));
            // The generated key "Ignore Item List" must match the name used in the Custom Item
            // List description, so renaming this field also requires updating that text. The entry
            // uses the same Order -1 and text-area drawer as the custom list.
            IgnoreItemList = config.Bind("Item Levels", GenerateConfigKey(nameof(IgnoreItemList)), string.Empty,
                new ConfigDescription("Keeps the existing maximum upgrade levels and material costs for the specified items, overriding the category settings and Custom Item List.\n" +
                "Enter item tokens separated by commas, with no levels or trailing comma.\n" +
                "Format: item_token_1,item_token_2.\n" +
                "Example: $item_spear_bronze,$item_bow_finewood keeps the bronze spear and finewood bow at their original upgrade limits, regardless of the settings for spears and bows.\n" +
                "See https://valheim-modding.github.io/Jotunn/data/objects/item-list.html for a list of item tokens.\n" +
                "Prefab names can be used instead of tokens.\n" +
                "Use exact token or prefab names, not translated item names.\n" +
                "Leave empty to exclude no items.\n" +
                "Station requirements, coin costs and upgrade stat multipliers still apply.",
                null, new ConfigurationManagerAttributes { IsAdminOnly = true, Order = -1, CustomDrawer = TextAreaDrawer }));

            //Station Requirements
            UpgradeRequiredLevelDivisor = config.Bind("Station Requirements", GenerateConfigKey(nameof(UpgradeRequiredLevelDivisor)), 1,
                new ConfigDescription("Determines how many item levels share each required station level.\n" +
                "A value of 2 increases the station requirement every 2 item levels instead of every level.\n" +
                "For example, for a recipe with a minimum station level of 1, item levels 3 and 4 both require station level 2.\n" +
                "The recipe's minimum station level is still accounted for, and station level caps still apply.",
                new AcceptableValueList<int>(1, 2, 3), SetOrder(1)));
            // The four built-in station caps use the IsAdminOnlyAndAdvanced attributes, which mark
            // them as advanced settings. Their defaults differ: black forge 5, forge 7, galdr
            // table 4, workbench 5.
            BlackForge = config.Bind("Station Requirements", GenerateConfigKey(nameof(BlackForge)), 5,
                new ConfigDescription("Caps the station level required for item upgrades.\n" +
                "For example, if an item can be upgraded to level 10, a value of 5 means that upgrade requires at most station level 5.\n" +
                "Set this to the highest station level obtainable with the available extensions.\n" +
                "Enter 0 to disable the cap.", null, IsAdminOnlyAndAdvanced));
            // The forge defaults to the highest cap of the four, 7.
            Forge = config.Bind("Station Requirements", GenerateConfigKey(nameof(Forge)), 7,
                new ConfigDescription("Caps the station level required for item upgrades.\n" +
                "For example, if an item can be upgraded to level 10, a value of 5 means that upgrade requires at most station level 5.\n" +
                "Set this to the highest station level obtainable with the available extensions.\n" +
                "Enter 0 to disable the cap.", null, IsAdminOnlyAndAdvanced));
            // The galdr table defaults to 4, the lowest cap of the four.
            GaldrTable = config.Bind("Station Requirements", GenerateConfigKey(nameof(GaldrTable)), 4,
                new ConfigDescription("Caps the station level required for item upgrades.\n" +
                "For example, if an item can be upgraded to level 10, a value of 5 means that upgrade requires at most station level 5.\n" +
                "Set this to the highest station level obtainable with the available extensions.\n" +
                "Enter 0 to disable the cap.", null, IsAdminOnlyAndAdvanced));
            Workbench = config.Bind("Station Requirements", GenerateConfigKey(nameof(Workbench)), 5,
                new ConfigDescription("Caps the station level required for item upgrades.\n" +
                "For example, if an item can be upgraded to level 10, a value of 5 means that upgrade requires at most station level 5.\n" +
                "Set this to the highest station level obtainable with the available extensions.\n" +
                "Enter 0 to disable the cap.", null, IsAdminOnlyAndAdvanced));
            // The default is one non-empty pair, so one custom station cap is active on a fresh
            // config. Clearing the text leaves no custom caps.
            CustomStations = config.Bind("Station Requirements", GenerateConfigKey(nameof(CustomStations)), "FletcherTable_TW:5",
                new ConfigDescription("Sets maximum required station levels for custom or modded crafting stations, allowing further item upgrades without additional extensions.\n" +
                "Enter each station token followed by a colon and its required level cap, separating entries with commas.\n" +
                "Format: station_token_1:max_level,station_token_2:max_level.\n" +
                "Use whole-number levels greater than 0, with no trailing comma.\n" +
                "Example: FletcherTable_TW:5 means item upgrades at that station require at most station level 5.\n" +
                "Set each value to the highest station level obtainable with its available extensions.\n" +
                "Prefab names can be used instead of station tokens; use exact names, not translated station names.\n" +
                "Leave empty for no custom station caps.\n" +
                "This list does not set maximum item levels.\n" +
                "The workbench, forge, black forge and galdr table use their separate settings above.",
                null, new ConfigurationManagerAttributes { IsAdminOnly = true, Order = -1, CustomDrawer = TextAreaDrawer }));

            //Upgrade Costs
            MaterialsRequiredPerLevel = config.Bind("Upgrade Costs", GenerateConfigKey(nameof(MaterialsRequiredPerLevel), "%"), 50,
                new ConfigDescription("Determines upgrade material costs as a percentage of the normal per-level amounts.\n" +
                "For example, 50 uses half the normal amount and 100 keeps it unchanged.\n" +
                "Amounts are rounded down, with a minimum of 1 for each required material.\n" +
                "Applies only to items handled by the maximum level settings.\n" +
                "For items without existing upgrade costs, the starting amount is half the crafting material cost.\n" +
                "Initial crafting costs are unchanged.",
                new AcceptableValueList<int>(10, 20, 30, 40, 50, 60, 70, 80, 90, 100), SetOrder(4)));
            // SetOrder(3) places this toggle below "Materials Required Per Level (%)" (order 4)
            // and above Global Coin Costs (order 2). Through SetOrder's default argument, it is
            // also admin-only.
            EnableCoinCosts = config.Bind("Upgrade Costs", GenerateConfigKey(nameof(EnableCoinCosts)), false,
                new ConfigDescription("Enable additional coin costs for item upgrades.\n" +
                "Initial crafting is unchanged.\n" +
                "Applies independently of maximum level settings and Ignore Item List.\n" +
                "Recipes that accept any one of several alternative ingredients are excluded.\n" +
                "Changes apply without restarting.", null, SetOrder(3)));
            // The default "0,0,0,0,0,0" charges 0 coins at every step, including steps past the
            // sixth, since the last value repeats. The explicit order 2 keeps this entry above the
            // category overrides, which bind at order 0.
            GlobalCoinCosts = BindCoinCosts(config, nameof(GlobalCoinCosts),
                "Sets the additional coins required for each upgrade level.\n" +
                "Used for all items unless a category list, such as Armor Coin Costs, supplies its own costs.\n" +
                "Also covers modded items without a matching category.", "0,0,0,0,0,0", 2);
            // The empty default means armor falls back to Global Coin Costs, as the shared
            // description states. The same holds for the other three category lists.
            ArmorCoinCosts = BindCoinCosts(config, nameof(ArmorCoinCosts),
                "Coin cost override for armor, including helmets, chest armor, leg armor and capes.", string.Empty);
            ShieldCoinCosts = BindCoinCosts(config, nameof(ShieldCoinCosts),
                "Coin cost override for shields.", string.Empty);
            // The description sends axes to Weapon Coin Costs, so axes are not covered by this
            // list even though they have their own item-level entry.
            ToolCoinCosts = BindCoinCosts(config, nameof(ToolCoinCosts),
                "Coin cost override for tools, including pickaxes.\nAxes use Weapon Coin Costs.", string.Empty);
            WeaponCoinCosts = BindCoinCosts(config, nameof(WeaponCoinCosts),
                "Coin cost override for weapons, including melee weapons, bows, crossbows and magic staves.", string.Empty);

            //Upgrade Stats
            EnableUpgradeModifiers = config.Bind("Upgrade Stats", GenerateConfigKey(nameof(EnableUpgradeModifiers)), false,
                new ConfigDescription("Enable the damage, armor and durability upgrade multipliers.\n" +
                "Only stat gains per item level are multiplied; base stats remain unchanged.\n" +
                "Applies independently of maximum item level settings and Ignore Item List.", null, SetOrder(1)));
            // A value of 250 scales the armor gained per level by 2.5, and 0 removes it. The range
            // of 0 to 1000 is clamped like the item levels. The key reads "Armor Upgrade
            // Multiplier (%)".
            ArmorUpgradeMultiplier = config.Bind("Upgrade Stats", GenerateConfigKey(nameof(ArmorUpgradeMultiplier), "%"), 100,
                new ConfigDescription("Multiplier for armor gained per upgrade.\n" +
                "Enter a percentage: 100 keeps the normal gain, 200 doubles it, and 0 removes the gain.\n" +
                "Requires Enable Upgrade Modifiers.",
                new AcceptableValueRange<int>(0,1000), IsAdminOnly));
            // The same percentage applies to every damage type. For example, 50 halves each type's
            // gain per level.
            DamageUpgradeMultiplier = config.Bind("Upgrade Stats", GenerateConfigKey(nameof(DamageUpgradeMultiplier), "%"), 100,
                new ConfigDescription("Multiplier for damage gained per upgrade, applied to each damage type.\n" +
                "Enter a percentage: 100 keeps the normal gain, 200 doubles it, and 0 removes the gain.\n" +
                "Requires Enable Upgrade Modifiers.",
                new AcceptableValueRange<int>(0,1000), IsAdminOnly));
            // Like the other two multipliers, this uses the shared IsAdminOnly attributes object,
            // which sets no Order value.
            DurabilityUpgradeMultiplier = config.Bind("Upgrade Stats", GenerateConfigKey(nameof(DurabilityUpgradeMultiplier), "%"), 100,
                new ConfigDescription("Multiplier for maximum durability gained per upgrade.\n" +
                "Enter a percentage: 100 keeps the normal gain, 200 doubles it, and 0 removes the gain.\n" +
                "Requires Enable Upgrade Modifiers.\n" +
                "Existing items are not automatically repaired.",
                new AcceptableValueRange<int>(0,1000), IsAdminOnly));
        }
        /// <summary>
        /// This overload passes a null unit, so the key gets no unit suffix.
        /// </summary>
        public static string GenerateConfigKey(string key)
        {
            return GenerateConfigKey(key, null);
        }

        /// <summary>
        /// Produces the display key the config file uses as the entry name. The key argument must
        /// not be null, because the LINQ Select call would then throw.
        /// </summary>
        public static string GenerateConfigKey(string key, string unit)
        {
            // Every uppercase character gets a space in front of it, and the leading space from
            // the first capital is then trimmed. For example, "GaldrTable" becomes " Galdr Table"
            // and then "Galdr Table". Consecutive capitals are each split apart, so "ABC" would
            // become "A B C". Lowercase letters and digits pass through unchanged.
            key = string.Concat(key.Select(x => char.IsUpper(x) ? " " + x : x.ToString())).TrimStart(' ');

            // A null or empty unit skips the suffix. A unit such as "%" turns "Materials Required
            // Per Level" into "Materials Required Per Level (%)".
            if (!string.IsNullOrEmpty(unit))
            {
                key += $" ({unit})";
            }
            return key;
        }

        /// <summary>
        /// Binds a coin-cost list under the Upgrade Costs section and appends the shared format
        /// rules to the entry's own text, so all five lists explain the format the same way. The
        /// order defaults to 0; only the global list passes 2. No acceptable-value check is
        /// attached, so any string is stored as typed.
        /// </summary>
        static ConfigEntry<string> BindCoinCosts(ConfigFile config, string key, string description, string defaultValue, int order = 0)
        {
            return config.Bind("Upgrade Costs", GenerateConfigKey(key), defaultValue,
                new ConfigDescription(description + "\n" +
                "Requires Enable Coin Costs.\n" +
                "Enter coin amounts separated by commas: the first value is the cost to upgrade from item level 1 to 2, the second from 2 to 3, and so on.\n" +
                "Example: 0,0,5,10 makes upgrades to levels 2 and 3 free of additional coin costs, level 4 cost 5 coins, and level 5 or higher cost 10 coins per upgrade.\n" +
                "The last value repeats at all higher levels; a single 5 therefore adds 5 coins to every upgrade.\n" +
                "Use whole numbers of 0 or higher, without a trailing comma.\n" +
                "Enter 0 for no additional coin cost at any level.\n" +
                "Leave a category list empty to use Global Coin Costs; leaving Global Coin Costs empty adds no coins unless a category list specifies them.\n" +
                "Invalid input keeps the previous valid costs active.\n" +
                "Changes apply without restarting.", null, SetOrder(order)));
        }

        /// <summary>
        /// Its signature takes a ConfigEntryBase so the method can serve as the CustomDrawer for
        /// any entry. It is assigned only to string entries in this class.
        /// </summary>
        static void TextAreaDrawer(ConfigEntryBase entry)
        {
            GUILayout.ExpandHeight(true);
            GUILayout.ExpandWidth(true);
            // The cast requires a string entry: attaching this drawer to a non-string entry would
            // throw when it is drawn. The text area's return value is written back to BoxedValue
            // on every draw, which is how typed edits reach the entry.
            entry.BoxedValue = GUILayout.TextArea((string)entry.BoxedValue, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
        }
        /// <summary>
        /// Builds a new attributes object on each call, so entries that use SetOrder do not share
        /// one. The admin-only flag is on unless false is passed.
        /// </summary>
        public static ConfigurationManagerAttributes SetOrder(int order, bool isAdminOnly = true)
        {
            return new ConfigurationManagerAttributes { Order = order, IsAdminOnly = isAdminOnly };
        }
        /// <summary>
        /// One object is shared by every entry that references this field. A change to its
        /// properties would apply to all of those entries at once. As a static field initializer,
        /// it is set before SetupConfigs can read it.
        /// </summary>
        public static ConfigurationManagerAttributes IsAdminOnly = new ConfigurationManagerAttributes { IsAdminOnly = true };
        /// <summary>
        /// This object is also shared, by the four built-in station caps. It adds the advanced flag
        /// to the admin-only flag.
        /// </summary>
        public static ConfigurationManagerAttributes IsAdminOnlyAndAdvanced = new ConfigurationManagerAttributes { IsAdminOnly = true, IsAdvanced = true };
    }
}
