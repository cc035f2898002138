using System;

// A row of the time-attack stats panel (LevelEndStatsTimeAttack.DisplayArray); no script reads a member of it yet.
[Serializable]
public class LevelEndFieldClass
{
}
