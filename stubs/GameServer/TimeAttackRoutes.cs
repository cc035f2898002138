// Stand-in for the game backend's time-attack routes: the events (level, reward, expiry), each player's best time, the leaderboard.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameBackend
{
    /// <summary>A time-attack event on one level, open until its expiry, with each player's best time by player id.</summary>
    public class TimeAttack
    {
        public string Id = Store.NewId(), Name = "Time Attack", Winner = "";
        public int Level, Reward;
        public bool Active = true, RewardInPol;
        public DateTime Expiry;
        public Dictionary<string, float> Best = new Dictionary<string, float>();
    }

    public partial class Store
    {
        public readonly List<TimeAttack> TimeAttacks = new List<TimeAttack>();
    }

    public static partial class GameServer
    {
        static partial void MapTimeAttack(WebApplication a)
        {
            Map(a, "GET", "/api/public/v0/get-all-time-attack-level", false, c => Json(200, new
            {
                status = 200, message = "Time attack levels",
                time_attack_data = Store.TimeAttacks.Select(t => new
                {
                    _id = t.Id, name = t.Name, level_reward = t.Reward, winner = t.Winner, is_reward_in_pol = t.RewardInPol, is_active = t.Active,
                    level_number = t.Level, expiry_time = t.Expiry.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'"),
                }),
            }));
            Map(a, "POST", "/api/private/v0/post-race-time-attack-level-save/{level}", true, SaveTime);
            Map(a, "GET", "/api/private/v0/get-leaderboard-time-attack-level/{level}", true, c => TimeAttackOf(c) is not TimeAttack t ? Say(404, "Time attack level not found") : Json(200, new
            {
                status = 200, success = true,
                data = t.Best.OrderBy(b => b.Value).Select((b, i) => new { rank = i + 1, username = Store.Players[b.Key].Username, best_time = b.Value }),
            }));
        }

        static TimeAttack TimeAttackOf(Call c) => Store.TimeAttacks.FirstOrDefault(t => t.Level.ToString() == c["level"]);

        /// <summary>Keeps the player's fastest time on an open event.</summary>
        static IResult SaveTime(Call c)
        {
            if (c["user_id"] != c.Player.Id) return Say(403, "A player can only save their own times");
            var t = TimeAttackOf(c);
            if (t == null) return Say(404, "Time attack level not found");
            if (!t.Active || t.Expiry <= DateTime.UtcNow) return Say(403, "The event has expired");
            if (!float.TryParse(c["level_time"], NumberStyles.Float, CultureInfo.InvariantCulture, out float time) || time <= 0) return Say(400, "Invalid level time");
            if (!t.Best.TryGetValue(c.Player.Id, out float best) || time < best) t.Best[c.Player.Id] = time;
            return Json(200, new { status = 200, success = true, message = "Time saved", best_time = t.Best[c.Player.Id] });
        }
    }
}
