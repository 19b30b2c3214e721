/// <summary>
/// Where a map, scenario or flag pack came from: shipped with the game, made by the player, or
/// downloaded from the Workshop.
/// </summary>
public enum DataSource
{
    Premade,
    Custom,
    Workshop,
}
