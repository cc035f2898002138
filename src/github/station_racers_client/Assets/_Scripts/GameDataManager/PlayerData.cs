/// <summary>
/// Serializable tree of one player's account record: identity and wallet fields, owned cars, a
/// profile with XP and match stats, chapters holding levels holding starred objectives, currency,
/// weapons, and daily-reward and fuel bookkeeping, all as plain public fields with no logic.
/// </summary>
[System.Serializable]
public class PlayerData
{
    public string _id;
    public string email;
    public string user_id;
    public string username;
    public string wallet_address;

    public bool has_wallet_address_added;
    public PlayerData_Car[] cars;
    public PlayerData_Profile player_profile;
    public PlayerData_Chapter[] chapters;
    public PlayerData_Currency currency;
    public string img_url;
    public string[] owned_avatars;
    public PlayerData_Weapons[] weapons;
    public string user_progress_id;
    /// <summary>
    /// Held as a raw string, as fuel_used_at is, so readers must parse it before comparing times.
    /// </summary>
    public string rewardClaimedAt;
    public int reward_day;
    public int fuel_left;
    public string fuel_used_at;
    /// <summary>
    /// FreecarEnabler reads a has_claimed_free_nft flag from GameDataManager's DataHolder.data, and
    /// false there opens the welcome screen.
    /// </summary>
    public bool has_claimed_free_nft;
}

[System.Serializable]
public class PlayerData_Car
{
    public string id;
    public string name;
    public string car_uid;
}

[System.Serializable]
public class PlayerData_Profile
{
    public PlayerData_XP xp;
    public int trophies;
    public int player_level;
    public int player_tier;
    public int games_played;
    public int games_won;
    /// <summary>
    /// An int, unlike the float XP fields, so it cannot hold a fractional ratio.
    /// </summary>
    public int win_ratio;
}

[System.Serializable]
public class PlayerData_XP
{
    public float current_xp;
    public float previous_xp_reward;
    public float next_xp_reward;
    public bool is_level_up;
}

[System.Serializable]
public class PlayerData_Chapter
{
    public string name;
    public int number;
    public PlayerData_Level[] levels;
}

[System.Serializable]
public class PlayerData_Level
{
    public int number;
    public int stars_total_count;
    public bool unlocked;
    public bool completed;
    public PlayerData_Level_Objective[] objectives;
}

[System.Serializable]
public class PlayerData_Level_Objective
{
    public string task;
    public bool star;
}

[System.Serializable]
public class PlayerData_Currency
{
    public float gems;
    public float coins;
    public float matic;
}

[System.Serializable]
public class PlayerData_Weapons
{
    public string type;
    public string id;
    public int level;
    public bool acquired;
}
