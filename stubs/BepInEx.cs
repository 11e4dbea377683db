/*
 * Stand-in for the plug-in loader: the plugin attribute and base class, a log source writing
 * "[Level  :Source] text" lines to the console, a config file of sections and "Key = value" lines
 * with typed, range-clamped entries, and PluginLoader, the host's way to load a plugin onto a
 * GameObject kept across scene loads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public Version Version { get; }
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = new Version(Version); }
    }

    /// <summary>Base of every plugin; Logger and Config come from the class's BepInPlugin attribute.</summary>
    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected ManualLogSource Logger { get; }
        protected ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>()
                ?? throw new InvalidOperationException("Plugin sem atributo BepInPlugin: " + GetType().FullName);
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config", info.GUID + ".cfg"), false);
        }
    }

    /// <summary>Host side: loads a plugin the way the loader does, on its own persistent GameObject.</summary>
    public static class PluginLoader
    {
        public static T Load<T>() where T : BaseUnityPlugin => (T)Load(typeof(T));

        /// <summary>
        /// Each plugin gets its own GameObject here, named by its GUID; BepInEx's chainloader
        /// instead adds every plugin as a component of one shared manager object.
        /// </summary>
        public static BaseUnityPlugin Load(Type pluginType)
        {
            BepInPlugin info = pluginType.GetCustomAttribute<BepInPlugin>();
            var go = new UnityEngine.GameObject(info != null ? info.GUID : pluginType.FullName);
            UnityEngine.Object.DontDestroyOnLoad(go);
            return (BaseUnityPlugin)go.AddComponent(pluginType);
        }
    }
}

namespace BepInEx.Logging
{
    [Flags]
    public enum LogLevel { None = 0, Fatal = 1, Error = 2, Warning = 4, Message = 8, Info = 16, Debug = 32, All = 63 }

    public class ManualLogSource
    {
        /// <summary>Raised for every line logged by any source (source, level, data).</summary>
        public static event Action<ManualLogSource, LogLevel, object> Logged;
        public string SourceName { get; }
        public ManualLogSource(string sourceName) { SourceName = sourceName; }

        public void Log(LogLevel level, object data)
        {
            // Every line goes straight to the console in this stub, whatever its level; in BepInEx
            // a source only raises its own LogEvent, and the registered log listeners decide
            // whether and where a line is written.
            Console.Out.WriteLine("[" + level.ToString().PadRight(7) + ":" + SourceName + "] " + data);
            Logged?.Invoke(this, level, data);
        }
        public void LogError(object data) => Log(LogLevel.Error, data);
        public void LogWarning(object data) => Log(LogLevel.Warning, data);
        public void LogInfo(object data) => Log(LogLevel.Info, data);
    }
}

namespace BepInEx.Configuration
{
    public sealed class ConfigDefinition
    {
        public string Section { get; }
        public string Key { get; }
        public ConfigDefinition(string section, string key) { Section = section; Key = key; }
        public override string ToString() => Section + "." + Key;
    }

    public class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        { Description = description ?? ""; AcceptableValues = acceptableValues; }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
        public abstract string ToDescriptionString();
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public T MinValue { get; }
        public T MaxValue { get; }
        public AcceptableValueRange(T minValue, T maxValue)
        {
            if (maxValue.CompareTo(minValue) < 0) throw new ArgumentException("maxValue menor que minValue");
            MinValue = minValue; MaxValue = maxValue;
        }
        public override object Clamp(object value)
        {
            if (MinValue.CompareTo(value) > 0) return MinValue;
            if (MaxValue.CompareTo(value) < 0) return MaxValue;
            return value;
        }
        public override string ToDescriptionString() =>
            "# Acceptable value range: From " + ConfigFile.Write(MinValue) + " to " + ConfigFile.Write(MaxValue);
    }

    public abstract class ConfigEntryBase
    {
        public ConfigFile ConfigFile { get; }
        public ConfigDefinition Definition { get; }
        public ConfigDescription Description { get; }
        public Type SettingType { get; }
        public object DefaultValue { get; }
        public abstract object BoxedValue { get; set; }

        protected ConfigEntryBase(ConfigFile file, ConfigDefinition def, Type type, object defaultValue, ConfigDescription desc)
        { ConfigFile = file; Definition = def; SettingType = type; DefaultValue = defaultValue; Description = desc ?? new ConfigDescription(""); }

        protected object ClampValue(object v) => Description.AcceptableValues != null ? Description.AcceptableValues.Clamp(v) : v;
        public string GetSerializedValue() => ConfigFile.Write(BoxedValue);
        /// <summary>Sets the value from its text form without saving; text that does not parse is ignored.</summary>
        public abstract void SetSerializedValue(string value);
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;
        public event EventHandler SettingChanged;

        internal ConfigEntry(ConfigFile file, ConfigDefinition def, T defaultValue, ConfigDescription desc)
            : base(file, def, typeof(T), defaultValue, desc) { value = (T)ClampValue(defaultValue); }

        /// <summary>Setting clamps to the acceptable range and, when the value changes, saves the file.</summary>
        public T Value
        {
            get => value;
            set
            {
                T v = (T)ClampValue(value);
                if (Equals(v, this.value)) return;
                this.value = v;
                SettingChanged?.Invoke(this, EventArgs.Empty);
                ConfigFile.Save();
            }
        }
        public override object BoxedValue { get => Value; set => Value = (T)value; }

        public override void SetSerializedValue(string text)
        {
            if (ConfigFile.TryRead(text, typeof(T), out object v)) value = (T)ClampValue(v);
        }
    }

    /// <summary>A config file of "[Section]" headers and "Key = value" lines; '#' starts a comment line.</summary>
    public class ConfigFile
    {
        public string ConfigFilePath { get; }
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();
        // Entries read from the file that nothing has bound (yet), in file order; written back on save.
        private readonly List<(string Section, string Key, string Value)> orphans = new List<(string, string, string)>();

        public ConfigFile(string path, bool saveOnInit)
        {
            ConfigFilePath = path;
            if (File.Exists(path)) Reload();
            else if (saveOnInit) Save();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            ConfigEntryBase old = entries.Find(e => e.Definition.Section == section && e.Definition.Key == key);
            if (old != null) return (ConfigEntry<T>)old;
            var entry = new ConfigEntry<T>(this, new ConfigDefinition(section, key), defaultValue, configDescription);
            entries.Add(entry);
            int i = orphans.FindIndex(o => o.Section == section && o.Key == key);
            if (i >= 0) { entry.SetSerializedValue(orphans[i].Value); orphans.RemoveAt(i); }
            else Save();
            return entry;
        }

        /// <summary>Reads the file again: bound entries take the values found, the others are kept as they are.</summary>
        public void Reload()
        {
            orphans.Clear();
            string section = "";
            foreach (string raw in File.ReadAllLines(ConfigFilePath))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2).Trim(); continue; }
                int eq = line.IndexOf('=');
                if (eq < 0) continue;
                string key = line.Substring(0, eq).Trim(), val = line.Substring(eq + 1).Trim();
                ConfigEntryBase e = entries.Find(x => x.Definition.Section == section && x.Definition.Key == key);
                if (e != null) e.SetSerializedValue(val);
                else orphans.Add((section, key, val));
            }
        }

        /// <summary>Writes every bound entry, sections in order of first binding, then the unknown entries kept from the file.</summary>
        public void Save()
        {
            var sections = new List<string>();
            foreach (var e in entries) if (!sections.Contains(e.Definition.Section)) sections.Add(e.Definition.Section);
            foreach (var o in orphans) if (!sections.Contains(o.Section)) sections.Add(o.Section);
            var sb = new StringBuilder();
            foreach (string s in sections)
            {
                sb.Append('[').Append(s).Append("]\n\n");
                foreach (var e in entries)
                {
                    if (e.Definition.Section != s) continue;
                    if (e.Description.Description.Length > 0) sb.Append("## ").Append(e.Description.Description.Replace("\n", "\n## ")).Append('\n');
                    sb.Append("# Setting type: ").Append(e.SettingType.Name).Append('\n');
                    sb.Append("# Default value: ").Append(Write(e.DefaultValue)).Append('\n');
                    if (e.Description.AcceptableValues != null) sb.Append(e.Description.AcceptableValues.ToDescriptionString()).Append('\n');
                    sb.Append(e.Definition.Key).Append(" = ").Append(e.GetSerializedValue()).Append("\n\n");
                }
                foreach (var o in orphans) if (o.Section == s) sb.Append(o.Key).Append(" = ").Append(o.Value).Append("\n\n");
            }
            string dir = Path.GetDirectoryName(ConfigFilePath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(ConfigFilePath, sb.ToString());
        }

        internal static string Write(object v) => v switch
        {
            null => "",
            bool b => b ? "true" : "false",
            IFormattable f when !(v is Enum) => f.ToString(null, CultureInfo.InvariantCulture),
            _ => v.ToString(),
        };

        internal static bool TryRead(string text, Type type, out object value)
        {
            value = null;
            try
            {
                if (type == typeof(string)) value = text;
                else if (type.IsEnum) value = Enum.Parse(type, text, true);
                else if (type == typeof(bool)) value = bool.Parse(text);
                else value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception) { return false; }
        }
    }
}
