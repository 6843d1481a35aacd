// Stand-in for the Unity engine: a scene of game objects with components, no rendering.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal Object Copy() => (Object)MemberwiseClone();
        /// <summary>
        /// Only a GameObject can be cloned here; Unity's Instantiate clones any Object, a component
        /// together with its object.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var clone = (original as GameObject).Clone();
            clone.name += "(Clone)";
            return clone as T;
        }
        /// <summary>
        /// Only a component is removed, and at once. Unity also destroys GameObjects and does so at
        /// the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is Component component) component.gameObject.components.Remove(component);
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> All = new();
        internal readonly List<Component> components = new();
        internal bool asset;
        public readonly Transform transform;
        public int layer;
        public bool active = true;
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            All.Add(this);
        }
        bool ActiveInHierarchy => active && (transform.parent == null || transform.parent.gameObject.ActiveInHierarchy);
        public void SetActive(bool value) => active = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => !includeInactive && !active ? new T[0]
            : components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }
        // The first active object in the scene; assets are not in the scene.
        public static GameObject Find(string name) => All.FirstOrDefault(g => g.name == name && !g.asset && g.ActiveInHierarchy);
        internal GameObject Clone()
        {
            var clone = new GameObject(name) { layer = layer, active = active };
            (clone.transform.localPosition, clone.transform.localRotation) = (transform.localPosition, transform.localRotation);
            foreach (var component in components)
            {
                var copy = (Component)component.Copy();
                copy.gameObject = clone;
                clone.components.Add(copy);
            }
            foreach (var child in transform.children) child.gameObject.Clone().transform.SetParent(clone.transform, false);
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Quaternion localRotation;
        public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);
        // No world pose is kept here, so worldPositionStays changes nothing.
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class Behaviour : Component { }
    public class MonoBehaviour : Behaviour { }
    public class ParticleSystem : Component { }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial = new();
        bool ownMaterial;
        // The first use gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!ownMaterial) (sharedMaterial, ownMaterial) = ((Material)sharedMaterial.Copy(), true);
                return sharedMaterial;
            }
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color EmissiveColor;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, where Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new() { name = name };
    }

    public class Light : Behaviour
    {
        public Color color;
        public float intensity;
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public record struct Vector3(float x, float y, float z)
    {
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion Euler(float x, float y, float z) => new() { eulerAngles = new(x, y, z) };
    }

    public struct LayerMask
    {
        // Unity's built-in layers, then the game's own.
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Inventory" };
        public static int NameToLayer(string layerName) => Array.IndexOf(layers, layerName);
    }
}

namespace UnityEngine.Events
{
    public class UnityAction
    {
        internal Action action;
        public static implicit operator UnityAction(Action action) => new() { action = action };
    }

    public class UnityAction<T0, T1>
    {
        internal Action<T0, T1> action;
        public static implicit operator UnityAction<T0, T1>(Action<T0, T1> action) => new() { action = action };
    }

    public class UnityEvent
    {
        Action listeners;
        public void AddListener(UnityAction call) => listeners += call.action;
        public void Invoke() => listeners?.Invoke();
    }

    public class UnityEvent<T0, T1>
    {
        Action<T0, T1> listeners;
        public void AddListener(UnityAction<T0, T1> call) => listeners += call.action;
        public void Invoke(T0 arg0, T1 arg1) => listeners?.Invoke(arg0, arg1);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Loading a scene replaces every object of the one before.
        public static void LoadScene(string sceneName) => GameObject.All.Clear();
    }
}
