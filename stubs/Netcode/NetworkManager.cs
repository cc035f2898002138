// Stand-in for Unity Netcode's NetworkManager and NetworkSceneManager: one process plays host, server and clients, no real network.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;
        static readonly List<NetworkManager> servers = new List<NetworkManager>();

        public static NetworkManager Singleton { get; private set; }

        [NonSerialized] NetworkManager server;
        [NonSerialized] ulong nextClientId;

        [field: NonSerialized] public bool IsServer { get; private set; }
        [field: NonSerialized] public bool IsClient { get; private set; }
        [field: NonSerialized] public ulong LocalClientId { get; private set; }
        [field: NonSerialized] public NetworkSceneManager SceneManager { get; private set; }
        public bool IsHost => IsServer && IsClient;
        public bool IsListening => IsServer || IsClient;

        public event Action<ulong> OnClientConnectedCallback;
        public event Action<ulong> OnClientDisconnectCallback;

        void Awake() => DontDestroyOnLoad(gameObject);

        void OnEnable()
        {
            if (Singleton == null) Singleton = this;
        }

        void OnDestroy()
        {
            Clear();
            if (Singleton == this) Singleton = null;
        }

        public bool StartHost() => Begin(true, true);
        public bool StartServer() => Begin(true, false);

        /// <summary>Connects to a server of this process whose transport the client's transport reaches; with none, the attempt fails after a second.</summary>
        public bool StartClient()
        {
            if (!Begin(false, true)) return false;
            var transport = GetComponent<UnityTransport>();
            NetworkManager host = servers.FirstOrDefault(s => s && s != this && transport.Reaches(s.GetComponent<UnityTransport>()));
            if (host == null)
            {
                Engine.Delay(1f, () =>
                {
                    if (!IsClient || server != null) return;
                    Debug.LogWarning("[Netcode] Failed to connect to server.");
                    Clear();
                }, this);
                return true;
            }
            // The connection is made inside this call, so both connected callbacks fire before
            // StartClient returns, whereas Netcode connects asynchronously and raises them later.
            server = host;
            LocalClientId = host.nextClientId++;
            host.OnClientConnectedCallback?.Invoke(LocalClientId);
            OnClientConnectedCallback?.Invoke(LocalClientId);
            return true;
        }

        bool Begin(bool asServer, bool asClient)
        {
            if (IsListening)
            {
                Debug.LogWarning("[Netcode] Cannot start: this NetworkManager is already running.");
                return false;
            }
            if (!GetComponent<UnityTransport>())
            {
                Debug.LogError("[Netcode] No transport has been selected!");
                return false;
            }
            IsServer = asServer;
            IsClient = asClient;
            LocalClientId = ServerClientId;
            SceneManager = new NetworkSceneManager(this);
            if (!asServer) return true;
            nextClientId = ServerClientId + 1;
            servers.Add(this);
            if (asClient) server = this;
            SpawnSceneObjects();
            if (asClient) OnClientConnectedCallback?.Invoke(ServerClientId);
            return true;
        }

        /// <summary>Spawns the network objects placed in the loaded scenes, as the server does when it starts or loads a scene.</summary>
        internal void SpawnSceneObjects()
        {
            foreach (var o in FindObjectsOfType<NetworkObject>().Where(o => !o.IsSpawned)) o.SpawnBy(this, true);
        }

        void Clear()
        {
            if (server != null && server != this) server.OnClientDisconnectCallback?.Invoke(LocalClientId);
            servers.Remove(this);
            server = null;
            IsServer = IsClient = false;
            LocalClientId = ServerClientId;
            SceneManager = null;
        }
    }

    public enum SceneEventProgressStatus { Started, ServerOnlyAction }

    public class NetworkSceneManager
    {
        readonly NetworkManager manager;

        internal NetworkSceneManager(NetworkManager manager) { this.manager = manager; }

        /// <summary>The server loads the scene for everyone (here the one process), then spawns the scene's network objects.</summary>
        public SceneEventProgressStatus LoadScene(string sceneName, LoadSceneMode loadSceneMode)
        {
            if (!manager.IsServer)
            {
                Debug.LogWarning("[Netcode] Only the server can load scenes.");
                return SceneEventProgressStatus.ServerOnlyAction;
            }
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, loadSceneMode).completed += _ =>
            {
                if (manager && manager.IsServer) manager.SpawnSceneObjects();
            };
            return SceneEventProgressStatus.Started;
        }
    }
}
