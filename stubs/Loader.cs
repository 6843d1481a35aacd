// Stand-in for the mod loader (RedLoader, SonsSdk, SUI) and the Il2Cpp namespaces it brings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using RedLoader;
using SonsSdk;
using SonsSdk.Attributes;
using TMPro;
using UnityEngine;

namespace RedLoader
{
    public static class ConfigSystem
    {
        /// <summary>
        /// No file is read or written here, so every entry starts from its default on each run.
        /// RedLoader keeps a file category's values in its own config file.
        /// </summary>
        public static ConfigCategory CreateFileCategory(string identifier, string displayName, string fileName) => new(identifier, displayName, fileName);
    }

    public record ConfigCategory(string Identifier, string DisplayName, string FileName)
    {
        /// <summary>
        /// The description is dropped here, while RedLoader keeps it on the entry.
        /// </summary>
        public ConfigEntry<T> CreateEntry<T>(string identifier, T defaultValue, string displayName, string description) => new(identifier, displayName, defaultValue);
    }

    public abstract class ConfigEntry
    {
        public string Identifier, DisplayName;
        internal abstract void SetFromText(string text);
    }

    public class ConfigEntry<T> : ConfigEntry
    {
        T value, min, max;
        bool ranged;
        internal ConfigEntry(string identifier, string displayName, T defaultValue) => (Identifier, DisplayName, value) = (identifier, displayName, defaultValue);
        public bool HasChanged { get; private set; }
        public T Value
        {
            get => value;
            set
            {
                HasChanged |= !Equals(this.value, value);
                this.value = value;
            }
        }
        public void SetRange(T min, T max) => (this.min, this.max, ranged) = (min, max, true);
        // A number, or "r,g,b,a" for a colour; held to the range as a slider would.
        internal override void SetFromText(string text)
        {
            var numbers = text.Split(',').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
            var entered = (T)(numbers.Length == 4 ? new Color(numbers[0], numbers[1], numbers[2], numbers[3]) : (object)numbers[0]);
            var order = Comparer<T>.Default;
            Value = !ranged ? entered : order.Compare(entered, min) < 0 ? min : order.Compare(entered, max) > 0 ? max : entered;
        }
        public override string ToString() => $"{Identifier} \"{DisplayName}\" = {Value}" + (ranged ? $", range {min} to {max}" : "");
    }

    public static class ModLoader
    {
        static readonly HashSet<Assembly> patched = new();

        public static void Load(SonsMod mod)
        {
            var assembly = mod.GetType().Assembly;
            mod.OnInitializeMod();
            if (mod.HarmonyPatchAll && patched.Add(assembly)) new Harmony(assembly.GetName().Name).PatchAll(assembly);
            foreach (var type in assembly.GetTypes())
            {
                if (type.GetCustomAttribute<AssetBundleAttribute>() is not { } bundle) continue;
                var assets = ReadBundle(Path.Combine(AppContext.BaseDirectory, "Mods", assembly.GetName().Name, bundle.Name));
                foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Static))
                    if (property.GetCustomAttribute<AssetReferenceAttribute>() is { } reference) property.SetValue(null, assets[reference.Path]);
            }
            mod.OnSdkInitialized();
            SdkEvents.OnGameStart.Subscribe(mod.OnGameStart);
            SdkEvents.OnWorldUpdate.Subscribe(mod.OnWorldUpdatedCallback);
        }

        // Each line: asset path, object path from the asset's root, the object's components.
        static Dictionary<string, GameObject> ReadBundle(string path)
        {
            // Here a bundle is a text file under Mods and the assembly's name, listing object
            // paths and component names, not a Unity asset bundle. Each object is flagged as an
            // asset so that GameObject.Find skips it.
            var assets = new Dictionary<string, GameObject>();
            foreach (var line in File.ReadAllLines(path))
            {
                var fields = line.Split(' ');
                var names = fields[1].Split('/');
                if (!assets.TryGetValue(fields[0], out var gameObject)) assets[fields[0]] = gameObject = new GameObject(names[0]) { asset = true };
                foreach (var name in names.Skip(1))
                {
                    var child = gameObject.transform.Find(name)?.gameObject;
                    if (child == null) (child = new GameObject(name) { asset = true }).transform.SetParent(gameObject.transform);
                    gameObject = child;
                }
                foreach (var component in fields.Skip(2)) gameObject.AddComponent(typeof(GameObject).Assembly.GetType("UnityEngine." + component));
            }
            return assets;
        }
    }
}

