// Stand-in for the game: its player, inventory, items and pause menu, as far as the mod and the host use them.
using System.Runtime.CompilerServices;
using Sons.Inventory;
using Sons.Player;
using UnityEngine;
using UnityEngine.Events;

namespace Sons.Inventory
{
    public class ItemInstance { public int _itemID; }
}

namespace Sons.Player
{
    public class PlayerInventory : MonoBehaviour
    {
        public UnityEvent<ItemInstance, int> OnItemEquippedEvent = new(), OnItemUnequippedEvent = new();
    }
}

namespace TheForest.Utils
{
    public static class LocalPlayer { public static PlayerInventory Inventory; }
}

namespace TheForest.Items.Inventory
{
    public class InventoryProps : MonoBehaviour
    {
        // Puts the new held item in the player's hand.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializeHeldItem(GameObject newInstance, ItemInstance itemInstance) => newInstance.transform.SetParent(transform, false);
    }

    public class InventoryLayoutItemGroup : MonoBehaviour
    {
        public int _itemId;
        public Il2CppSystem.Collections.Generic.List<InventoryLayoutItem> _layoutItems = new();
    }

    public class InventoryLayoutItem : MonoBehaviour
    {
        public bool IsHovered;
        public void OnMouseEnter() => IsHovered = true;
        public void OnMouseOver() => IsHovered = true;
        public void OnMouseExit() => IsHovered = false;
    }
}

namespace TheForest.Items
{
    public class MouseEventsProxy : MonoBehaviour
    {
        public UnityEvent _mouseEnterEvent = new(), _mouseOverEvent = new(), _mouseExitEvent = new();
        public void OnMouseEnter() => _mouseEnterEvent.Invoke();
        public void OnMouseExit() => _mouseExitEvent.Invoke();
    }
}

namespace Sons.Items.Core
{
    public class ItemRenderable : MonoBehaviour { }
}

namespace Sons.Weapon
{
    public class ChainsawWeaponController : MonoBehaviour { public float _holdAttackStaminaRate, _powerDrainRate; }
}

namespace Sons.Gui
{
    public static class PauseMenu { public static bool IsActive; }
}

namespace Endnight.Extensions
{
    public static class MaterialExtensions
    {
        public static void SetEmissiveColor(this Material material, Color color) => material.EmissiveColor = color;
    }
}

namespace soundbin { class Marker { } }
namespace soundbin.Utils { class Marker { } }
namespace Endnight.Utilities { class Marker { } }
namespace Il2CppGame.Environment.Water { class Marker { } }
namespace TheForest.Items.World { class Marker { } }
namespace TheForest.Items.Definitions { class Marker { } }
namespace TheForest.Items.Core { class Marker { } }
namespace TheForest.Player.Headlamp { class Marker { } }
namespace TheForest.Modding { class Marker { } }
namespace TheForest.UI.Multiplayer { class Marker { } }
namespace TheForest.Utils.Settings { class Marker { } }
namespace Sons.Item.PressurizedFluid { class Marker { } }
namespace Sons.Objectives { class Marker { } }
namespace Sons.Gui.Console { class Marker { } }
namespace Sons.Jobs { class Marker { } }
namespace Sons.Sound { class Marker { } }
