/// <summary>
/// Unit the in-game clock is shown in. Stored as an int in PlayerPrefs in dropdown order.
/// </summary>
public enum TimeScale
{
    Days = 0,
    Months = 1,
}
