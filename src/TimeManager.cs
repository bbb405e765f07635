using System;
using UnityEngine;

// Game time in whole seconds since 1970 (UTC): the date read once when the scene wakes, carried on by
// the engine's clock. Timer handlers are called once per second of game time.
public class TimeManager : SSingleton<TimeManager>
{
    public enum TimeFormat
    {
        HMS,
        MS,
    }

    public delegate void OnTimeHandler(long time);

    private long syncTime;
    private float syncRealtime;
    private long lastTime;
    private OnTimeHandler onTimer;
    private OnTimeHandler onSync;

    public static long CurrentTime
    {
        get { return Instance.syncTime + (long)(Time.realtimeSinceStartup - Instance.syncRealtime); }
    }

    private void Awake()
    {
        _instance = this;
        syncTime = DateTimeOffset.Now.ToUnixTimeSeconds();
        syncRealtime = Time.realtimeSinceStartup;
        lastTime = syncTime;
    }

    private void Update()
    {
        long time = CurrentTime;
        if (onSync != null)
        {
            OnTimeHandler handlers = onSync;
            onSync = null;
            handlers(time);
        }
        if (time != lastTime)
        {
            lastTime = time;
            if (onTimer != null)
                onTimer(time);
        }
    }

    // The sync is reported on the next frame, as an answer from a time source would be.
    public void AfterSync(OnTimeHandler handler)
    {
        onSync += handler;
    }

    public void AddTimerHandler(OnTimeHandler handler)
    {
        onTimer += handler;
    }

    public void Clear()
    {
        onTimer = null;
    }

    // The date as yyyyMMdd, in local time or UTC.
    public static int GetDate(long time, bool local)
    {
        DateTimeOffset date = DateTimeOffset.FromUnixTimeSeconds(time);
        if (local)
            date = date.ToLocalTime();
        return date.Year * 10000 + date.Month * 100 + date.Day;
    }

    public static int AddDate(long time, bool local, int days)
    {
        return GetDate(time + days * 86400L, local);
    }

    public static int GetMinute(long time, bool roundUp)
    {
        return (int)(roundUp ? (time + 59) / 60 : time / 60);
    }

    public static string ToString(long time, TimeFormat format)
    {
        if (format == TimeFormat.HMS)
            return string.Format("{0:00}:{1:00}:{2:00}", time / 3600, time / 60 % 60, time % 60);
        return string.Format("{0:00}:{1:00}", time / 60, time % 60);
    }
}
