using System;
using System.Collections.Generic;
using UnityEngine;

// The race's standings, on the GameManager object: every car's place, kept once it passes the finish line.
public class RankManager : MonoBehaviour
{
    [Serializable]
    public class Ranking
    {
        public string name;
        public int rank;
        public bool PassedFinishline;
        public float time;
    }

    public static RankManager instance;

    public List<Ranking> ranking = new List<Ranking>();
    public bool finishLine = true; // the standings follow the race until the player's finish turns this off
    public int playerRank;

    private Hud hud;

    private void Awake()
    {
        instance = this;
    }

    // Cars still racing are placed after those that finished, in the Hud's order (nearest to the finish first).
    private void LateUpdate()
    {
        if (!finishLine)
        {
            return;
        }
        if (hud == null)
        {
            hud = FindObjectOfType<Hud>();
        }
        Carsinrace[] cars = hud != null ? hud.GetSortedCarArray() : null;
        if (cars == null)
        {
            return;
        }

        int place = ranking.FindAll(r => r.PassedFinishline).Count + 1;
        foreach (Carsinrace car in cars)
        {
            Ranking entry = ranking.Find(r => r.name == car.name);
            if (entry != null && entry.PassedFinishline)
            {
                continue;
            }
            if (car.isplayer)
            {
                playerRank = place;
            }
            AddRanking(car.name, place++, car.passedFinishline, car.passedTime);
        }
    }

    public void AddRanking(string name, int rank, bool passedFinishline, float time)
    {
        Ranking entry = ranking.Find(r => r.name == name);
        if (entry == null)
        {
            entry = new Ranking { name = name };
            ranking.Add(entry);
        }
        entry.rank = rank;
        entry.PassedFinishline = passedFinishline;
        entry.time = time;
        ranking.Sort((a, b) => a.rank.CompareTo(b.rank));
    }
}
