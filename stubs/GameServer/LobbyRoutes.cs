// Stand-in for the lobby backend (lobby-backend.example): the lobbies the matchmaker registered, listed for clients, which report their joins.
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace GameBackend
{
    public class Lobby { public string JoinCode; public int Joins; }

    public partial class Store
    {
        /// <summary>The open lobbies by relay join code, registered as the matchmaker does.</summary>
        public readonly List<Lobby> Lobbies = new List<Lobby>();
    }

    public static partial class GameServer
    {
        static partial void MapLobbies(WebApplication a)
        {
            Map(a, "GET", "/api/public/v0/fetch-available-lobby", false, c =>
                Json(200, new { status = 200, data = new { lobbies = Store.Lobbies.Select(l => new { join_code = l.JoinCode }) } }));
            Map(a, "POST", "/api/public/v0/join-available-lobby/{code}", false, c =>
            {
                var lobby = Store.Lobbies.FirstOrDefault(l => l.JoinCode == c["code"]);
                if (lobby == null) return Say(404, "Lobby not found");
                lobby.Joins++;
                return Say(200, "Joined the lobby");
            });
        }
    }
}
