// Stand-in for UnityEngine's GameObject (the engine does not run here): components, activation, tags, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            scene = SceneManager.GetActiveScene();
            // Every object gets a RectTransform here, so GetComponent<RectTransform>() finds one
            // anywhere, whereas Unity gives a plain Transform and a RectTransform only to UI
            // objects.
            transform = new RectTransform();
            Attach(transform);
            Engine.objects.Add(this);
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Scene scene { get; internal set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null ? scene != Engine.assetScene : transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string other) => tag == other;
        // A prefab asset's objects are active by their own flags (Unity finds the components of active objects in prefabs).
        internal bool activeInAsset => active && (transform.parent == null ? scene == Engine.assetScene : transform.parent.gameObject.activeInAsset);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.ApplyActivation(transform);
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
            var component = (Component)Activator.CreateInstance(type, true);
            FillSerialized(component);
            Attach(component);
            if (activeInHierarchy) Engine.ApplyActivation(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault(c => (c as Object));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && c);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => components.OfType<T>().Where(c => (c as Object)).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transform.Subtree().Where(t => includeInactive || t.gameObject.activeInHierarchy || t.gameObject.activeInAsset)
                .SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var behaviour in GetComponents<MonoBehaviour>()) Engine.Call(behaviour, methodName, value);
        }

        public static GameObject Find(string name)
        {
            // Only exact names match here; Unity's GameObject.Find also takes a name with '/' as a
            // path down the hierarchy.
            return Engine.objects.FirstOrDefault(go => go && go.activeInHierarchy && go.name == name);
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An unknown tag gives an empty array in this stub, unlike Unity, which throws a
            // UnityException for a tag that is not defined.
            return Engine.objects.Where(go => go && go.activeInHierarchy && go.tag == tag).ToArray();
        }

        internal GameObject CloneTree(Dictionary<object, object> map)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, active = false };
            map[this] = copy;
            map[transform] = copy.transform;
            CopyFields(transform, copy.transform, map);
            foreach (var component in components.Where(c => !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(clone);
                map[component] = clone;
            }
            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.CloneTree(map).transform.SetParent(copy.transform, false);
            }
            copy.activeAfterClone = active;
            return copy;
        }

        internal bool activeAfterClone;

        internal void Activate()
        {
            foreach (var t in transform.Subtree()) t.gameObject.active = t.gameObject.activeAfterClone;
            Engine.ApplyActivation(transform);
        }
    }
}
