// Stand-in for the Unity engine's GameObject: name, active state, layer, tag, components and the finds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the engine's scene object: it keeps its own component list with the transform
    /// first, registers itself with Engine unless built as a prefab, and answers component lookups,
    /// messages and name finds from that list and the transform hierarchy.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        internal bool keptOnLoad;
        private bool activeSelfValue = true;
        private Transform transformValue;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isPrefab = Engine.BuildingPrefab;
            Type transformType = components == null ? null : components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t));
            transformValue = (Transform)Activator.CreateInstance(transformType ?? typeof(Transform), true);
            transformValue.Attach(this);
            this.components.Add(transformValue);
            if (!isPrefab)
                Engine.Register(this);
            if (components != null)
                foreach (Type t in components)
                    if (!typeof(Transform).IsAssignableFrom(t))
                        AddComponent(t);
        }

        public Transform transform
        {
            get { return transformValue; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is stored here, whereas Unity reports an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted here, whereas Unity throws when a tag is set that is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfValue || isPrefab)
                    return false;
                Transform parent = transformValue.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public bool GetActive()
        {
            return activeSelf;
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue)
                return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive)
                Engine.ActiveChanged(this, isActive);
        }

        internal bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        internal void ReplaceTransform(Transform replacement)
        {
            replacement.Attach(this);
            replacement.CopyFrom(transformValue);
            components[components.IndexOf(transformValue)] = replacement;
            transformValue.destroyed = true;
            transformValue = replacement;
        }

        #region Components
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in required.Types)
                    if (GetComponent(t) == null)
                        AddComponent(t);
            Component component = (Component)Activator.CreateInstance(componentType, true);
            if (component is Transform)
            {
                ReplaceTransform((Transform)component);
                return component;
            }
            component.Attach(this);
            components.Add(component);
            Engine.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        internal T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(this, includeInactive, found);
            return found.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.isPrefab)
                return;
            if (!includeInactive && go.isPrefab && !go.activeSelf)
                return;
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.children.ToArray())
                CollectInChildren(child.gameObject, includeInactive, found);
        }

        internal T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        /// <summary>
        /// includeInactive is ignored and inactive parents are searched too, unlike Unity, which by
        /// default skips components on inactive objects.
        /// </summary>
        internal T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }
        #endregion

        #region Messages
        /// <summary>
        /// Private here, while Unity exposes SendMessage publicly, so in this stub it is reached
        /// only through BroadcastMessage.
        /// </summary>
        private void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
                received |= Engine.CallMessage(behaviour, methodName, value == null ? new object[0] : new[] { value });
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// The options argument is ignored and every object is messaged without requiring a
        /// receiver, so no error is ever logged; Unity logs an error under RequireReceiver when no
        /// component handles the message.
        /// </summary>
        internal void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (GameObject go in transform.children.Select(c => c.gameObject).Prepend(this).ToArray())
                if (go == this)
                    SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
                else
                    go.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }
        #endregion

        #region Find
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in Engine.SceneObjects().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    Transform found = root.transform.Find(parts[1]);
                    if (found != null && found.gameObject.activeInHierarchy)
                        return found.gameObject;
                }
                return null;
            }
            return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        #endregion
    }
}
