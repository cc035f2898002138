// Stand-in for UnityEngine's ScriptableObject and Resources (the engine does not run here): assets come from Engine.Assets, which the host fills as Unity's build would, or from the prefab files the game ships (PrefabFile).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            asset.name = type.Name;
            FillSerialized(asset);
            return asset;
        }
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.Assets.TryGetValue(path, out var asset) && asset ? asset : PrefabFile.Load(path);
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }
}
