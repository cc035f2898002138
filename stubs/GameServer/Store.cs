// Stand-in for the game backend's database: players, sessions, one-time codes and level progress, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace GameBackend
{
    public enum ObjectiveKind { POWERUP_USED, TIME, POSITION }

    public partial class Player
    {
        public string Id, UserId, Email, Username, Wallet, ProgressId, ImgUrl = "";
        public bool Verified, LevelUp, ClaimedFreeNft;
        public float Coins, Gems, Matic;
        public int Fuel, Xp, Level = 1, Trophies, GamesPlayed, GamesWon, RewardDay;
        public DateTime? RewardClaimedAt, FuelUsedAt;
        public List<Car> Cars = new List<Car>();
        public List<Weapon> Weapons = new List<Weapon>();
        public List<string> OwnedAvatars = new List<string>();
        public string Code, CodeFor;
        public DateTime CodeExpires, ResetAllowedUntil;
        byte[] salt, hash;

        public void SetPassword(string password)
        {
            salt = RandomNumberGenerator.GetBytes(16);
            hash = Hash(password, salt);
        }

        public bool CheckPassword(string password) => hash != null && CryptographicOperations.FixedTimeEquals(hash, Hash(password, salt));

        static byte[] Hash(string password, byte[] salt) => Rfc2898DeriveBytes.Pbkdf2(password ?? "", salt, 10000, HashAlgorithmName.SHA256, 32);

        /// <summary>Takes the one-time code sent for this purpose; returns why it is refused, or null when it matches.</summary>
        public string UseCode(string purpose, string code)
        {
            if (Code == null || CodeFor != purpose) return "No code was requested for this email";
            if (DateTime.UtcNow > CodeExpires) return "The code has expired, please ask for a new one";
            if (code != Code) return "Invalid OTP";
            Code = CodeFor = null;
            return null;
        }
    }

    public partial class Car { public string id, name, car_uid; }

    public class Weapon { public string type, id; public int level; public bool acquired; }

    public class Objective { public ObjectiveKind Kind; public string Task; public float Counter; public bool Completed; }

    public class LevelProgress
    {
        public string Id;
        public int Chapter, Number;
        public bool Unlocked, Completed;
        public float Rewards;
        public Objective[] Objectives;
    }

    public partial class Progress
    {
        public string Id, OwnedBy;
        public List<int> UnlockedChapters = new List<int> { 1 };
        public List<LevelProgress> Levels = new List<LevelProgress>();
    }

    public partial class Store
    {
        public float StartCoins = 500, StartGems = 0;
        public int StartFuel = 5, LevelsPerChapter = 10;
        public string StartAvatar = "avatar0";
        public string[] ChapterNames = { "City", "Desert", "Space" };
        public TimeSpan CodeLifetime = TimeSpan.FromMinutes(10);
        public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
        public readonly Dictionary<string, string> Sessions = new Dictionary<string, string>();
        public readonly Dictionary<string, Progress> Progress = new Dictionary<string, Progress>();
        /// <summary>Every mail "sent", also printed on the console.</summary>
        public readonly List<(string to, string text)> Outbox = new List<(string, string)>();
        int userCount;

        public static string NewId() => Convert.ToHexString(RandomNumberGenerator.GetBytes(12)).ToLowerInvariant();

        public Player ByEmail(string email) => string.IsNullOrEmpty(email) ? null : Players.Values.FirstOrDefault(p => string.Equals(p.Email, email, StringComparison.OrdinalIgnoreCase));

        public Player ByUsername(string name) => Players.Values.FirstOrDefault(p => p.Verified && string.Equals(p.Username, name, StringComparison.OrdinalIgnoreCase));

        public Player ByWallet(string address) => string.IsNullOrEmpty(address) ? null : Players.Values.FirstOrDefault(p => string.Equals(p.Wallet, address, StringComparison.OrdinalIgnoreCase));

        public Player ByToken(string token) => token != null && Sessions.TryGetValue(token, out var id) ? Players.GetValueOrDefault(id) : null;

        public Player CreatePlayer(string email, string username, string wallet)
        {
            var p = new Player
            {
                Id = NewId(), UserId = (++userCount + 100000).ToString(), Email = email, Username = username, Wallet = wallet,
                Coins = StartCoins, Gems = StartGems, Fuel = StartFuel, OwnedAvatars = { StartAvatar },
            };
            var g = NewProgress(p.Id);
            p.ProgressId = g.Id;
            Players[p.Id] = p;
            Progress[g.Id] = g;
            return p;
        }

        /// <summary>A new player's progress: every world's levels, the first City level unlocked, three objectives each.</summary>
        Progress NewProgress(string owner)
        {
            var g = new Progress { Id = NewId(), OwnedBy = owner };
            for (int c = 1; c <= ChapterNames.Length; c++)
            {
                for (int n = 1; n <= LevelsPerChapter; n++)
                {
                    int place = n <= 3 ? 3 : n <= 7 ? 2 : 1, seconds = 100 + 10 * c - 3 * n, powerups = 1 + n / 3;
                    g.Levels.Add(new LevelProgress
                    {
                        Id = NewId(), Chapter = c, Number = n, Unlocked = c == 1 && n == 1, Rewards = 50 * c + 10 * n,
                        Objectives = new[]
                        {
                            new Objective { Kind = ObjectiveKind.POSITION, Counter = place + 1, Task = $"Finish in position {place} or better" },
                            new Objective { Kind = ObjectiveKind.TIME, Counter = seconds, Task = $"Finish in under {seconds} seconds" },
                            new Objective { Kind = ObjectiveKind.POWERUP_USED, Counter = powerups, Task = $"Use {powerups} power-up{(powerups == 1 ? "" : "s")}" },
                        }
                    });
                }
            }
            return g;
        }

        public string IssueToken(Player p)
        {
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            Sessions[token] = p.Id;
            return token;
        }

        public void RevokeTokens(Player p)
        {
            foreach (var token in Sessions.Where(s => s.Value == p.Id).Select(s => s.Key).ToList()) Sessions.Remove(token);
        }

        /// <summary>Makes a fresh 6-digit code for this purpose and "mails" it to the player.</summary>
        public string SendCode(Player p, string purpose)
        {
            p.Code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            p.CodeFor = purpose;
            p.CodeExpires = DateTime.UtcNow + CodeLifetime;
            Mail(p.Email, $"your {purpose} code is {p.Code}");
            return p.Code;
        }

        public void Mail(string to, string text)
        {
            Outbox.Add((to, text));
            Console.WriteLine($"[mail] to {to}: {text}");
        }

        public static int XpForLevel(int level) => 50 * level * (level - 1);

        static string Date(DateTime? t) => (t ?? DateTime.UnixEpoch).ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");

        /// <summary>The game's PlayerData_Req shape: the player's data with a session token.</summary>
        public object Reply(Player p, string message, string token, int status = 200) =>
            new { status, success = true, message, data = Data(p), access_token = token };

        /// <summary>The game's PlayerData shape.</summary>
        public object Data(Player p)
        {
            var g = Progress.GetValueOrDefault(p.ProgressId ?? "");
            return new
            {
                _id = p.Id, email = p.Email ?? "", user_id = p.UserId, username = p.Username, wallet_address = p.Wallet ?? "",
                has_wallet_address_added = !string.IsNullOrEmpty(p.Wallet),
                cars = p.Cars,
                player_profile = new
                {
                    xp = new { current_xp = p.Xp, previous_xp_reward = XpForLevel(p.Level), next_xp_reward = XpForLevel(p.Level + 1), is_level_up = p.LevelUp },
                    trophies = p.Trophies, player_level = p.Level, player_tier = 1 + (p.Level - 1) / 10,
                    games_played = p.GamesPlayed, games_won = p.GamesWon, win_ratio = p.GamesPlayed == 0 ? 0 : p.GamesWon * 100 / p.GamesPlayed,
                },
                chapters = g == null ? null : g.Levels.GroupBy(l => l.Chapter).Select(c => new
                {
                    name = ChapterNames[c.Key - 1], number = c.Key,
                    levels = c.Select(l => new
                    {
                        number = l.Number, stars_total_count = l.Objectives.Count(o => o.Completed), unlocked = l.Unlocked, completed = l.Completed,
                        objectives = l.Objectives.Select(o => new { task = o.Task, star = o.Completed }),
                    }),
                }),
                currency = new { gems = p.Gems, coins = p.Coins, matic = p.Matic },
                img_url = p.ImgUrl, owned_avatars = p.OwnedAvatars, weapons = p.Weapons, user_progress_id = p.ProgressId,
                rewardClaimedAt = Date(p.RewardClaimedAt), reward_day = p.RewardDay, fuel_left = p.Fuel, fuel_used_at = Date(p.FuelUsedAt),
                has_claimed_free_nft = p.ClaimedFreeNft,
            };
        }

        /// <summary>The game's LevelServer_Data shape.</summary>
        public object Data(Progress g) => new
        {
            _id = g.Id, owned_by = g.OwnedBy, unlocked_chapters = g.UnlockedChapters,
            unlocked_levels = g.Levels.Select(l => new
            {
                _id = l.Id, level_number = l.Number, chapter_number = l.Chapter, unlocked = l.Unlocked, level_rewards = l.Rewards,
                objectives = l.Objectives.Select(o => new
                {
                    completed = o.Completed, task_enum = new { number = (int)o.Kind, value = o.Kind.ToString() },
                    task_description = o.Task, task_detail_counter = o.Counter,
                }),
                completed_level = l.Completed,
            }),
        };
    }
}
