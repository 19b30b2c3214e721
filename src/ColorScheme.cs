/// <summary>
/// Palette for random nation colours. Stored as an int in PlayerPrefs in dropdown order.
/// </summary>
public enum ColorScheme
{
    Light = 0,
    Dark = 1,
}
