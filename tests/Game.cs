/*
 * Starts the game with the plugin for one test and tears it down afterwards. It first resets the
 * plugin's static state, then writes the config file before the host loads the plugin, and
 * captures console output so tests can read the log. The helpers read the max quality, upgrade
 * costs and station levels from ObjectDB recipes, and can add and spawn an item after the world
 * has woken.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using FurtherUpgrades;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One run of the game with the plugin, as the example's host starts it, from a config file that
    /// holds the given lines. The plugin's static state starts empty, as in a new process.
    /// </summary>
    internal sealed class Game : IDisposable
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "FurtherUpgrades.Tests");
        public static readonly string ConfigFile = Path.Combine(Root, "BepInEx", "config", "FurtherUpgrades.cfg");

        private readonly TextWriter console = Console.Out;
        private readonly StringWriter log = new StringWriter();

        public Game(params string[] config)
        {
            // Static lists and dictionaries are emptied in place, and value-type fields are set
            // back to their defaults. Constants are skipped because they cannot be set, and other
            // reference fields keep their values.
            foreach (string typeName in new[] { "FurtherUpgrades.FurtherUpgrades", "FurtherUpgrades.CoinCosts" })
            {
                foreach (FieldInfo field in typeof(Configs).Assembly.GetType(typeName).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (field.GetValue(null) is IList list)
                    {
                        list.Clear();
                    }
                    else if (field.GetValue(null) is IDictionary dictionary)
                    {
                        dictionary.Clear();
                    }
                    else if (field.FieldType.IsValueType && !field.IsLiteral)
                    {
                        field.SetValue(null, Activator.CreateInstance(field.FieldType));
                    }
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
            // The file must exist before LoadPlugin so the plugin binds the given lines rather
            // than defaults.
            File.WriteAllLines(ConfigFile, config);
            // Output is captured from here on, so the log holds what the plugin writes while
            // loading and waking.
            Console.SetOut(log);
            Host = new Host(Root);
            Host.LoadPlugin();
            // Loading the plugin comes before waking the world, so the patches are in place when
            // ObjectDB wakes.
            Host.WakeWorld();
        }

        public Host Host { get; }

        public string Log
        {
            get { return log.ToString(); }
        }

        public int MaxQuality(string prefabName)
        {
            return Host.Recipe(prefabName).m_item.m_itemData.m_shared.m_maxQuality;
        }

        public int Amount(string prefabName, string resource, int quality)
        {
            // First throws when the recipe lacks the named resource, so a test can't pass on a
            // missing entry.
            return Host.Recipe(prefabName).m_resources.First(x => x.m_resItem.gameObject.name == resource).GetAmount(quality);
        }

        public int StationLevel(string prefabName, int quality)
        {
            return Host.Recipe(prefabName).GetRequiredStationLevel(quality);
        }

        /// <summary>
        /// Adds an item with a recipe to ObjectDB after it woke and spawns it.
        /// </summary>
        public ItemDrop SpawnNewItem(ItemDrop.ItemData.ItemType type, Skills.SkillType skill)
        {
            GameObject prefab = new GameObject("TestItem");
            prefab.SetActive(false);
            ItemDrop item = prefab.AddComponent<ItemDrop>();
            // A max quality of 4 differs from the plugin's results in these tests, so a change is
            // easy to see.
            item.m_itemData.m_shared = new ItemDrop.ItemData.SharedData { m_name = "$item_test", m_itemType = type, m_skillType = skill, m_maxQuality = 4 };
            Host.ObjectDB.m_items.Add(prefab);
            Host.ObjectDB.m_recipes.Add(new Recipe { m_item = item });
            return Host.Spawn("TestItem");
        }

        public void Dispose()
        {
            // Console output is restored only after the host has shut down, so anything written
            // during shutdown still goes to the log.
            Host.Dispose();
            Console.SetOut(console);
        }
    }
}