namespace SonsSdk
{
    public class SonsMod
    {
        protected internal Action OnWorldUpdatedCallback;
        protected internal bool HarmonyPatchAll;
        protected internal virtual void OnInitializeMod() { }
        protected internal virtual void OnSdkInitialized() { }
        protected internal virtual void OnGameStart() { }
    }

    public class SdkEvent
    {
        Action handlers;
        public void Subscribe(Action handler) => handlers += handler;
        public void Invoke() => handlers?.Invoke();
    }

    public static class SdkEvents
    {
        public static SdkEvent OnGameStart = new(), OnGameActivated = new(), OnWorldUpdate = new();
    }

    public static class ItemTools
    {
        // Filled by the game with each item's held prefab.
        public static readonly Dictionary<int, GameObject> HeldPrefabs = new();
        public static GameObject GetHeldPrefab(int itemId) => HeldPrefabs.GetValueOrDefault(itemId);
    }
}

namespace SonsSdk.CommonExtensions
{
    public static class ObjectExtensions
    {
        public static T Instantiate<T>(this T original, bool keepName) where T : UnityEngine.Object
        {
            var clone = UnityEngine.Object.Instantiate(original);
            if (keepName) clone.name = original.name;
            return clone;
        }
    }
}

namespace SonsSdk.Attributes
{
    public class AssetBundleAttribute(string name) : Attribute { public string Name = name; }
    public class AssetReferenceAttribute(string path) : Attribute { public string Path = path; }
    public class SettingsUiHeaderAttribute : Attribute
    {
        public string Text;
        public SettingsUiHeaderAttribute(string text, TextAlignmentOptions alignment, bool wordWrap) => Text = text;
    }
}

namespace SUI
{
    public static class SettingsRegistry
    {
        // The last page built: each entry of the config type in order, with the header note above it.
        public static List<(string Header, ConfigEntry Entry)> Page = new();
        public static void CreateSettings(SonsMod mod, object settingsObject, Type configType) => Page = configType
            .GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => typeof(ConfigEntry).IsAssignableFrom(p.PropertyType))
            .Select(p => (p.GetCustomAttribute<SettingsUiHeaderAttribute>()?.Text, (ConfigEntry)p.GetValue(null))).ToList();
        public static void Set(string identifier, string text) => Page.First(row => row.Entry.Identifier == identifier).Entry.SetFromText(text);
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions { MidlineLeft }
}

namespace Il2CppSystem.Collections.Generic
{
    public class List<T> { public T[] _items; }
}

namespace Il2CppInterop.Runtime { class Marker { } }
namespace Il2CppInterop.Runtime.Injection { class Marker { } }
namespace Il2CppSystem.Collections { class Marker { } }
namespace Il2CppSystem.Linq { class Marker { } }
namespace Il2CppSystem.Runtime.Remoting.Messaging { class Marker { } }
namespace Il2CppSystem.Security.AccessControl { class Marker { } }
namespace Il2CppSystem.Xml { class Marker { } }
namespace Il2CppMono.Security.Authenticode { class Marker { } }
namespace SonsSdk.SaveSystem { class Marker { } }
namespace SonsSdk.Attributes.ModSetup { class Marker { } }
namespace SonsSdk.ConsoleSystem.Attributes { class Marker { } }
namespace SonsSdk.Assets { class Marker { } }
