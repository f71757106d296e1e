// The host's part, and no more: BepInEx's chainloader creating the plugin, and the game waking a small
// vanilla-like world in which the plugin's patches run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using UnityEngine;
using ItemType = ItemDrop.ItemData.ItemType;
using SharedData = ItemDrop.ItemData.SharedData;
using SkillType = Skills.SkillType;

namespace Example
{
    /// <summary>
    /// Program calls LoadPlugin before WakeWorld. Whatever the plugin sets up in its Awake is
    /// therefore already in place when ObjectDB, the spawned items and the crafting panel wake.
    /// Dispose destroys what Create and Spawn made.
    /// </summary>
    public class Host : IDisposable
    {
        /// <summary>
        /// Every GameObject made through Create or Spawn, so Dispose can destroy it. Prefabs made
        /// by AddItem are not added here.
        /// </summary>
        private readonly List<GameObject> objects = new List<GameObject>();
        /// <summary>
        /// One CraftingStation per station token, shared by every recipe that names the same token.
        /// </summary>
        private readonly Dictionary<string, CraftingStation> stations = new Dictionary<string, CraftingStation>();

        public Host(string gameRoot)
        {
            // This must be set before LoadPlugin, because the plugin's constructor places its
            // config file under this root.
            Paths.GameRootPath = gameRoot;
        }

        public BaseUnityPlugin Plugin { get; private set; }
        public ObjectDB ObjectDB { get; private set; }

        /// <summary>
        /// BepInEx's chainloader: finds the [BepInPlugin] class in the mod's assembly and creates it on
        /// a GameObject, which runs its Awake.
        /// </summary>
        public void LoadPlugin()
        {
            // First throws when no type in the assembly carries BepInPlugin.
            Type pluginType = Assembly.Load("FurtherUpgrades").GetTypes().First(x => x.GetCustomAttribute<BepInPlugin>() != null);
            // The object is active, so AddComponent runs the plugin's Awake at once.
            Plugin = (BaseUnityPlugin)Create("BepInEx_Manager").AddComponent(pluginType);
        }

        public void StopPlugin()
        {
            // Only the plugin component is destroyed, which runs its OnDestroy. Its GameObject
            // stays in objects until Dispose.
            GameObject.Destroy(Plugin);
        }

