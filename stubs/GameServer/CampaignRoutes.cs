// Stand-in for the game backend's campaign routes: a race's stars saved per level, the next level and the next chapter unlocked.
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameBackend
{
    public static partial class GameServer
    {
        static partial void MapCampaign(WebApplication a)
        {
            Map(a, "POST", "/api/private/v0/post-race-level-save", true, RaceSave);
            Map(a, "POST", "/api/private/v0/unlock-next-level", true, UnlockNextLevel);
            Map(a, "POST", "/api/private/v0/unlock-chapter", true, UnlockChapter);
        }

        static LevelProgress Level(Player p, string chapter, int number) =>
            Store.Progress.GetValueOrDefault(p.ProgressId ?? "")?.Levels.FirstOrDefault(l => l.Chapter.ToString() == chapter && l.Number == number);

        /// <summary>Keeps the stars earned (obj_1..obj_3) and the completion; the level's reward is paid on its first completion.</summary>
        static IResult RaceSave(Call c)
        {
            if (c["playerId"] != c.Player.Id) return Say(403, "A player can only save their own races");
            int.TryParse(c["levelId"], out int number);
            var level = Level(c.Player, c["chapterId"], number);
            if (level == null) return Say(404, "Level not found");
            if (!level.Unlocked) return Say(403, "This level is locked");
            for (int i = 0; i < level.Objectives.Length; i++) level.Objectives[i].Completed |= c["obj_" + (i + 1)] == "1";
            float coins = !level.Completed && c["isLevelComplete"] == "1" ? level.Rewards : 0;
            level.Completed |= c["isLevelComplete"] == "1";
            c.Player.Coins += coins;
            return Json(200, new { status = 200, message = "Race saved", coin_added = (int)coins, player_level = c.Player.Level });
        }

        static IResult UnlockNextLevel(Call c)
        {
            if (c["playerId"] != c.Player.Id) return Say(403, "A player can only unlock their own levels");
            int.TryParse(c["levelId"], out int number);
            var level = Level(c.Player, c["chapterId"], number);
            if (level == null) return Say(404, "Level not found");
            if (c["isLevelComplete"] != "1" || !level.Completed) return Say(400, "The level is not completed");
            var next = Level(c.Player, c["chapterId"], number + 1);
            if (next == null) return Say(200, "Last level of the chapter");
            next.Unlocked = true;
            return Say(200, "Next level unlocked");
        }

        /// <summary>Opens a chapter (its first level) once the last level of the chapter before it is completed.</summary>
        static IResult UnlockChapter(Call c)
        {
            if (c["user_id"] != c.Player.Id) return Say(403, "A player can only unlock their own chapters");
            int.TryParse(c["chapter_number"], out int chapter);
            var first = Level(c.Player, chapter.ToString(), 1);
            if (first == null) return Say(404, "Chapter not found");
            if (Level(c.Player, (chapter - 1).ToString(), Store.LevelsPerChapter)?.Completed != true) return Say(403, "Finish the chapter before it first");
            var unlocked = Store.Progress[c.Player.ProgressId].UnlockedChapters;
            if (!unlocked.Contains(chapter)) unlocked.Add(chapter);
            first.Unlocked = true;
            return Say(200, "Chapter unlocked");
        }
    }
}
