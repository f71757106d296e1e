// Stand-in for BepInEx, the plugin loader: a small working replacement. A plugin's Config is the file
// BepInEx/config/<GUID>.cfg under Paths.GameRootPath. Bind returns the saved value, else the default,
// kept within the entry's acceptable values, and writes the file: each entry under its [Section] as
// Key = Value, its description as comment lines above it. Setting a value saves it and raises
// SettingChanged.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Name and Version are ignored in this stub, unlike BepInEx, which keeps them on the
        /// attribute.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
        }

        public string GUID { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        /// <summary>
        /// The dependency GUID is discarded here, while BepInEx records it and uses it to order
        /// plugin loading.
        /// </summary>
        public BepInDependency(string DependencyGUID)
        {
        }
    }

    public static class Paths
    {
        public static string GameRootPath { get; set; } = Directory.GetCurrentDirectory();

        public static string ConfigPath
        {
            get { return Path.Combine(GameRootPath, "BepInEx", "config"); }
        }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, GetType().GetCustomAttribute<BepInPlugin>().GUID + ".cfg"));
        }

        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();
        private readonly Dictionary<(string section, string key), string> savedValues = new Dictionary<(string, string), string>();

        public ConfigFile(string configPath)
        {
            ConfigFilePath = configPath;
            if (File.Exists(configPath))
            {
                string section = "";
                foreach (string line in File.ReadAllLines(configPath).Select(x => x.Trim()))
                {
                    int equals = line.IndexOf('=');
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        section = line.Substring(1, line.Length - 2).Trim();
                    }
                    else if (!line.StartsWith("#") && equals > 0)
                    {
                        savedValues[(section, line.Substring(0, equals).Trim())] = line.Substring(equals + 1).Trim();
                    }
                }
            }
        }

        public string ConfigFilePath { get; }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            ConfigEntry<T> entry = new ConfigEntry<T>(this, new ConfigDefinition(section, key), defaultValue, configDescription);
            if (savedValues.TryGetValue((section, key), out string savedValue))
            {
                entry.SetSerializedValue(savedValue);
            }
            // Binding the same section and key twice adds a second entry, which Save writes twice.
            // BepInEx instead returns the entry already bound.
            entries.Add(entry);
            Save();
            return entry;
        }

        /// <summary>
        /// Only descriptions are written as comments. BepInEx also writes each entry's type,
        /// default value and acceptable values, and keeps saved values that no Bind has claimed.
        /// </summary>
        public void Save()
        {
            StringBuilder text = new StringBuilder();
            foreach (IGrouping<string, ConfigEntryBase> section in entries.GroupBy(x => x.Definition.Section))
            {
                text.AppendLine("[" + section.Key + "]");
                foreach (ConfigEntryBase entry in section)
                {
                    text.AppendLine();
                    foreach (string line in entry.Description.Description.Split('\n'))
                    {
                        text.AppendLine("## " + line);
                    }
                    text.AppendLine(entry.Definition.Key + " = " + entry.GetSerializedValue());
                }
                text.AppendLine();
            }
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllText(ConfigFilePath, text.ToString());
        }
    }

    public class ConfigDefinition
    {
        public ConfigDefinition(string section, string key)
        {
            Section = section;
            Key = key;
        }

        public string Section { get; }
        public string Key { get; }
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
        {
            Description = description;
            AcceptableValues = acceptableValues;
            Tags = tags;
        }

        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
        public object[] Tags { get; }
    }

    public abstract class AcceptableValueBase
    {
        public virtual object Clamp(object value)
        {
            return value;
        }

        public abstract bool IsValid(object value);
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public AcceptableValueRange(T minValue, T maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public T MinValue { get; }
        public T MaxValue { get; }

        public override object Clamp(object value)
        {
            if (MinValue.CompareTo(value) > 0)
            {
                return MinValue;
            }
            return MaxValue.CompareTo(value) < 0 ? MaxValue : value;
        }

        public override bool IsValid(object value)
        {
            return MinValue.CompareTo(value) <= 0 && MaxValue.CompareTo(value) >= 0;
        }
    }

    public class AcceptableValueList<T> : AcceptableValueBase where T : IEquatable<T>
    {
        public AcceptableValueList(params T[] acceptableValues)
        {
            AcceptableValues = acceptableValues;
        }

        public T[] AcceptableValues { get; }

        public override bool IsValid(object value)
        {
            return value is T item && AcceptableValues.Contains(item);
        }
    }

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(ConfigFile configFile, ConfigDefinition definition, ConfigDescription description)
        {
            ConfigFile = configFile;
            Definition = definition;
            Description = description;
        }

        public ConfigFile ConfigFile { get; }
        public ConfigDefinition Definition { get; }
        public ConfigDescription Description { get; }
        public abstract object BoxedValue { get; set; }

        public abstract string GetSerializedValue();
        public abstract void SetSerializedValue(string value);
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        internal ConfigEntry(ConfigFile configFile, ConfigDefinition definition, T defaultValue, ConfigDescription description)
            : base(configFile, definition, description)
        {
            DefaultValue = defaultValue;
            value = Accept(defaultValue);
        }

        public event EventHandler SettingChanged;

        public T DefaultValue { get; }

        public T Value
        {
            get { return value; }
            set
            {
                T accepted = Accept(value);
                if (!EqualityComparer<T>.Default.Equals(this.value, accepted))
                {
                    this.value = accepted;
                    ConfigFile.Save();
                    SettingChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public override object BoxedValue
        {
            get { return Value; }
            set { Value = (T)value; }
        }

        public override string GetSerializedValue()
        {
            return value is bool flag ? (flag ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public override void SetSerializedValue(string serialized)
        {
            try
            {
                value = Accept((T)Convert.ChangeType(serialized, typeof(T), CultureInfo.InvariantCulture));
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                value = DefaultValue;
            }
        }

        // A value out of an acceptable range is clamped into it; one not in an acceptable list falls
        // back to the default.
        private T Accept(T candidate)
        {
            AcceptableValueBase acceptableValues = Description?.AcceptableValues;
            if (acceptableValues == null)
            {
                return candidate;
            }
            candidate = (T)acceptableValues.Clamp(candidate);
            return acceptableValues.IsValid(candidate) ? candidate : DefaultValue;
        }
    }
}
