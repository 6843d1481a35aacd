/*
 * Replaces the model of item 394 with a prefab from an asset bundle, both in the player's hand and
 * in the inventory view, and applies the user's color, light and weapon settings to it. A Harmony
 * postfix builds the held copy whenever the game initializes a held item, and `OnGameActivated`
 * builds the inventory copy. Equip events push settings into the inventory copy and into the held
 * prefab's controller. `OnWorldUpdate` reapplies changed settings while the pause menu is open.
 * All shared state lives in static fields, so only one held copy and one inventory copy are
 * tracked at a time.
 */
using HarmonyLib;
using Sons.Gui;
using SonsSdk;
using SonsSdk.Attributes;
using SonsSdk.CommonExtensions;
using TheForest.Items;
using System;
using UnityEngine;
using System.Linq;
using TheForest.Items.Definitions;
using Sons.Inventory;
using TheForest.Utils;
using RedLoader;
using SonsSdk.Attributes.ModSetup;
using SkeletalChainsaw;
using soundbin;
using Il2CppInterop.Runtime;
using Endnight.Utilities;
using TheForest.Items.Inventory;
using Behaviour = UnityEngine.Behaviour;
using Il2CppCollections = Il2CppSystem.Collections;
using Il2CppSystem.Collections;
using SonsSdk.SaveSystem;
using UnityEngine.SceneManagement;
using static TheForest.Utils.LocalPlayer;
using TheForest.Items.World;
using Il2CppSystem.Collections.Generic;
using Il2CppSystem.Linq;
using Il2CppSystem.Runtime.Remoting.Messaging;
using TheForest.Player.Headlamp;
using System.Text.Json.Nodes;
using Sons.Player;
using SonsSdk.ConsoleSystem.Attributes;
using System.CommandLine;
using Sons.Item.PressurizedFluid;
using TheForest.Modding;
using Sons.Weapon;
using static HarmonyLib.Code;
using Il2CppGame.Environment.Water;
using static UnityEngine.ParticleSystem;
using Sons.Objectives;
using SonsSdk.Assets;
using SUI;
using Endnight.Extensions;
using Il2CppMono.Security.Authenticode;
using Il2CppSystem.Security.AccessControl;
using Il2CppSystem.Xml;
using soundbin.Utils;
using Sons.Gui.Console;
using TheForest.Utils.Settings;

namespace SkeletalChainsaw
{
    /// <summary>
    /// The bundle attribute and asset reference fill `SkeltalCPrefab`, which both model copies are
    /// cloned from.
    /// </summary>
    [AssetBundle("skeletalchainsawbundle")]
    public static class SkeletalCAssetBundle
    {
        [AssetReference("Assets/AssetPackage/Skeletal_Chainsaw.prefab")]
        public static GameObject SkeltalCPrefab { get; set; }
    }

    /// <summary>
    /// Runs after `InventoryProps.InitializeHeldItem`, which hands over the newly built held object
    /// as `newInstance`.
    /// </summary>
    [HarmonyPatch(typeof(InventoryProps), nameof(InventoryProps.InitializeHeldItem))]
    public static class PatchItemRenderableTagInstantiate
    {
        /// <summary>
        /// These are the last values written to the held copy; they are static, so they outlive
        /// each call.
        /// </summary>
        public static Color colorValuemesh;
        public static Color colorValuelight;
        public static float colorValueintensity;
        /// <summary>
        /// Each new held copy overwrites this reference, so only the most recent one is kept.
        /// </summary>
        public static GameObject SkeletalCInstance;
        public static void Postfix(InventoryProps __instance, GameObject newInstance, ItemInstance itemInstance)
        {
            if (itemInstance._itemID != 394)
            {
                return;
            }

            var chainsawMesh = newInstance.transform.Find("TacticalChainsawAnimated(Clone)").Find("TacticalChainsaw");
            // If the stock mesh is already hidden, an earlier run has replaced it on this object,
            // and returning avoids stacking a second prefab.
            if (!chainsawMesh.gameObject.active) 
            {
                return;
            }
            chainsawMesh.gameObject.SetActive(false);
            newInstance.transform.Find("BatteryPack").gameObject.SetActive(false);


            SkeletalCInstance = GameObject.Instantiate(SkeletalCAssetBundle.SkeltalCPrefab);
            // Passing false keeps the prefab's own local position and rotation relative to the
            // held object, instead of its world placement.
            SkeletalCInstance.transform.SetParent(newInstance.transform, false);

            var skeletalCMat = SkeletalCInstance.GetComponent<MeshRenderer>();
            // Changing the shared material's shader affects every renderer that uses that
            // material, the inventory copy included.
            skeletalCMat.sharedMaterial.shader = Shader.Find("Sons/HDRPLit");

            colorValuemesh = Config.ChainsawColor.Value;
            // Reading `.material` gives this renderer its own material instance, so the emission
            // color set here leaves the shared material untouched.
            SkeletalCInstance.GetComponent<MeshRenderer>().material.SetEmissiveColor(colorValuemesh);

            colorValuelight = Config.ChainsawColor.Value;
            SkeletalCInstance.GetComponentInChildren<Light>().color = colorValuelight;
            colorValueintensity = Config.Chainsawlight.Value;
            SkeletalCInstance.GetComponentInChildren<Light>().intensity = colorValueintensity;

        }
    }

