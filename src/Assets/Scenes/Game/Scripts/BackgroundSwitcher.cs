/*
 * Alternates between a day and a night background in two-hour phases counted from when the
 * component starts, and rechecks the clock once a minute.
 */
using System;
using UnityEngine;

public class BackgroundSwitcher : MonoBehaviour
{
    public GameObject dayBackground;
    public GameObject nightBackground;

    private DateTime startTime;
    private bool isDay;

    void Start()
    {
        startTime = DateTime.Now;
        UpdateBackgroundBasedOnTime();
    }

    void Update()
    {
        if (DateTime.Now.Second == 0)
        {
            UpdateBackgroundBasedOnTime();
        }
    }

    void UpdateBackgroundBasedOnTime()
    {
        TimeSpan timeElapsed = DateTime.Now - startTime;
        int hoursElapsed = (int)timeElapsed.TotalHours;

        // Integer division puts the hours into two-hour blocks: 0–1 h is block 0 (day), 2–3 h is
        // block 1 (night), and 5 h is block 2 (day again).
        isDay = (hoursElapsed / 2) % 2 == 0;
        SetDayBackgroundActive(isDay);
    }

    void SetDayBackgroundActive(bool isActive)
    {
        dayBackground.SetActive(isActive);
        nightBackground.SetActive(!isActive);
    }
}
