// The host's part: builds the player's world as the game would, loads the mod as the loader does,
// and plays a session with the settings given on the command line as id=value.
using System;
using RedLoader;
using Sons.Gui;
using Sons.Inventory;
using Sons.Items.Core;
using Sons.Player;
using Sons.Weapon;
using SonsSdk;
using SUI;
using TheForest.Items;
using TheForest.Items.Inventory;
using TheForest.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using Config = SkeletalChainsaw.Config;
using Mod = SkeletalChainsaw.SkeletalChainsaw;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Static state shared by Main and the tests. BuildWorld has to run before StartGame, because
    /// BuildWorld replaces the SdkEvents objects, and any handler subscribed before that is lost.
    /// </summary>
    public static class Session
    {
        /// <summary>
        /// Item 394 matches the layout group's _itemId and the held-prefab key set in BuildWorld.
        /// Item 7 has only a plain held prefab, so it serves as an item that is not the chainsaw.
        /// </summary>
        public static readonly ItemInstance Chainsaw = new() { _itemID = 394 }, Other = new() { _itemID = 7 };
        public static InventoryProps Props;
        public static InventoryLayoutItem LayoutItem;
        /// <summary>
        /// Each Equip sets this to its newest clone, and BuildWorld clears it to null; Unequip
        /// leaves it as it is.
        /// </summary>
        public static GameObject Held;

        public static void BuildWorld()
        {
            // Clearing the stub scene first keeps GameObject.Find from returning objects of an
            // earlier build. The new events then drop handlers of a mod loaded before, and
            // resetting the mod's static fields and the pause flag makes every build start the
            // same.
            SceneManager.LoadScene("World");
            (SdkEvents.OnGameStart, SdkEvents.OnGameActivated, SdkEvents.OnWorldUpdate) = (new(), new(), new());
            (PauseMenu.IsActive, Mod.chainsawEquipped, Mod.chainsawWeaponCont, Mod.ChainsawInventory, Held) = (false, false, null, null, null);
            // The hierarchy built below is LocalPlayer, Inventory, ChainsawGroup,
            // ChainsawLayoutItem and ItemRenderable. InventoryProps sits on the root, so held
            // items end up as children of LocalPlayer.
            var player = new GameObject("LocalPlayer");
            Props = player.AddComponent<InventoryProps>();
            LocalPlayer.Inventory = Child(player, "Inventory").AddComponent<PlayerInventory>();
            var group = Child(LocalPlayer.Inventory.gameObject, "ChainsawGroup").AddComponent<InventoryLayoutItemGroup>();
            group._itemId = 394;
            LayoutItem = Child(group.gameObject, "ChainsawLayoutItem").AddComponent<InventoryLayoutItem>();
            // The group's only layout item goes straight into the Il2Cpp list's backing array.
            group._layoutItems._items = new[] { LayoutItem };
            // Report later checks whether this object still has its ItemRenderable component.
            Child(LayoutItem.gameObject, "ItemRenderable").AddComponent<ItemRenderable>();
            var heldChainsaw = new GameObject("ChainsawHeld");
            // These rates equal the config defaults of 12.5 stamina and 0.6667 drain, so a prefab
            // that still shows them has not been changed.
            var controller = heldChainsaw.AddComponent<ChainsawWeaponController>();
            (controller._holdAttackStaminaRate, controller._powerDrainRate) = (12.5f, 0.6667f);
            // The stock mesh and the battery pack are what Report and the tests expect to be
            // switched off on an equipped chainsaw.
            Child(Child(heldChainsaw, "TacticalChainsawAnimated(Clone)"), "TacticalChainsaw");
            Child(heldChainsaw, "BatteryPack");
            // Equip clones from this dictionary, so anything written to the registered prefab
            // shows up in every later equip.
            ItemTools.HeldPrefabs[394] = heldChainsaw;
            ItemTools.HeldPrefabs[Other._itemID] = new GameObject("OtherHeld");
        }

        /// <summary>
        /// Passing false to SetParent keeps the new child's local pose.
        /// </summary>
        static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// The mod is loaded first, so its OnGameStart handler is already subscribed when the start
        /// event fires.
        /// </summary>
        public static void StartGame()
        {
            ModLoader.Load(new Mod());
            SdkEvents.OnGameStart.Invoke();
            SdkEvents.OnGameActivated.Invoke();
        }

        /// <summary>
        /// Throws a NullReferenceException until the mod has set ChainsawInventory, which
        /// BuildWorld resets to null.
        /// </summary>
        public static MouseEventsProxy Mouse => Mod.ChainsawInventory.GetComponent<MouseEventsProxy>();

        /// <summary>
        /// Instantiate gives a "(Clone)"-suffixed copy of the item's held prefab, and
        /// InitializeHeldItem parents it under Props. Only then does the equipped event fire with
        /// the item and its id. An id without a prefab makes the stub's Instantiate throw.
        /// </summary>
        public static void Equip(ItemInstance item)
        {
            Held = Object.Instantiate(ItemTools.GetHeldPrefab(item._itemID));
            Props.InitializeHeldItem(Held, item);
            LocalPlayer.Inventory.OnItemEquippedEvent.Invoke(item, item._itemID);
        }

        /// <summary>
        /// Only fires the event; Held keeps pointing at the last clone.
        /// </summary>
        public static void Unequip(ItemInstance item) => LocalPlayer.Inventory.OnItemUnequippedEvent.Invoke(item, item._itemID);

        public static void ChangeSettings(params string[] settings)
        {
            foreach (var setting in settings)
            {
                // Splitting at the first '=' only keeps colour values whole:
                // "chainemissID=1,0,0,1" gives "chainemissID" and "1,0,0,1". Text without '=' has
                // no second part and throws, and an unknown identifier throws in
                // SettingsRegistry.Set.
                var parts = setting.Split('=', 2);
                SettingsRegistry.Set(parts[0], parts[1]);
            }
        }

        /// <summary>
        /// Runs whatever delegate the mod's OnWorldUpdatedCallback held when ModLoader.Load
        /// subscribed it.
        /// </summary>
        public static void WorldUpdate() => SdkEvents.OnWorldUpdate.Invoke();

        /// <summary>
        /// Null when nothing is held or the held item has no direct child of that name.
        /// </summary>
        public static GameObject HeldModel => Held?.transform.Find("Skeletal_Chainsaw(Clone)")?.gameObject;

        /// <summary>
        /// Gives "none" for null; otherwise the model must have a MeshRenderer, a parent and an
        /// active Light in its tree, or this throws. Reading sharedMaterial rather than material
        /// avoids giving the renderer its own copy.
        /// </summary>
        static string Describe(GameObject model)
        {
            if (model == null) return "none";
            var material = model.GetComponent<MeshRenderer>().sharedMaterial;
            var light = model.GetComponentInChildren<Light>();
            return $"{model.name} under {model.transform.parent.gameObject.name}, layer {model.layer}, rotation {model.transform.localRotation.eulerAngles}, "
                + $"shader {material.shader?.name}, emission {material.EmissiveColor}, light {light.color} x {light.intensity}";
        }

        /// <summary>
        /// Prints the stamina rate, then the drain rate, or "-" for a null object or one without
        /// the controller.
        /// </summary>
        static string Rates(GameObject held) => held?.GetComponent<ChainsawWeaponController>() is { } c ? $"{c._holdAttackStaminaRate}/{c._powerDrainRate}" : "-";

        static void PrintPage()
        {
            Console.WriteLine($"  page {Config.Category.DisplayName} ({Config.Category.FileName}):");
            // A header, when present, gets its own line above the entry, which prints its
            // identifier, display name, value and any range.
            foreach (var (header, entry) in SettingsRegistry.Page) Console.WriteLine((header == null ? "" : $"    {header}\n") + $"    {entry}");
        }

        static void Report(string step)
        {
            // A missing stock mesh prints as an empty value, not as false.
            var stock = Held?.transform.Find("TacticalChainsawAnimated(Clone)")?.Find("TacticalChainsaw");
            Console.WriteLine($"== {step}\n  held {Held?.name ?? "nothing"}: stock mesh active {stock?.gameObject.active}, battery active {Held?.transform.Find("BatteryPack")?.gameObject.active}, model {Describe(HeldModel)}");
            // "stock renderable gone" is true once the ItemRenderable component has been removed
            // from its object, which itself stays.
            Console.WriteLine($"  inventory: stock renderable gone {LayoutItem.transform.Find("ItemRenderable").GetComponent<ItemRenderable>() == null}, hovered {LayoutItem.IsHovered}, model {Describe(Mod.ChainsawInventory)}");
            // Comparing the held clone with the prefab shows whether new rates reached only the
            // prefab or also the item in hand.
            Console.WriteLine($"  chainsaw equipped {Mod.chainsawEquipped}; stamina/drain of held item {Rates(Held)}, of held prefab {Rates(ItemTools.GetHeldPrefab(394))}");
        }

        /// <summary>
        /// The command-line settings are applied while the pause menu is open, so the world update
        /// that follows can apply them live. The equip after closing the menu then shows what a
        /// fresh clone of the prefab carries.
        /// </summary>
        public static void Main(string[] args)
        {
            BuildWorld();
            StartGame();
            PrintPage();
            Report("game started and activated");
            Mouse.OnMouseEnter();
            Report("mouse enters the inventory model");
            Mouse.OnMouseExit();
            Report("mouse exits the inventory model");
            Equip(Chainsaw);
            Report("equip 394");
            PauseMenu.IsActive = true;
            ChangeSettings(args);
            PrintPage();
            Report("pause menu open, settings changed");
            WorldUpdate();
            Report("one world update in the pause menu");
            PauseMenu.IsActive = false;
            Equip(Chainsaw);
            Report("pause menu closed, equip 394");
            // Item 7 is equipped on top of the chainsaw before the chainsaw is unequipped, so the
            // last report shows the equipped flag after both events.
            Equip(Other);
            Report($"equip item {Other._itemID}");
            Unequip(Chainsaw);
            Report("unequip 394");
        }
    }
}
