// Stand-in for Unity's Addressables package (the engine does not run here): keys and references resolve in Engine.Assets, and operations complete on the next frame.
using System;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            return new AsyncOperationHandle<TObject>(key, () => Find(key, out TObject asset) ? (true, asset) : (false, default));
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null)
        {
            return new AsyncOperationHandle<GameObject>(key, () => Find(key, out GameObject prefab) ? (true, Object.Instantiate(prefab, parent)) : (false, null));
        }

        /// <summary>Destroys an instance that InstantiateAsync made, releasing it.</summary>
        public static bool ReleaseInstance(GameObject instance)
        {
            if (!instance) return false;
            Object.Destroy(instance);
            return true;
        }

        static bool Find<TObject>(object key, out TObject asset)
        {
            Object found = (key as AssetReference)?.asset;
            object runtimeKey = key is AssetReference reference ? reference.RuntimeKey : key;
            if (!found && runtimeKey is string name) Engine.Assets.TryGetValue(name, out found);
            bool ok = found && found is TObject;
            asset = ok ? (TObject)(object)found : default;
            return ok;
        }
    }

    /// <summary>A serialized reference to an addressable asset: a runtime key, or (host-side) the asset itself.</summary>
    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID;
        [SerializeField] internal Object asset;

        public AssetReference() { }
        public AssetReference(string guid) { m_AssetGUID = guid; }
        public AssetReference(Object asset) { this.asset = asset; m_AssetGUID = asset ? asset.name : null; }

        public virtual object RuntimeKey => m_AssetGUID;
        public virtual string SubObjectName { get; set; }
        public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>() => Addressables.LoadAssetAsync<TObject>(this);
        public override string ToString() => "[" + m_AssetGUID + "]";
    }

    [Serializable]
    public class AssetReferenceGameObject : AssetReference
    {
        AssetReferenceGameObject() { } // for Instantiate, which copies a prefab's references as Unity's serializer does
        public AssetReferenceGameObject(string guid) : base(guid) { }
        public AssetReferenceGameObject(GameObject asset) : base(asset) { }
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
        string LocatorId { get; }
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string InternalId { get; }
    }
}
