using UnityEngine;

/// <summary>
/// In-game seconds to calendar dates. On the month scale MONTHS_PER_SECOND months pass each second
/// (a year is 6 s) and times are counted from monthScaleStartTime, the start date in seconds from
/// January of year 0. On the day scale DAYS_PER_SECOND days of a 365-day year pass each second from
/// the first day of the start month.
/// </summary>
public static class TimeFunctions
{
    private static readonly int[] DAYS_IN_MONTH = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
    private const int DAYS_IN_YEAR = 365;

    public static float GetMonthScaleStartTime(int year, int month)
    {
        return (year * 12 + month) / Constants.MONTHS_PER_SECOND;
    }

    public static int InGameSecondsToYear(float seconds)
    {
        GetDate(seconds, out int year, out int _, out int _);
        return year;
    }

    /// <summary>
    /// Month of the year, 0 for January.
    /// </summary>
    public static int InGameSecondsToMonth(float seconds)
    {
        GetDate(seconds, out int _, out int month, out int _);
        return month;
    }

    public static int GetCurrentYear()
    {
        return InGameSecondsToYear(MySingleton<Events>.Instance.inGameTime);
    }

    /// <summary>
    /// Whole years a nation has lived in its current life, or in its last one if it is gone.
    /// </summary>
    public static int GetNationAge(Nation n)
    {
        return Mathf.FloorToInt(n.GetAge() / GetSecondsPerYear());
    }

    public static string GetFullCurrentDateString()
    {
        Events events = MySingleton<Events>.Instance;
        return GetDateString(events.inGameTime, events.startYear, events.startMonth, events.monthScaleStartTime);
    }

    /// <summary>
    /// The date a save or scenario has reached.
    /// </summary>
    public static string GetGameDataTimeText(DataCollection collection)
    {
        GameData data = collection.gameData;
        return GetDateString(data.currentGameTime, data.startingYear, data.startingMonth, GetMonthScaleStartTime(data.startingYear, data.startingMonth));
    }

    private static float GetSecondsPerYear()
    {
        return Settings.timeScale == TimeScale.Months ? 12 / Constants.MONTHS_PER_SECOND : DAYS_IN_YEAR / Constants.DAYS_PER_SECOND;
    }

    private static void GetDate(float seconds, out int year, out int month, out int day)
    {
        Events events = MySingleton<Events>.Instance;
        GetDate(seconds, events.startYear, events.startMonth, events.monthScaleStartTime, out year, out month, out day);
    }

    private static void GetDate(float seconds, int startYear, int startMonth, float monthScaleStartTime, out int year, out int month, out int day)
    {
        if (Settings.timeScale == TimeScale.Months)
        {
            int months = Mathf.FloorToInt((monthScaleStartTime + seconds) * Constants.MONTHS_PER_SECOND);
            year = FloorDiv(months, 12);
            month = months - year * 12;
            day = 1;
            return;
        }

        int days = Mathf.FloorToInt(seconds * Constants.DAYS_PER_SECOND);
        for (int m = 0; m < startMonth; m++)
        {
            days += DAYS_IN_MONTH[m];
        }
        int years = FloorDiv(days, DAYS_IN_YEAR);
        year = startYear + years;
        days -= years * DAYS_IN_YEAR;

        month = 0;
        while (days >= DAYS_IN_MONTH[month])
        {
            days -= DAYS_IN_MONTH[month];
            month++;
        }
        day = days + 1;
    }

    private static string GetDateString(float seconds, int startYear, int startMonth, float monthScaleStartTime)
    {
        GetDate(seconds, startYear, startMonth, monthScaleStartTime, out int year, out int month, out int day);
        string monthName = LocalizationSystem.Localize("month_" + month);
        return Settings.timeScale == TimeScale.Months ? $"{monthName} {year}" : $"{day} {monthName} {year}";
    }

    private static int FloorDiv(int a, int b)
    {
        int quotient = a / b;
        return (a % b != 0 && (a < 0) != (b < 0)) ? quotient - 1 : quotient;
    }
}
