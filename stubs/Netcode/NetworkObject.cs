// Stand-in for Unity Netcode's NetworkObject, NetworkBehaviour and RPC attributes: spawning runs OnNetworkSpawn here, RPCs are plain calls.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Unity.Netcode
{
    public sealed class NetworkObject : MonoBehaviour
    {
        [NonSerialized] internal NetworkManager manager;

        public bool IsSpawned => manager != null;

        public void Spawn(bool destroyWithScene = false) => SpawnBy(NetworkManager.Singleton, destroyWithScene);

        internal void SpawnBy(NetworkManager by, bool destroyWithScene)
        {
            if (by == null || !by.IsServer) throw new InvalidOperationException("Only the server can spawn NetworkObjects.");
            if (IsSpawned) throw new InvalidOperationException($"{name} is already spawned.");
            manager = by;
            if (!destroyWithScene) DontDestroyOnLoad(gameObject);
            foreach (var behaviour in Behaviours())
            {
                behaviour.spawnedWith = this;
                behaviour.BindVariables();
                behaviour.OnNetworkSpawn();
            }
        }

        NetworkBehaviour[] Behaviours() => GetComponentsInChildren<NetworkBehaviour>(true).Where(b => ReferenceEquals(b.spawnedWith, this) || b.NetworkObject == this).ToArray();
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        [NonSerialized] internal NetworkObject spawnedWith;

        public NetworkObject NetworkObject => spawnedWith ?? GetComponentInParent<NetworkObject>();

        public NetworkManager NetworkManager
        {
            get
            {
                NetworkObject o = NetworkObject;
                return o != null && o.IsSpawned ? o.manager : NetworkManager.Singleton;
            }
        }

        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;
        public bool IsClient => NetworkManager != null && NetworkManager.IsClient;
        public bool IsHost => NetworkManager != null && NetworkManager.IsHost;
        /// <summary>
        /// In this stub IsOwner holds only when the local client id equals the server client id, so
        /// the server owns every spawned object. Netcode instead compares the object's
        /// OwnerClientId with the local client id.
        /// </summary>
        public bool IsOwner => NetworkObject is NetworkObject o && o.IsSpawned && o.manager.LocalClientId == NetworkManager.ServerClientId;

        public virtual void OnNetworkSpawn() { }
        public virtual void OnDestroy() { }

        internal void BindVariables()
        {
            for (Type t = GetType(); t != typeof(NetworkBehaviour); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.GetValue(this) is NetworkVariableBase variable) variable.behaviour = this;
                }
            }
        }
    }

    /// <summary>
    /// Netcode's attribute also carries settings such as RequireOwnership; this stub has none.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ServerRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClientRpcAttribute : Attribute { }
}