        /// <summary>
        /// The game: ObjectDB wakes with its prefabs and recipes, each crafted item spawns from its
        /// prefab, the local player opens the crafting panel and one frame runs.
        /// </summary>
        public void WakeWorld()
        {
            GameObject gameMain = Create("_GameMain");
            // Kept inactive so that ObjectDB's Awake waits until every item and recipe below is
            // added. Activating the object further down runs it.
            gameMain.SetActive(false);
            // Set before AddItem and AddRecipe, which write into this ObjectDB's lists.
            ObjectDB = gameMain.AddComponent<ObjectDB>();

            AddItem("Coins", new SharedData { m_name = "$item_coins", m_itemType = ItemType.Material });
            foreach (string material in new[] { "Wood", "FineWood", "Stone", "Iron", "BlackMetal", "LeatherScraps", "LinenThread" })
            {
                // Each material's token is its lowercased prefab name, for example "FineWood"
                // gives "$item_finewood".
                AddItem(material, new SharedData { m_name = "$item_" + material.ToLowerInvariant(), m_itemType = ItemType.Material });
            }

            AddItem("SwordIron", new SharedData
            {
                m_name = "$item_sword_iron", m_itemType = ItemType.OneHandedWeapon, m_skillType = SkillType.Swords, m_maxQuality = 4,
                m_maxDurability = 200, m_durabilityPerLevel = 50,
                m_damages = new HitData.DamageTypes { m_slash = 55 }, m_damagesPerLevel = new HitData.DamageTypes { m_slash = 6 }
            });
            // Each tuple is an item, its amount at quality 1 and its amount per upgrade level.
            // Unpatched, Iron costs 20 at quality 1 and (3 - 1) * 10 = 20 at quality 3, while the
            // forge level needed at quality 3 is 2 + 3 - 1 = 4.
            AddRecipe("SwordIron", "$piece_forge", 2, ("Wood", 2, 0), ("Iron", 20, 10), ("LeatherScraps", 3, 1));

            AddItem("BowFineWood", new SharedData
            {
                m_name = "$item_bow_finewood", m_itemType = ItemType.Bow, m_skillType = SkillType.Bows, m_maxQuality = 4,
                m_maxDurability = 100, m_durabilityPerLevel = 50,
                m_damages = new HitData.DamageTypes { m_pierce = 32 }, m_damagesPerLevel = new HitData.DamageTypes { m_pierce = 6 }
            });
            // This token's station prefab is named "FletcherTable_TW", not "fletcher_tw".
            AddRecipe("BowFineWood", "$piece_fletcher_tw", 2, ("FineWood", 10, 5), ("LeatherScraps", 2, 1));

            AddItem("ShieldBlackmetal", new SharedData
            {
                m_name = "$item_shield_blackmetal", m_itemType = ItemType.Shield, m_maxQuality = 3,
                m_maxDurability = 250, m_durabilityPerLevel = 50
            });
            AddRecipe("ShieldBlackmetal", "$piece_blackforge", 1, ("FineWood", 10, 2), ("BlackMetal", 8, 4));

            AddItem("ArmorMageChest", new SharedData
            {
                m_name = "$item_chest_mage", m_itemType = ItemType.Chest, m_maxQuality = 4,
                m_armor = 8, m_armorPerLevel = 2, m_maxDurability = 1000, m_durabilityPerLevel = 200
            });
            AddRecipe("ArmorMageChest", "$piece_magetable", 1, ("LinenThread", 20, 10), ("BlackMetal", 4, 2));

            AddItem("PickaxeIron", new SharedData
            {
                m_name = "$item_pickaxe_iron", m_itemType = ItemType.TwoHandedWeapon, m_skillType = SkillType.Pickaxes, m_maxQuality = 4,
                m_maxDurability = 200, m_durabilityPerLevel = 50,
                m_damages = new HitData.DamageTypes { m_pickaxe = 38, m_pierce = 20 }, m_damagesPerLevel = new HitData.DamageTypes { m_pickaxe = 6 }
            });
            AddRecipe("PickaxeIron", "$piece_forge", 2, ("Wood", 3, 1), ("Iron", 20, 10));

            // With no m_maxQuality the default of 1 holds, so Print lists the hammer at quality 1
            // only.
            AddItem("Hammer", new SharedData { m_name = "$item_hammer", m_itemType = ItemType.Tool, m_maxDurability = 100 });
            AddRecipe("Hammer", "$piece_workbench", 1, ("Wood", 3, 0), ("Stone", 2, 0));

            AddItem("Club", new SharedData
            {
                m_name = "$item_club", m_itemType = ItemType.OneHandedWeapon, m_skillType = SkillType.Clubs, m_maxQuality = 4,
                m_maxDurability = 100, m_durabilityPerLevel = 50,
                m_damages = new HitData.DamageTypes { m_blunt = 12 }, m_damagesPerLevel = new HitData.DamageTypes { m_blunt = 6 }
            });
            AddRecipe("Club", "$piece_workbench", 1, ("Wood", 6, 0));

            // This runs ObjectDB's Awake, along with any postfix hooked onto it, after the lists
            // are complete.
            gameMain.SetActive(true);

            foreach (Recipe recipe in ObjectDB.m_recipes)
            {
                // One woken copy of every crafted item, spawned in recipe order.
                Spawn(recipe.m_item.gameObject.name);
            }
            // The player must wake before Show. UpdateCraftingPanel does nothing without a local
            // player and an ObjectDB instance.
            Create("Player").AddComponent<Player>();
            // Show leads to UpdateRecipeList with every recipe that has an item.
            gameMain.AddComponent<InventoryGui>().Show();
            // One frame runs every woken behaviour's Update and repeating calls, such as each
            // spawned item's SlowUpdate.
            MonoBehaviour.RunFrame();
        }

        public ItemDrop Spawn(string prefabName)
        {
            // An unknown name gives a null prefab, and Instantiate then fails on it.
            GameObject item = GameObject.Instantiate(ObjectDB.GetItemPrefab(prefabName));
            objects.Add(item);
            return item.GetComponent<ItemDrop>();
        }

