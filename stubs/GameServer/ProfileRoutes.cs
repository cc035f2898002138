// Stand-in for the game backend's profile routes: user name, avatar, daily reward, prize table and prize claims.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameBackend
{
    /// <summary>A prize of the season's ranking, for a finishing rank (and below it for Uncommon/Common).</summary>
    public class Prize { public string Id = Store.NewId(), Title; public int For, Coins, Gems; }

    public class Award { public Prize Prize; public bool Claimed; }

    public partial class Player
    {
        public List<Award> Awards = new List<Award>();
    }

    public partial class Store
    {
        /// <summary>Coins and gems of each day of the week's daily reward.</summary>
        public (int coins, int gems)[] DailyRewards = { (100, 0), (150, 0), (200, 0), (250, 0), (300, 0), (400, 0), (500, 10) };
        public List<Prize> Prizes = new List<Prize>
        {
            new Prize { For = 11, Title = "Common", Coins = 100 },
            new Prize { For = 4, Title = "Uncommon", Coins = 250, Gems = 5 },
            new Prize { For = 3, Title = "Rare", Coins = 500, Gems = 10 },
            new Prize { For = 2, Title = "Epic", Coins = 1000, Gems = 20 },
            new Prize { For = 1, Title = "Legendary", Coins = 2000, Gems = 50 },
        };
    }

    public static partial class GameServer
    {
        static partial void MapProfile(WebApplication a)
        {
            Map(a, "POST", "/api/private/v0/save-profile-image/{id}", true, Rename);
            Map(a, "POST", "/api/private/v0/update-user-details/{id}", true, SetAvatar);
            Map(a, "GET", "/api/public/v0/get-all-daily-rewards", false, c => Json(200, new
            {
                status = 200, success = true,
                dailyrewards = Store.DailyRewards.Select((r, i) => new { _id = "day" + (i + 1), day = i + 1, coin_reward = r.coins, gem_reward = r.gems }),
            }));
            Map(a, "GET", "/api/private/v0/claim-daily-reward/{id}", true, ClaimDailyReward);
            Map(a, "GET", "/api/public/v0/get-all-reward", false, c => Json(200, new
            {
                status = 200, message = "All rewards",
                reward_data = new[] { new { _id = "season", rewards_info_data = Store.Prizes.Select(p => new { reward_info = Info(p) }) } },
            }));
            Map(a, "GET", "/api/private/v0/view-my-reward-details", true, c => Json(200, new
            {
                status = 200,
                rewards_claimed_records = c.Player.Awards.Select(w => new { reward_id = w.Prize.Id, reward_details = Info(w.Prize), has_reward_claimed_status = w.Claimed }),
            }));
            Map(a, "POST", "/api/private/v0/claim-reward", true, ClaimPrize);
        }

        static object Info(Prize p) => new
        {
            reward_id = p.Id, prize_for = p.For, type = "currency", title = p.Title, image_url = "",
            description = $"{p.Title} prize: {p.Coins} coins and {p.Gems} gems",
            currency = new { coins = p.Coins, gems = p.Gems, pol = 0, inr = 0 },
        };

        static IResult Rename(Call c)
        {
            string name = c["username"].Trim();
            if (c["id"] != c.Player.Id) return Say(403, "A player can only change their own details");
            if (name == "") return Say(400, "Username is required");
            var other = Store.ByUsername(name);
            if (other != null && other != c.Player) return Say(409, "This username is already taken");
            c.Player.Username = name;
            return Say(200, "Username updated");
        }

        static IResult SetAvatar(Call c)
        {
            if (c["id"] != c.Player.Id) return Say(403, "A player can only change their own details");
            if (!c.Player.OwnedAvatars.Contains(c["img_url"])) return Say(403, "This avatar is not owned");
            c.Player.ImgUrl = c["img_url"];
            return Say(200, "Avatar updated");
        }

        /// <summary>Credits the reward of the player's day once a day, then moves on to the next day of the week.</summary>
        static IResult ClaimDailyReward(Call c)
        {
            var p = c.Player;
            if (c["id"] != p.Id) return Say(403, "A player can only claim their own reward");
            if (DateTime.UtcNow - (p.RewardClaimedAt ?? DateTime.MinValue) < TimeSpan.FromHours(24)) return Say(400, "Daily reward already claimed, come back later");
            int day = p.RewardDay + 1;
            var (coins, gems) = Store.DailyRewards[p.RewardDay];
            p.Coins += coins;
            p.Gems += gems;
            p.RewardClaimedAt = DateTime.UtcNow;
            p.RewardDay = day % Store.DailyRewards.Length;
            return Json(200, new
            {
                status = 200, success = true, reward_claimed_for_day = day,
                reward_claimed_at = p.RewardClaimedAt.Value.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'"), coin_rewards = coins, gem_rewards = gems,
            });
        }

        static IResult ClaimPrize(Call c)
        {
            var w = c.Player.Awards.FirstOrDefault(x => x.Prize.Id == c["reward_id"]);
            if (w == null) return Say(404, "Reward not found");
            if (w.Claimed) return Say(400, "Reward already claimed");
            w.Claimed = true;
            c.Player.Coins += w.Prize.Coins;
            c.Player.Gems += w.Prize.Gems;
            return Say(201, "Reward claimed");
        }
    }
}
