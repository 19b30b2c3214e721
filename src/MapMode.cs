/// <summary>
/// How the map is coloured. Normal is the plain political map.
/// </summary>
public enum MapMode
{
    Normal,
    Terrain,
    Diplomatic,
    Alliance,
    Puppet,
    Wars,
    Income,
}