    public class SkeletalChainsaw : SonsMod
    {
        public static float intensityValue;
        public static float staminavalue;
        public static float powervalue;
        public static Color colorValue;
        public static GameObject ChainsawInventory;

        public static bool chainsawEquipped;
        public static ChainsawWeaponController chainsawWeaponCont;

        protected override void OnGameStart()
        {
            // Each game start adds these two listeners to the local player's inventory.
            LocalPlayer.Inventory.OnItemEquippedEvent.AddListener(new Action<ItemInstance, int>(OnItemEquipped));
            LocalPlayer.Inventory.OnItemUnequippedEvent.AddListener(new Action<ItemInstance, int>(OnItemUnEquipped));
        }

        public SkeletalChainsaw()
        {
            // Registers the per-update world callback; `HarmonyPatchAll` applies the postfix class
            // above.
            OnWorldUpdatedCallback = OnWorldUpdate;
            HarmonyPatchAll = true;
        }

        protected override void OnInitializeMod()
            => Config.Init();


        protected override void OnSdkInitialized()
        {
            SdkEvents.OnGameActivated.Subscribe(OnGameActivated);
            // Builds the settings UI from the config entries declared on `Config`.
            SUI.SettingsRegistry.CreateSettings(this, null, typeof(Config));
        }

        void OnGameActivated()
        {
            // Takes the first layout item of the group for item 394; `First` throws if no such
            // group exists.
            InventoryLayoutItem layoutItem = LocalPlayer.Inventory.GetComponentsInChildren<InventoryLayoutItemGroup>(true).First(x => x._itemId == 394)._layoutItems._items[0];

            var itemRenderable = layoutItem.transform.Find("ItemRenderable");
            // Removing the game's renderable component leaves its transform as a mount point for
            // the new model.
            UnityEngine.Object.Destroy(itemRenderable.GetComponent<Sons.Items.Core.ItemRenderable>());

            ChainsawInventory = SkeletalCAssetBundle.SkeltalCPrefab.Instantiate<GameObject>(false);
            var t = ChainsawInventory.transform;
            // `SetParent` keeps the world position, which is why the local position and rotation
            // are reset right after; Euler(-90, 0, -3) orients the prefab within the slot.
            t.SetParent(itemRenderable);
            t.localPosition = new Vector3(0f, 0f, 0f);
            t.localRotation = Quaternion.Euler(-90f, 0f, -3f);
            ChainsawInventory.layer = LayerMask.NameToLayer("Inventory");

            // The proxy forwards mouse enter, over and exit to the layout item, so hovering the
            // new model behaves like hovering the original item.
            MouseEventsProxy proxy = ChainsawInventory.AddComponent<MouseEventsProxy>();
            proxy._mouseEnterEvent.AddListener(new Action(layoutItem.OnMouseEnter));
            proxy._mouseOverEvent.AddListener(new Action(layoutItem.OnMouseOver));
            proxy._mouseExitEvent.AddListener(new Action(layoutItem.OnMouseExit));

            var inventoryRenderer = ChainsawInventory.GetComponent<MeshRenderer>();
            inventoryRenderer.sharedMaterial.shader = Shader.Find("Sons/HDRPLit");
        }

