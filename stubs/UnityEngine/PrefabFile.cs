// Stand-in for the prefabs Unity's build packs from Resources folders: the game ships each as Resources/<path>.json beside the program, built into a prefab on its first load.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A prefab file: { "name", "active" (default true), "components": { "type full name": { "field or property": value } }, "children": [ objects ] }.
    /// A value for a GameObject or component member (or an array of them) is the path of an object below the prefab's root.
    /// </summary>
    static class PrefabFile
    {
        internal static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            var json = JObject.Parse(File.ReadAllText(file));
            GameObject root = Engine.CreatePrefab((string)json["name"]);
            var values = new List<(Component, JObject)>();
            Build(root, json, values);
            foreach (var (component, members) in values)
            {
                foreach (JProperty member in members.Properties()) Set(component, member.Name, member.Value, root.transform);
            }
            return Engine.Assets[path] = root;
        }

        static void Build(GameObject go, JObject json, List<(Component, JObject)> values)
        {
            go.SetActive((bool?)json["active"] ?? true);
            foreach (JProperty c in (json["components"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(c.Name)).First(t => t != null);
                values.Add((go.AddComponent(type), (JObject)c.Value));
            }
            foreach (JObject child in json["children"] ?? new JArray())
            {
                var childObject = new GameObject((string)child["name"]);
                childObject.transform.SetParent(go.transform, false);
                Build(childObject, child, values);
            }
        }

        static void Set(Component component, string name, JToken value, Transform root)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = component.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, flags);
                if (field != null)
                {
                    field.SetValue(component, Value(field.FieldType, value, root));
                    return;
                }
                PropertyInfo property = type.GetProperty(name, flags);
                if (property != null)
                {
                    property.SetValue(component, Value(property.PropertyType, value, root));
                    return;
                }
            }
            throw new MissingMemberException(component.GetType().Name, name);
        }

        static object Value(Type type, JToken value, Transform root)
        {
            if (type.IsArray && typeof(Object).IsAssignableFrom(type.GetElementType()))
            {
                var array = Array.CreateInstance(type.GetElementType(), value.Count());
                for (int i = 0; i < array.Length; i++) array.SetValue(Value(type.GetElementType(), value[i], root), i);
                return array;
            }
            if (type == typeof(GameObject)) return root.Find((string)value).gameObject;
            if (typeof(Component).IsAssignableFrom(type)) return root.Find((string)value).GetComponent(type);
            return value.ToObject(type);
        }
    }
}
