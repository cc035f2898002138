// Stand-in for the game backend's player routes: profile and level progress.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameBackend
{
    public static partial class GameServer
    {
        static void MapPlayers(WebApplication a)
        {
            Map(a, "GET", "/api/private/v0/get-user-details/{id}", true, Profile);
            Map(a, "GET", "/api/private/v0/get-user-progress/{id}", true, PlayerProgress);
        }

        static IResult Profile(Call c)
        {
            if (c["id"] != c.Player.Id) return Say(403, "A player can only read their own details");
            return Json(200, Store.Reply(c.Player, "User details", c.Token));
        }

        static IResult PlayerProgress(Call c)
        {
            if (!Store.Progress.TryGetValue(c["id"], out var g)) return Say(404, "Progress not found");
            if (g.OwnedBy != c.Player.Id) return Say(403, "This progress belongs to another player");
            return Json(200, new { status = 200, message = "User progress", data = Store.Data(g) });
        }
    }
}
