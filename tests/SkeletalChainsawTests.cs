/*
 * Plays the mod through Session under xUnit. Each test gets a fresh world and a newly loaded mod
 * from the constructor, then changes settings, equips, hovers or runs world updates, and checks
 * the held and inventory models and the chainsaw controller's rates. Together the tests pin down
 * the settings page and its clamping, the swap of the held model on equip, the inventory model's
 * place and hover forwarding, and that changes made outside the pause menu are only taken up by
 * the next equip.
 */
using System.Linq;
using Example;
using Sons.Gui;
using Sons.Items.Core;
using Sons.Weapon;
using SonsSdk;
using SUI;
using UnityEngine;
using Xunit;
using Config = SkeletalChainsaw.Config;
using Mod = SkeletalChainsaw.SkeletalChainsaw;

// One class: the worlds share static state, so they are played one at a time.
public class SkeletalChainsawTests
{
    /// <summary>
    /// White is the default colour of the emission and the light; Red is what
    /// "chainemissID=1,0,0,1" parses to.
    /// </summary>
    static readonly Color White = new(1, 1, 1, 1), Red = new(1, 0, 0, 1);
    /// <summary>
    /// One change to every entry, each inside its range: light 5000, colour red, stamina 3 and
    /// drain 1.
    /// </summary>
    static readonly string[] AllChanged = { "lightintensityID=5000", "chainemissID=1,0,0,1", "stamconfigID=3", "powerdrainID=1" };

    /// <summary>
    /// xUnit builds a new instance for each test, so every test runs on a rebuilt world with the
    /// mod loaded again.
    /// </summary>
    public SkeletalChainsawTests()
    {
        Session.BuildWorld();
        Session.StartGame();
    }

    /// <summary>
    /// Returns the emission of the model's shared material, then the colour and intensity of the
    /// first active light in its tree; a model without a light throws.
    /// </summary>
    static (Color, Color, float) Look(GameObject model)
    {
        var light = model.GetComponentInChildren<Light>();
        return (model.GetComponent<MeshRenderer>().sharedMaterial.EmissiveColor, light.color, light.intensity);
    }

    static (float, float) Rates(GameObject held)
    {
        var controller = held.GetComponent<ChainsawWeaponController>();
        return (controller._holdAttackStaminaRate, controller._powerDrainRate);
    }

    [Fact]
    public void LoadingBuildsTheSettingsPage()
    {
        Assert.Equal("Skeletal Chainsaw.cfg", Config.Category.FileName);
        // The header note sits on the fourth row, the colour entry.
        Assert.Equal("lightintensityID powerdrainID stamconfigID chainemissID", string.Join(" ", SettingsRegistry.Page.Select(row => row.Entry.Identifier)));
        Assert.StartsWith("Note: Weapon requires a reequip", SettingsRegistry.Page[3].Header);
        Assert.Equal((13000f, 0.6667f, 12.5f, White), (Config.Chainsawlight.Value, Config.ChainsawPowerDrain.Value, Config.ChainsawNoStam.Value, Config.ChainsawColor.Value));
        // Out-of-range text is held to the range: 99999 becomes the maximum 30000, 9 becomes
        // 1.6667 and -1 becomes 0.
        Session.ChangeSettings("lightintensityID=99999", "powerdrainID=9", "stamconfigID=-1");
        Assert.Equal((30000f, 1.6667f, 0f), (Config.Chainsawlight.Value, Config.ChainsawPowerDrain.Value, Config.ChainsawNoStam.Value));
    }

    [Fact]
    public void EquippingTheChainsawSwapsTheHeldModel()
    {
        // Settings changed before the equip are already in force on the new held model.
        Session.ChangeSettings("lightintensityID=5000", "chainemissID=1,0,0,1");
        Session.Equip(Session.Chainsaw);
        Assert.False(Session.Held.transform.Find("TacticalChainsawAnimated(Clone)").Find("TacticalChainsaw").gameObject.active);
        Assert.False(Session.Held.transform.Find("BatteryPack").gameObject.active);
        Assert.Equal("Sons/HDRPLit", Session.HeldModel.GetComponent<MeshRenderer>().sharedMaterial.shader.name);
        Assert.Equal((Red, Red, 5000f), Look(Session.HeldModel));
    }

