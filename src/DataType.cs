/// <summary>
/// What a data collection or Workshop item holds. Maps are only a terrain image and carry no
/// game data.
/// </summary>
public enum DataType
{
    Map,
    Save,
    Scenario,
    FlagPack,
}
