// Stand-in for Unity Relay: allocations and their join codes are kept in this process; no relay server is reached.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Relay.Models;

namespace Unity.Services.Relay.Models
{
    public class RelayServer
    {
        internal RelayServer(string ipV4, int port) { IpV4 = ipV4; Port = port; }
        public string IpV4 { get; }
        public int Port { get; }
    }

    public class Allocation
    {
        public Guid AllocationId { get; internal set; }
        public byte[] AllocationIdBytes => AllocationId.ToByteArray();
        public byte[] Key { get; internal set; }
        public byte[] ConnectionData { get; internal set; }
        public RelayServer RelayServer { get; internal set; }
    }

    public class JoinAllocation : Allocation
    {
        public byte[] HostConnectionData { get; internal set; }
    }
}

namespace Unity.Services.Relay
{
    public class RelayServiceException : Exception
    {
        public RelayServiceException(string message) : base(message) { }
    }

    public sealed class RelayService
    {
        const string CodeLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        sealed class Hosted
        {
            public Allocation allocation;
            public int maxConnections, joined;
            public string joinCode;
        }

        readonly Dictionary<Guid, Hosted> hosted = new Dictionary<Guid, Hosted>();

        public static RelayService Instance { get; } = new RelayService();

        /// <summary>Makes a host allocation on a relay server for up to maxConnections clients.</summary>
        public Task<Allocation> CreateAllocationAsync(int maxConnections)
        {
            if (!AuthenticationService.Instance.IsSignedIn) return Fail<Allocation>("The player is not signed in.");
            if (maxConnections < 1 || maxConnections > 100) return Fail<Allocation>($"maxConnections must be between 1 and 100, was {maxConnections}.");
            // Unlike Unity Relay, which hands back the address and port of one of its relay
            // servers, this stub names the loopback address and a random port from 30000 to 39999,
            // and opens nothing there.
            var allocation = new Allocation
            {
                AllocationId = Guid.NewGuid(), Key = Bytes(64), ConnectionData = Bytes(16),
                RelayServer = new RelayServer("127.0.0.1", Random.Shared.Next(30000, 40000)),
            };
            hosted[allocation.AllocationId] = new Hosted { allocation = allocation, maxConnections = maxConnections };
            return Task.FromResult(allocation);
        }

        /// <summary>The allocation's join code: six random characters, made once per allocation.</summary>
        public Task<string> GetJoinCodeAsync(Guid allocationId)
        {
            if (!hosted.TryGetValue(allocationId, out var host)) return Fail<string>($"Allocation {allocationId} not found.");
            while (host.joinCode == null)
            {
                string code = new string(Enumerable.Range(0, 6).Select(_ => CodeLetters[Random.Shared.Next(CodeLetters.Length)]).ToArray());
                if (hosted.Values.All(h => h.joinCode != code)) host.joinCode = code;
            }
            return Task.FromResult(host.joinCode);
        }

        /// <summary>Joins the allocation behind a join code, while it has room; a wrong code fails.</summary>
        public Task<JoinAllocation> JoinAllocationAsync(string joinCode)
        {
            if (!AuthenticationService.Instance.IsSignedIn) return Fail<JoinAllocation>("The player is not signed in.");
            var host = hosted.Values.FirstOrDefault(h => h.joinCode != null && string.Equals(h.joinCode, joinCode?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (host == null) return Fail<JoinAllocation>($"Join code not found: {joinCode}");
            if (host.joined >= host.maxConnections) return Fail<JoinAllocation>("The allocation is full.");
            host.joined++;
            return Task.FromResult(new JoinAllocation
            {
                AllocationId = Guid.NewGuid(), Key = Bytes(64), ConnectionData = Bytes(16),
                HostConnectionData = host.allocation.ConnectionData, RelayServer = host.allocation.RelayServer,
            });
        }

        static Task<T> Fail<T>(string message) => Task.FromException<T>(new RelayServiceException(message));

        static byte[] Bytes(int count)
        {
            var bytes = new byte[count];
            Random.Shared.NextBytes(bytes);
            return bytes;
        }
    }
}