        public Recipe Recipe(string prefabName)
        {
            // Throws when no recipe makes that prefab.
            return ObjectDB.m_recipes.First(x => x.m_item.gameObject.name == prefabName);
        }

        /// <summary>
        /// For each crafted item and each of its qualities: the station and level it needs, what each
        /// requirement costs, and its armor, total damage and max durability, read through the game's
        /// methods.
        /// </summary>
        public void Print(TextWriter output)
        {
            // Recipes are listed in the order AddRecipe added them.
            foreach (Recipe recipe in ObjectDB.m_recipes)
            {
                ItemDrop.ItemData item = recipe.m_item.m_itemData;
                output.WriteLine($"{item.m_shared.m_name} ({recipe.m_item.gameObject.name}): max quality {item.m_shared.m_maxQuality}");
                for (int quality = 1; quality <= item.m_shared.m_maxQuality; quality++)
                {
                    string requirements = string.Join(", ", recipe.m_resources.Select(x => $"{x.m_resItem.gameObject.name} {x.GetAmount(quality)}"));
                    // A null station prints as "no station", and the world level is always 0.
                    // Unpatched, the iron sword at quality 2 gives damage 55 + 6 = 61 and
                    // durability 200 + 50 = 250.
                    output.WriteLine($"  {quality}: {recipe.GetRequiredStation(quality)?.m_name ?? "no station"} level {recipe.GetRequiredStationLevel(quality)}"
                        + $" | {requirements} | armor {item.GetArmor(quality, 0f)} | damage {item.GetDamage(quality, 0f).GetTotalDamage()}"
                        + $" | durability {item.GetMaxDurability(quality)}");
                }
            }
        }

        public void Dispose()
        {
            // This includes _GameMain, so the OnDestroy of ObjectDB and InventoryGui clears their
            // static instances.
            foreach (GameObject gameObject in objects)
            {
                GameObject.Destroy(gameObject);
            }
        }

        private GameObject Create(string name)
        {
            GameObject gameObject = new GameObject(name);
            objects.Add(gameObject);
            return gameObject;
        }

        private void AddItem(string prefabName, SharedData shared)
        {
            GameObject prefab = new GameObject(prefabName);
            // Kept inactive, so the prefab's own ItemDrop never wakes; only spawned copies do.
            prefab.SetActive(false);
            // Replaces the ItemData's default SharedData with the item's stats.
            prefab.AddComponent<ItemDrop>().m_itemData.m_shared = shared;
            ObjectDB.m_items.Add(prefab);
        }

        /// <summary>
        /// The result and each resource must already be added by AddItem. Otherwise GetItemPrefab
        /// gives null and GetComponent throws.
        /// </summary>
        private void AddRecipe(string prefabName, string stationToken, int minStationLevel, params (string item, int amount, int amountPerLevel)[] resources)
        {
            // A station is made once per token. Other tokens take their prefab name from the token
            // without "$piece_", so "$piece_forge" gives "forge".
            if (!stations.TryGetValue(stationToken, out CraftingStation station))
            {
                // The modded station's prefab is named apart from its token, as the mods that add one do.
                string stationPrefab = stationToken == "$piece_fletcher_tw" ? "FletcherTable_TW" : stationToken.Substring("$piece_".Length);
                station = stations[stationToken] = Create(stationPrefab).AddComponent<CraftingStation>();
                station.m_name = stationToken;
            }
            ObjectDB.m_recipes.Add(new Recipe
            {
                m_item = ObjectDB.GetItemPrefab(prefabName).GetComponent<ItemDrop>(),
                m_craftingStation = station,
                m_minStationLevel = minStationLevel,
                m_resources = resources.Select(x => new Piece.Requirement
                {
                    m_resItem = ObjectDB.GetItemPrefab(x.item).GetComponent<ItemDrop>(),
                    m_amount = x.amount,
                    m_amountPerLevel = x.amountPerLevel,
                    m_recover = true
                }).ToArray()
            });
        }
    }
}