        /// <summary>
        /// This handler checks the instance's own ID, while the unequip handler checks the ID
        /// argument instead.
        /// </summary>
        void OnItemEquipped(ItemInstance itemInstance, int itemID)
        {
            if (itemInstance != null)
            {
                if (itemInstance._itemID == 394)
                {
                    chainsawEquipped = true;

                    colorValue = Config.ChainsawColor.Value;
                    // Recolors the inventory copy only; the held copy gets its colors from the
                    // postfix when it is built.
                    ChainsawInventory.GetComponent<MeshRenderer>().material.SetEmissiveColor(colorValue);

                    ChainsawInventory.GetComponentInChildren<Light>().color = colorValue;
                    intensityValue = Config.Chainsawlight.Value;
                    ChainsawInventory.GetComponentInChildren<Light>().intensity = intensityValue;

                    staminavalue = Config.ChainsawNoStam.Value;
                    // The held prefab's controller, so the next equip carries the saved stamina and
                    // power settings.
                    chainsawWeaponCont = SonsSdk.ItemTools.GetHeldPrefab(394)?.GetComponentInChildren<ChainsawWeaponController>();
                    // The stamina and drain rates are written only when a held prefab with a
                    // controller exists.
                    if (chainsawWeaponCont != null)
                    {
                        chainsawWeaponCont._holdAttackStaminaRate = staminavalue;
                        powervalue = Config.ChainsawPowerDrain.Value;
                        chainsawWeaponCont._powerDrainRate = powervalue;
                    }
                }
                return;
            }
        }

        void OnItemUnEquipped(ItemInstance itemInstance, int ItemID)
        {
            if (ItemID == 394)
            {
                chainsawEquipped = false;
                return;
            }
        }

        /// <summary>
        /// Every branch requires the pause menu to be open, and each setting is reapplied only once
        /// its entry reports a change, so settings edited during play take effect from the pause
        /// screen.
        /// </summary>
        public static void OnWorldUpdate()
        {
            if (PauseMenu.IsActive)
            {
                if (Config.Chainsawlight.HasChanged)
                {
                    // The light is looked up by object name rather than through the stored
                    // instances; `GameObject.Find` returns a single active match.
                    GameObject skullLight = GameObject.Find("SkullLight");
                    if (skullLight != null)
                    {
                        intensityValue = Config.Chainsawlight.Value;
                        skullLight.GetComponent<Light>().intensity = intensityValue;
                    }
                }
            }

            // Fetched once and shared by the two controller updates below.
            var heldPrefab = SonsSdk.ItemTools.GetHeldPrefab(394);
            if (PauseMenu.IsActive && heldPrefab != null)
            {
                if (Config.ChainsawNoStam.HasChanged)
                {
                    // This overwrites the same static controller reference that `OnItemEquipped`
                    // sets.
                    chainsawWeaponCont = heldPrefab.GetComponentInChildren<ChainsawWeaponController>();

                    if (chainsawWeaponCont != null)
                    {
                        staminavalue = Config.ChainsawNoStam.Value;
                        chainsawWeaponCont._holdAttackStaminaRate = staminavalue;
                    }
                }
            }

            if (PauseMenu.IsActive && heldPrefab != null)
            {
                if (Config.ChainsawPowerDrain.HasChanged)
                {
                    var chainsawWeaponCont2 = heldPrefab.GetComponentInChildren<ChainsawWeaponController>();

                    if (chainsawWeaponCont2 != null)
                    {
                        powervalue = Config.ChainsawPowerDrain.Value;
                        chainsawWeaponCont2._powerDrainRate = powervalue;
                    }
                }
            }


            if (PauseMenu.IsActive)
            {
                if (Config.ChainsawColor.HasChanged)
                {
                    // A color change is applied in two blocks under the same condition: first to
                    // the light here, then to the model's emission below.
                    GameObject skullLight = GameObject.Find("SkullLight");
                    if (skullLight != null)
                    {
                        colorValue = Config.ChainsawColor.Value;
                        skullLight.GetComponent<Light>().color = colorValue;
                    }
                }
            }
            if (PauseMenu.IsActive)
            {
                if (Config.ChainsawColor.HasChanged)
                {
                    // `GameObject.Find` returns one object with this name, so only that copy's
                    // emission color changes.
                    GameObject chainsawModel = GameObject.Find("Skeletal_Chainsaw(Clone)");
                    if (chainsawModel != null)
                    {
                        colorValue = Config.ChainsawColor.Value;
                        chainsawModel.GetComponent<MeshRenderer>().material.SetEmissiveColor(colorValue);
                    }
                }
            }
        }
    }
}
