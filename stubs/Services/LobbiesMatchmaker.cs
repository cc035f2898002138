// Stand-in for Unity's Lobby and Matchmaker packages: the game imports their namespaces but calls none of their members, so one tiny type each lets the usings resolve.
namespace Unity.Services.Lobbies
{
    public static class LobbyService
    {
    }
}

namespace Unity.Services.Lobbies.Models
{
    public class Lobby
    {
    }
}

namespace Unity.Services.Matchmaker
{
    public static class MatchmakerService
    {
    }
}

namespace Unity.Services.Matchmaker.Models
{
    public class MatchmakingResults
    {
    }
}
