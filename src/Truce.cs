using UnityEngine;

public class Truce
{
    public int nationId;
    public float endDate;

    /// <summary>
    /// A truce lasts 10 in-game time units from when it is made.
    /// </summary>
    public Truce (int nationId)
    {
        this.nationId = nationId;
        endDate = MySingleton<Events>.Instance.inGameTime + 10;
    }
}
