/*
 * Keeps an in-game calendar date that advances each frame by real time divided by the configured
 * day length, and fires scheduled events once their game time has passed. The most recently
 * constructed instance becomes the static Instance. Its Update is driven by a TimeManagerUpdate
 * component on a GameObject created in the constructor. Freezing zeroes Unity's time scale and
 * remembers the previous scale, while pausing only flags time as frozen, so deltaTime and
 * realDeltaTime return zero. The static accessors that read Instance need one to exist.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TimeManager
{
    public const int minutesInDay = 1440;

    #region Debug
    private static float prevTimeScale = 1.0f;

    public static void SetZeroTimeScale()
    {
        TimeScaleFactor = 0.0f;
    }

    public static void HalveTimeScale()
    {
        TimeScaleFactor /= 2.0f;
    }

    public static void DoubleTimeScale()
    {
        TimeScaleFactor *= 2.0f;
    }

    public static void SetPrevTimeScale()
    {
        TimeScaleFactor = prevTimeScale;
    }

    public static float TimeScaleFactor
    {
        get { return Time.timeScale; }
        set
        { 
            // Values of 100 or more are ignored, leaving both the scale and the remembered
            // previous scale unchanged.
            if (value < 100.0f) 
            {
                // Only one step of history is kept, so freezing or unfreezing twice in a row would
                // lose the real scale; FreezeTime and UnfreezeTime guard against that.
                prevTimeScale = TimeScaleFactor;
                Time.timeScale = value;
            }
        }
    }

    #endregion

    public static float gameDayLengthInSeconds;

    public static float deltaTime 
    { 
        get 
		{ 
			if (IsTimeFrozen()) 
			{ 
				return 0.0f; 
			} 
			else 
			{
                // Gives game days elapsed this frame: a 600-second day and a 0.02-second frame
                // return 0.02 / 600 ≈ 0.0000333.
                return Time.deltaTime / gameDayLengthInSeconds;
			}
		}
	}

    public static float realDeltaTime { get { return IsTimeFrozen() ? 0.0f : Time.deltaTime; } }

    public static TimeManager Instance;

    TimeManagerData timeManagerData;
    List<ScheduledEvent> events;

    bool timeFrozen;

    public event Action updateEvent;

    TimeSpan span;

    public TimeManager(TimeManagerData data = null)
    {
        // A new instance takes over, and the old one's scheduled events are dropped.
        if (Instance != null)
        {
            Instance.events.Clear();
            updateEvent = null;
        }

        Instance = this;

        var gameObject = new GameObject("TimeManagerUpdate");
        updater = gameObject.AddComponent<TimeManagerUpdate>();
        updater.updateEvent += Update;

        gameDayLengthInSeconds = StreamingAssetManager.Instance.GetSettings<GlobalSettings>().gameDayLengthInSeconds;

        events = new List<ScheduledEvent>();

        // With no saved data, the calendar starts at the current system date and time.
        timeManagerData = data ?? new TimeManagerData(DateTime.Now);
    }

    TimeManagerUpdate updater;

    public static double getTimeSinceBeginning()
    {
        return Instance.timeManagerData.GetSpanSinceBeginning().TotalMinutes;
    }

    public static double getTimeSinceBeginningInDays()
    {
        return Instance.timeManagerData.GetSpanSinceBeginning().TotalDays;
    }

    /// <returns>Day number</returns>
    public static int GetDayNumber()
    {
        // Whole days elapsed plus one, so the first day is day 1; a span of 1.5 days gives day 2.
        return Instance.timeManagerData.GetSpanSinceBeginning().Days + 1;
    }

    private void Update()
    {
        timeManagerData.currentDate = timeManagerData.currentDate.AddDays(deltaTime); 
        span = timeManagerData.currentDate- timeManagerData.startDate;

        // Repeating events are rescheduled from the current date, not from the missed occurrence,
        // so each fires at most once per frame. One-shot events are removed, and i steps back so
        // that the next event is not skipped.
        for (int i = 0; i<events.Count; i++)
		{
			if (events[i].nextOccurancy < timeManagerData.currentDate)
			{
				events[i].action();
				if (events[i].repeat)
				{
					events[i].nextOccurancy = Instance.timeManagerData.currentDate.Add(events[i].deltaTime);
				}
				else
				{
					events.RemoveAt(i);
					i--;
				}
			}
		}

        if (updateEvent != null)
        {
            updateEvent();
        }
    }

    public TimeManagerData GetPersistantData()
    {
        return timeManagerData;
    }

    public static bool DoesInstanceExist()
    {
        return Instance == null ? false : true;
    }

    public static TimeSpan GetTimeSpan()
    {
        // The span is refreshed only in Update, so it can lag by one frame.
        return Instance.span;
    }

    public static bool IsTimeFrozen()
    {
        return Instance.timeFrozen;
    }

    public static void FreezeTime()
    {
        // The guard keeps a second freeze from recording zero as the previous scale.
        if (Instance == null || Instance.timeFrozen)
        {
            return;
        }
        SetZeroTimeScale();
        Instance.timeFrozen = true;
    }

    public static void UnfreezeTime()
    {
        if (Instance == null || !Instance.timeFrozen)
        {
            return;
        }
        SetPrevTimeScale();
        Instance.timeFrozen = false;
    }

    /// <summary>
    /// Reset timer state
    /// </summary>
    public static void ResetTime()
    {
        if (Instance == null)
        {
            return;
        }
        // Goes through the setter, so the scale in use before the reset becomes the remembered
        // one.
        TimeScaleFactor = 1.0f;
        Instance.timeFrozen = false;
    }

    public static void Pause()
    {
        Instance.timeFrozen = true;
        // Unlike FreezeTime, this leaves Unity's time scale alone; the huge day length also drives
        // deltaTime toward zero.
        gameDayLengthInSeconds = float.MaxValue;
    }

    public static void Resume()
    {
        Instance.timeFrozen = false;
        gameDayLengthInSeconds = StreamingAssetManager.Instance.GetSettings<GlobalSettings>().gameDayLengthInSeconds;
    }

    public static void RemoveScheduledEvent(ScheduledEvent scheduledEvent)
    {
        Instance.events.Remove(scheduledEvent);
    }

    public static void ScheduleEvent(ScheduledEvent scheduledEvent)
    {
        // The first occurrence falls deltaTime after the current game date.
        scheduledEvent.nextOccurancy = Instance.timeManagerData.currentDate.Add(scheduledEvent.deltaTime);
        Instance.events.Add(scheduledEvent);
    }

    ~TimeManager()
    {
        updateEvent = null;
    }
}

/// <summary>
/// Relays Unity's per-frame Update to the TimeManager, which subscribes in its constructor.
/// </summary>
public class TimeManagerUpdate : MonoBehaviour
{
    public event Action updateEvent;

    void Update()
    {
        updateEvent();
    }

    void OnDestroy()
    {
        updateEvent = null;
    }
}
