/*
 * Converts between DateTime values and Unix-epoch seconds and formats durations as clock strings.
 */
using System;
using UnityEngine;

public static class TimeTools
{
    public static long UtcCurrentTimestamp() =>
        (long) (DateTime.UtcNow - UnixStartDate()).TotalSeconds;

    /// <summary>
    /// Both dates are local, so the result counts seconds from the local-time epoch to local
    /// midnight today.
    /// </summary>
    public static double LocalDayStart() =>
        (long) (DateTime.Today - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local)).TotalSeconds;

    /// <param name="totalSeconds">total time to show (in seconds)</param>
    /// <param name="showHours">show also hours?</param>
    /// <returns>time as string in hh:mm:ss or mm:ss</returns>
    public static string TimeStringFromSeconds(float totalSeconds, bool showHours)
    {
        // Minutes use only the remainder within the hour: 3725 seconds gives 2 minutes and 5
        // seconds, "02:05", or "01:02:05" with showHours. Without showHours, whole hours are
        // dropped.
        var minutes = (int) ((totalSeconds % 3600) / 60);
        var seconds = (int) (totalSeconds % 60);

        var time = "" + minutes.ToString("D2") + ":" + seconds.ToString("D2");

        if (showHours)
        {
            var hours = (int) (totalSeconds / 3600);
            time = "" + hours.ToString("D2") + ":" + time;
        }

        return time;
    }
    
    public static DateTime FromUnixTime(long unixTime)
    {
        var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return epoch.AddSeconds(unixTime);
    }

    public static long ToUnixTime(DateTime date)
    {
        var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // Convert.ToInt64 rounds to the nearest second, whereas UtcCurrentTimestamp truncates.
        return Convert.ToInt64((date - epoch).TotalSeconds);
    }

    private static DateTime UnixStartDate() => new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
}
