// Stand-in for the Unity engine (not Unity): objects, game objects, components and transforms,
// with Unity's runtime behaviour for activation, instantiation, destruction and lookup.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool Destroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        /// <summary>
        /// As in Unity, a destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            var aNull = a is null || a.Destroyed;
            var bNull = b is null || b.Destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && Destroyed;

        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, position, rotation);
        }

        /// <summary>
        /// Destroys a game object with its children: OnDisable, then OnDestroy.
        /// </summary>
        public static void Destroy(Object target)
        {
            // Only a game object is destroyed here; a component passed in is left in place, unlike
            // Unity, which removes that component. The object is also torn down at once, so it
            // equals null right after this call, whereas Unity waits until the current frame's
            // update loop has ended.
            if (!(target is GameObject gameObject) || gameObject.Destroyed)
                return;
            if (gameObject.activeInHierarchy && !gameObject.Template)
                Engine.Deactivate(gameObject);
            DestroyTree(gameObject);
            gameObject.transform.SetParent(null);
        }

        private static void DestroyTree(GameObject gameObject)
        {
            foreach (var child in gameObject.transform.Children.ToList())
                DestroyTree(child.gameObject);
            foreach (var b in gameObject.Components.OfType<MonoBehaviour>().Where(b => b.Awoken).ToList())
                Engine.Call(b, "OnDestroy");
            foreach (var c in gameObject.Components)
                c.Destroyed = true;
            gameObject.Destroyed = true;
            Engine.World.Remove(gameObject);
            Engine.Invokes.RemoveAll(i => i.owner.gameObject == gameObject);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var gameObject = target as GameObject ?? (target as Component)?.gameObject;
            if (gameObject != null)
                gameObject.Persistent = true;
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var objects = Engine.World.Where(g => includeInactive || g.activeInHierarchy);
            if (typeof(T) == typeof(GameObject))
                return objects.Cast<T>().ToArray();
            return objects.SelectMany(g => g.Components.OfType<T>()).ToArray();
        }

        /// <summary>
        /// Copies a game object with its children and components, as Unity's Instantiate does:
        /// references inside the copied tree point at the copies, lists are copied, and events
        /// keep none of the original's runtime listeners.
        /// </summary>
        private static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, null, map);
            copy.name = source.name + "(Clone)";
            if (position.HasValue)
                copy.transform.position = position.Value;
            if (rotation.HasValue)
                copy.transform.rotation = rotation.Value;
            foreach (var component in map.Values.OfType<Component>())
                Remap(component, map);
            if (copy.activeInHierarchy && !Engine.Building && !Engine.Templating)
                Engine.Activate(copy);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag };
            copy.SetActiveFlag(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.position = source.transform.position;
            copy.transform.rotation = source.transform.rotation;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.SetParent(parent);
            foreach (var component in source.Components.Where(c => !(c is Transform)))
            {
                // MemberwiseClone copies every field, private and unserialized ones too, whereas
                // Unity's copy carries only serialized fields and leaves the others at their
                // defaults.
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                (clone as MonoBehaviour)?.ResetState();
                copy.Components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in source.transform.Children)
                CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        private static void Remap(Component component, Dictionary<Object, Object> map)
        {
            for (var type = component.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(component);
                    // Arrays are not generic types, so an array field stays shared with the
                    // original and its items still point at the original's objects, whereas Unity
                    // gives the copy its own array with the references remapped.
                    if (value is Object o && map.TryGetValue(o, out var mapped))
                        field.SetValue(component, mapped);
                    else if (value is UnityEventBase)
                        field.SetValue(component, Activator.CreateInstance(value.GetType()));
                    else if (value is IList list && value.GetType().IsGenericType)
                    {
                        var copy = (IList)Activator.CreateInstance(value.GetType());
                        foreach (var item in list)
                            copy.Add(item is Object io && map.TryGetValue(io, out var m) ? m : item);
                        field.SetValue(component, copy);
                    }
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool Persistent;
        internal readonly bool Template;
        private bool active = true;

        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            Template = Engine.Templating;
            transform = new Transform { gameObject = this };
            Components.Add(transform);
            if (!Template)
                Engine.World.Add(this);
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool Live => !Template && !Engine.Building && !Destroyed;

        internal void SetActiveFlag(bool value)
        {
            active = value;
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            var was = activeInHierarchy;
            active = value;
            if (!Live)
                return;
            if (!was && activeInHierarchy)
                Engine.Activate(this);
            else if (was && !activeInHierarchy)
                Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            Components.Add(component);
            if (Live && activeInHierarchy && component is MonoBehaviour)
                Engine.Activate(this);
            return component;
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }

        public bool CompareTag(string tagName) => tag == tagName;

        /// <summary>
        /// Finds an active object by name, the first made when several share it.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.World.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>
        /// Calls the named method on every script of this object that has one.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            var received = false;
            foreach (var b in Components.OfType<MonoBehaviour>().ToList())
                received |= Engine.Call(b, methodName, value);
            if (!received)
                Debug.LogError($"SendMessage {methodName} has no receiver on {name}!");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>()
        {
            if (!gameObject.activeInHierarchy)
                return default;
            var own = GetComponent<T>();
            if (own != null)
                return own;
            foreach (var child in transform.Children)
            {
                var found = child.GetComponentInChildren<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        public bool CompareTag(string tagName) => gameObject.CompareTag(tagName);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();

        /// <summary>
        /// Each transform keeps its own position, rotation and scale, so moving a parent leaves its
        /// children where they were, unlike Unity, where children follow their parent.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get; private set; }

        public int childCount => Children.Count;

        public Transform GetChild(int index) => Children[index];

        public void SetParent(Transform newParent)
        {
            var was = gameObject.activeInHierarchy;
            parent?.Children.Remove(this);
            parent = newParent;
            newParent?.Children.Add(this);
            if (!gameObject.Live)
                return;
            if (!was && gameObject.activeInHierarchy)
                Engine.Activate(gameObject);
            else if (was && !gameObject.activeInHierarchy)
                Engine.Deactivate(gameObject);
        }

        public void DetachChildren()
        {
            foreach (var child in Children.ToList())
                child.SetParent(null);
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                if (this is MonoBehaviour b && gameObject.Live && gameObject.activeInHierarchy)
                {
                    if (value)
                        Engine.Activate(gameObject);
                    else
                        b.TurnOff();
                }
            }
        }
    }
}
