// Stand-in for UnityEngine.Object (the engine does not run here): identity, destroyed-equals-null, Instantiate, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None, InstanceID }
    public enum FindObjectsInactive { Exclude, Include }

    public class Object
    {
        static int lastId;
        readonly int instanceId = ++lastId;
        internal bool destroyed;
        string objectName;

        public virtual string name { get => objectName; set => objectName = value; }
        public override string ToString() => name;
        public override int GetHashCode() => instanceId;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public static implicit operator bool(Object o) => o is object && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj, float t = 0f)
        {
            if (!obj) return;
            if (t > 0f) Engine.Delay(t, () => Destroy(obj));
            else Engine.pendingDestroy.Add(obj);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored and assets are destroyed too; Unity refuses to destroy
        /// an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object carries its whole root along here; Unity applies this only to root
            // GameObjects and warns otherwise.
            if (go) go.transform.root.gameObject.scene = Engine.dontDestroyScene;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null);
        /// <summary>
        /// worldPositionStays is ignored: the clone always keeps its local position under the
        /// parent, which Unity does only for false.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            return Clone(original, parent, go => { go.transform.position = position; go.transform.rotation = rotation; });
        }
        public static Object Instantiate(Object original, Transform parent = null) => Clone(original, parent, null);

        static Object Clone(Object original, Transform parent, Action<GameObject> place)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return CloneAsset(original);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = source.CloneTree(map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Value is Component component && !(component is Transform)) CopyFields(pair.Key, component, map);
            }
            copy.transform.SetParent(parent, false);
            if (parent == null) copy.transform.localPosition = source.transform.localPosition;
            place?.Invoke(copy);
            copy.Activate();
            return original is GameObject ? copy : (Object)map[original];
        }

        static Object CloneAsset(Object original)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            map[original] = copy;
            CopyFields(original, copy, map);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    yield return f;
                }
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in Fields(from.GetType()))
            {
                bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.DeclaringType.Assembly == typeof(Object).Assembly;
                if (serialized && !f.IsNotSerialized)
                {
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (map.TryGetValue(value, out var mapped)) return mapped;
            if (value is Delegate call)
            {
                // A listener set in the editor follows its object into the clone.
                return call.Target != null && map.TryGetValue(call.Target, out var target) ? Delegate.CreateDelegate(call.GetType(), target, call.Method) : call;
            }
            if (value is Object) return value;
            Type type = value.GetType();
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (type.IsValueType || !type.IsSerializable) return value;
            var clone = Activator.CreateInstance(type, true);
            map[value] = clone;
            foreach (var f in Fields(type))
            {
                f.SetValue(clone, CopyValue(f.GetValue(value), map));
            }
            return clone;
        }

        internal static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
            return (!type.IsGenericType || type.Namespace == typeof(Events.UnityEvent).Namespace) && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false)
                || type.Namespace == "UnityEngine" && type.IsValueType;
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsStatic && IsSerializable(f.FieldType);
        }

        /// <summary>Unity's serializer leaves no serialized field of the game's classes null: strings become empty, arrays and lists empty, serializable classes new instances.</summary>
        internal static void FillSerialized(object target, int depth = 0)
        {
            if (target == null || depth > 7) return;
            for (Type type = target.GetType(); type != null && type.Assembly != typeof(Object).Assembly && type != typeof(object); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(IsSerializedField))
                {
                    Type t = f.FieldType;
                    object value = f.GetValue(target);
                    if (value == null)
                    {
                        if (t == typeof(string)) value = "";
                        else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                        else if (t.IsGenericType || t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null) value = Activator.CreateInstance(t);
                        f.SetValue(target, value);
                    }
                    if (value is IList items && !(value is Object))
                    {
                        Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                        if (!item.IsClass || item == typeof(string) || typeof(Object).IsAssignableFrom(item)) continue;
                        for (int i = 0; i < items.Count; i++)
                        {
                            if (items[i] == null && item.GetConstructor(Type.EmptyTypes) != null) items[i] = Activator.CreateInstance(item);
                            FillSerialized(items[i], depth + 1);
                        }
                    }
                    else if (value != null && t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)) FillSerialized(value, depth + 1);
                }
            }
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();
        public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>();
        /// <summary>
        /// sortMode is ignored; the order is that of Engine.objects and their components, not
        /// instance IDs, even when InstanceID is asked for.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => FindObjectsOfType<T>();
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            return Engine.objects.Where(go => !go.destroyed && (includeInactive ? go.transform.root.gameObject.scene != Engine.assetScene : go.activeInHierarchy))
                .SelectMany(go => go.components).OfType<T>().Where(o => !o.destroyed).ToArray();
        }
    }
}
