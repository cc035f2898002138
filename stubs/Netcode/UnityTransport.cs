// Stand-in for Unity Transport (UTP) and its relay data: no sockets; it keeps the relay endpoint so a client reaches the host that holds it.
using System;
using System.Linq;
using Unity.Networking.Transport.Relay;
using UnityEngine;

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        [NonSerialized] RelayServerData? relay;

        public void SetRelayServerData(RelayServerData serverData) => relay = serverData;

        public void SetRelayServerData(string ipv4Address, ushort port, byte[] allocationIdBytes, byte[] keyBytes, byte[] connectionDataBytes,
            byte[] hostConnectionDataBytes = null, bool isSecure = false)
        {
            relay = new RelayServerData(ipv4Address, port, allocationIdBytes, keyBytes, connectionDataBytes, hostConnectionDataBytes, isSecure);
        }

        /// <summary>True when this (client) transport reaches the given server's: both direct, or the same relay with the host's connection data.</summary>
        internal bool Reaches(UnityTransport server)
        {
            if (server == null) return false;
            if (relay == null || server.relay == null) return relay == null && server.relay == null;
            RelayServerData c = relay.Value, s = server.relay.Value;
            return c.host == s.host && c.port == s.port && c.hostConnectionData != null && s.connectionData != null
                && c.hostConnectionData.SequenceEqual(s.connectionData);
        }
    }
}

namespace Unity.Networking.Transport.Relay
{
    public struct RelayServerData
    {
        internal readonly string host;
        internal readonly ushort port;
        internal readonly byte[] allocationId, key, connectionData, hostConnectionData;
        internal readonly bool isSecure;

        public RelayServerData(string host, ushort port, byte[] allocationId, byte[] key, byte[] connectionData, byte[] hostConnectionData, bool isSecure)
        {
            this.host = host;
            this.port = port;
            this.allocationId = allocationId;
            this.key = key;
            this.connectionData = connectionData;
            this.hostConnectionData = hostConnectionData;
            this.isSecure = isSecure;
        }
    }
}
