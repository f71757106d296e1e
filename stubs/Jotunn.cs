// Stand-in for Jotunn, the Valheim modding library: a small working replacement. Logger writes each
// message with its level to the console. ItemManager hooks ObjectDB's Awake through Harmony and raises
// OnItemsRegistered each time ObjectDB wakes, after the game's items are in place.
using System;
using BepInEx.Configuration;
using HarmonyLib;

namespace Jotunn
{
    public class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";
    }

    public static class Logger
    {
        public static void LogInfo(object data)
        {
            Console.WriteLine("[Info] " + data);
        }

        public static void LogWarning(object data)
        {
            Console.WriteLine("[Warning] " + data);
        }

        public static void LogError(object data)
        {
            Console.WriteLine("[Error] " + data);
        }
    }
}

namespace Jotunn.Managers
{
    public class ItemManager
    {
        private static ItemManager instance;

        private ItemManager()
        {
            new Harmony("com.jotunn.itemmanager").Patch(AccessTools.Method(typeof(ObjectDB), "Awake"),
                postfix: new HarmonyMethod(typeof(ItemManager), nameof(RegisterItems)));
        }

        public static event Action OnItemsRegistered;

        public static ItemManager Instance
        {
            get { return instance ??= new ItemManager(); }
        }

        private static void RegisterItems()
        {
            OnItemsRegistered?.Invoke();
        }
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel
    {
        EveryoneMustHaveMod
    }

    public enum VersionStrictness
    {
        Minor
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkCompatibilityAttribute : Attribute
    {
        public NetworkCompatibilityAttribute(CompatibilityLevel enforceModOnClients, VersionStrictness enforceSameVersion)
        {
        }
    }
}

// Jotunn ships this class in the global namespace, where a config manager looks for it among an
// entry's description tags.
public class ConfigurationManagerAttributes
{
    public bool IsAdminOnly;
    public bool IsAdvanced;
    public int Order;
    public Action<ConfigEntryBase> CustomDrawer;
}
