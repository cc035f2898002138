// Stand-in for Unity Netcode's NetworkVariable: one shared value that checks who may write it once spawned.
using System;

namespace Unity.Netcode
{
    public enum NetworkVariableReadPermission { Everyone, Owner }
    public enum NetworkVariableWritePermission { Server, Owner }

    public abstract class NetworkVariableBase
    {
        internal NetworkBehaviour behaviour;

        internal readonly NetworkVariableWritePermission writePerm;

        protected NetworkVariableBase(NetworkVariableWritePermission writePerm)
        {
            this.writePerm = writePerm;
        }

        /// <summary>Before its object is spawned anyone may set the value; after, only the server or the owner, as the permission says.</summary>
        internal bool CanWrite()
        {
            if (behaviour == null || behaviour.NetworkObject == null || !behaviour.NetworkObject.IsSpawned) return true;
            return writePerm == NetworkVariableWritePermission.Server ? behaviour.IsServer : behaviour.IsOwner;
        }
    }

    public class NetworkVariable<T> : NetworkVariableBase
    {
        T value;

        public NetworkVariable(T value = default, NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server) : base(writePerm)
        {
            this.value = value;
        }

        public T Value
        {
            get => value;
            set
            {
                if (!CanWrite()) throw new InvalidOperationException($"Client is not allowed to write to this NetworkVariable ({writePerm} writes it).");
                this.value = value;
            }
        }
    }
}
