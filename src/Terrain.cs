/// <summary>
/// Kind of a map cell. The numbers are written into saves through CompactGrid, so members keep
/// their values; Water is 0 so that a fresh grid or default(Terrain) is open sea.
/// </summary>
public enum Terrain
{
    Water = 0,
    Land = 1,
    Forest = 2,
    Hill = 3,
    Grassland = 4,
    Desert = 5,
    Tundra = 6,
    Mountain = 7,
    Crossing = 8,
}
