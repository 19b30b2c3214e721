/// <summary>
/// Name lists for random nations and cities. The numbers are the settings toggles rn0..rn8 and are
/// stored in PlayerPrefs; Custom uses the player's own lists.
/// </summary>
public enum RandomNameCulture
{
    Custom = -1,
    Classic = 0,
    English = 1,
    Germanic = 2,
    Romance = 3,
    Slavic = 4,
    Scandinavian = 5,
    RussianRU = 6,
    UkrainianUA = 7,
    ChineseCN = 8,
}
