/*
 * Defines the mod's four user settings in one file-backed category and exposes them as static
 * entries that other code reads through `.Value`. `Init` must run before any entry is read,
 * because every property stays unset until then.
 */
using RedLoader;
using SonsSdk.Attributes;
using TMPro;
using Sons.Gui;
using UnityEngine;

namespace SkeletalChainsaw
{
    public static class Config
    {
        public static ConfigCategory Category { get; private set; }
        public static ConfigEntry<float> Chainsawlight { get; private set; }
        public static ConfigEntry<float> ChainsawPowerDrain { get; private set; }
        public static ConfigEntry<float> ChainsawNoStam { get; private set; }
        /// <summary>
        /// The attribute places its note in the settings screen at the color entry, so the reequip
        /// hint appears with this mod's options.
        /// </summary>
        [SettingsUiHeader("Note: Weapon requires a reequip for power and stamina stat changes to take effect.", TextAlignmentOptions.MidlineLeft, true)]
        public static ConfigEntry<Color> ChainsawColor { get; private set; }
        public static void Init()
        {
            Category = ConfigSystem.CreateFileCategory("Skeletal Chainsaw Settings", "Skeletal Chainsaw Settings", "Skeletal Chainsaw.cfg");

            Chainsawlight = Category.CreateEntry(
                "lightintensityID",
                13000f,
                "Chainsaw Light Intensity",
"How bright is the Chainsaw Light?");
            // Limits the light setting to 0–30000; the default of 13000 sits inside that span.
            Chainsawlight.SetRange(0f, 30000f);

            ChainsawPowerDrain = Category.CreateEntry(
                "powerdrainID",
                0.6667f,
                "Chainsaw Battery Drain Rate",
"Adjust the rate at which batteries drain while using the chainsaw.");
            ChainsawPowerDrain.SetRange(0f, 1.6667f);

            ChainsawNoStam = Category.CreateEntry(
             "stamconfigID",
             12.5f,
             "Chainsaw Stamina Cost(During hold attacks)",
"Adjusts the stamina usage during hold attacks. Requires requip to function.");
            // The default of 12.5 equals the upper bound, so this setting can only lower the
            // hold-attack stamina cost, down to zero.
            ChainsawNoStam.SetRange(0f, 12.5f);

            // No range is set for the color; opaque white is the default.
            ChainsawColor = Category.CreateEntry(
            "chainemissID",    
            new Color(1f, 1f, 1f, 1f),
            " Emission Color",
"What color is the texture and light emissions?");

        }
    }
}
