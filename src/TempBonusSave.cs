using System;

/// <summary>
/// Save form of a temporary bonus: bonus id, points, level, start time and duration.
/// </summary>
[Serializable]
public class TempBonusSave
{
    public string id;
    public int p;
    public int lvl;
    public float st;
    public float d;
}