    [Fact]
    public void ActivationPutsTheModelInTheInventoryAndForwardsHover()
    {
        var model = Mod.ChainsawInventory.transform;
        // The model hangs under the layout item's ItemRenderable object, whose ItemRenderable
        // component is expected to be gone.
        Assert.Same(Session.LayoutItem.transform.Find("ItemRenderable"), model.parent);
        Assert.Null(model.parent.GetComponent<ItemRenderable>());
        // The expected local pose is position zero with rotation (-90, 0, -3), on layer 6, the
        // index of "Inventory" in the stub's layer list.
        Assert.Equal((new Vector3(0, 0, 0), new Vector3(-90, 0, -3), LayerMask.NameToLayer("Inventory")), (model.localPosition, model.localRotation.eulerAngles, model.gameObject.layer));
        // Mouse events on the model's proxy reach the layout item's hover flag.
        Session.Mouse.OnMouseEnter();
        Assert.True(Session.LayoutItem.IsHovered);
        Session.Mouse.OnMouseExit();
        Assert.False(Session.LayoutItem.IsHovered);
    }

    [Fact]
    public void OtherItemsAndAHiddenStockMeshAreLeftAlone()
    {
        // The chainsaw's prefab, initialised with item 7, keeps its battery and gets no model, so
        // the item passed in decides, not the prefab.
        var held = Object.Instantiate(ItemTools.GetHeldPrefab(394));
        Session.Props.InitializeHeldItem(held, Session.Other);
        Assert.True(held.transform.Find("BatteryPack").gameObject.active);
        Assert.Empty(held.GetComponentsInChildren<MeshRenderer>(true));
        Session.Equip(Session.Chainsaw);
        // Initialising the held chainsaw a second time, with its stock mesh already hidden, adds
        // no second model. Passing includeInactive true counts hidden renderers too.
        Session.Props.InitializeHeldItem(Session.Held, Session.Chainsaw);
        Assert.Single(Session.Held.GetComponentsInChildren<MeshRenderer>(true));
    }

    [Fact]
    public void EquipAppliesTheSettingsAndUnequipClearsTheFlag()
    {
        Session.ChangeSettings("lightintensityID=5000", "chainemissID=1,0,0,1", "stamconfigID=4", "powerdrainID=1");
        Session.Equip(Session.Chainsaw);
        Assert.True(Mod.chainsawEquipped);
        Assert.Equal((Red, Red, 5000f), Look(Mod.ChainsawInventory));
        // The rates land on the registered prefab, so every later clone carries them.
        Assert.Equal((4f, 1f), Rates(ItemTools.GetHeldPrefab(394)));
        // A change made in the pause menu, followed by a world update, applies stamina 3. After
        // the menu closes, a change to 2 is taken up by the next equip.
        PauseMenu.IsActive = true;
        Session.ChangeSettings("stamconfigID=3");
        Session.WorldUpdate();
        PauseMenu.IsActive = false;
        Session.ChangeSettings("stamconfigID=2");
        Session.Equip(Session.Chainsaw);
        Assert.Equal(2f, Rates(ItemTools.GetHeldPrefab(394)).Item1);
        // Unequipping another item keeps the flag; only unequipping the chainsaw clears it.
        Session.Equip(Session.Other);
        Session.Unequip(Session.Other);
        Assert.True(Mod.chainsawEquipped);
        Session.Unequip(Session.Chainsaw);
        Assert.False(Mod.chainsawEquipped);
    }

    [Fact]
    public void PauseMenuAppliesChangedSettingsLive()
    {
        Session.Equip(Session.Chainsaw);
        PauseMenu.IsActive = true;
        Session.ChangeSettings(AllChanged);
        Session.WorldUpdate();
        Assert.Equal((Red, Red, 5000f), Look(Mod.ChainsawInventory));
        // The live update reaches the prefab, and the clone from the next equip then carries 3 and
        // 1.
        Assert.Equal((3f, 1f), Rates(ItemTools.GetHeldPrefab(394)));
        PauseMenu.IsActive = false;
        Session.Equip(Session.Chainsaw);
        Assert.Equal((3f, 1f), Rates(Session.Held));
    }

    [Fact]
    public void WithThePauseMenuClosedNothingIsApplied()
    {
        Session.Equip(Session.Chainsaw);
        Session.ChangeSettings(AllChanged);
        Session.WorldUpdate();
        // Outside the pause menu, a world update leaves the inventory model and the prefab at
        // their defaults: white, 13000, and 12.5 and 0.6667.
        Assert.Equal((White, White, 13000f), Look(Mod.ChainsawInventory));
        Assert.Equal((12.5f, 0.6667f), Rates(ItemTools.GetHeldPrefab(394)));
    }
}
