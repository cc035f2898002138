/// <summary>
/// Serializable containers for a level-progress reply: a status and message wrap one data record
/// listing unlocked chapter numbers and unlocked levels, where each level carries rewards, a
/// completion flag and objectives, and each objective's task_enum pairs an EnumObjective with a
/// text value.
/// </summary>
[System.Serializable]
public class LevelServer_Req
{
    public int status;
    public string message;
    public LevelServer_Data data;
}


[System.Serializable]
public class LevelServer_Data
{
    public string _id;
    public string owned_by;
    public int[] unlocked_chapters;
    public LevelServer_level[] unlocked_levels;
}

[System.Serializable]
public class LevelServer_level
{
    public string _id;
    public int level_number;
    public int chapter_number;
    public bool unlocked;
    public float level_rewards;
    public LevelServer_Objectives[] objectives;
    public bool completed_level;
}

[System.Serializable]
public class LevelServer_Objectives
{
    public bool completed;
    public LevelServerTask_Enum task_enum;
    public string task_description;
    public float task_detail_counter;
}

[System.Serializable]
public class LevelServerTask_Enum
{
    public EnumObjective number;
    public string value;
}
