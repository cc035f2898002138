// Stand-in for Unity Netcode's NetworkVariable: one shared value that raises OnValueChanged and checks who may write it once spawned.
using System;
using System.Collections.Generic;

namespace Unity.Netcode
{
    public enum NetworkVariableReadPermission { Everyone, Owner }
    public enum NetworkVariableWritePermission { Server, Owner }

    public abstract class NetworkVariableBase
    {
        internal NetworkBehaviour behaviour;

        internal readonly NetworkVariableReadPermission readPerm;
        internal readonly NetworkVariableWritePermission writePerm;

        protected NetworkVariableBase(NetworkVariableReadPermission readPerm, NetworkVariableWritePermission writePerm)
        {
            this.readPerm = readPerm;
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
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);

        public OnValueChangedDelegate OnValueChanged;
        T value;

        public NetworkVariable(T value = default, NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server) : base(readPerm, writePerm)
        {
            this.value = value;
        }

        public T Value
        {
            get => value;
            set
            {
                if (!CanWrite()) throw new InvalidOperationException($"Client is not allowed to write to this NetworkVariable ({writePerm} writes it).");
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                T previous = this.value;
                this.value = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }
}
