using UnityEngine;

public class Enumerations : MonoBehaviour
{

}

// The game's enums. Members are those that src/ names; an enum whose members no file names keeps none (scenes set its values).

// Order matters: the garage's class buttons are indexed by (CarClass)i.
public enum CarClass { F, C, B, A, S }

// Indexes carstatsHolder.level (six levels, as CarList's Level1..Level6).
public enum CarLevel { }

public enum CarName { }

public enum CarCategory { }

public enum CarType { }

// (int) is the chapter id the server stores (chapters 1..3); a finished tenth level unlocks chapter (int)WorldType + 1.
public enum WorldType { CITYDAY = 1, DESERT, SPACE, TIMEATTACK }

// Stored as an int in PlayerPrefs "SelectedGameMode".
public enum GameModeType { Campaign = 0, TimeAttack = 1 }

// Read from the server's task_enum.number.
public enum EnumObjective { POWERUP_USED = 0, TIME = 1, POSITION = 2 }

/// <summary>
/// Values follow declaration order from 0 (EASY 0, HARD 2), so inserting a member shifts any value
/// stored as an int.
/// </summary>
public enum LevelType { EASY, MEDIUM, HARD }

public enum MultiplayerMode { Classic, Team, Deathmatch }

public enum ChapterLevel { }

public enum SceneName { }

public enum NPCName { }

public enum CanvasType { }
