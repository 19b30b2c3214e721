/*
 * One applied bonus with its points and level; temporary hits also carry a start time and
 * duration.
 */
using UnityEngine;

public struct BonusHit
{
    public BonusBase bonus;
    public int points;
    public int level;
    public bool isTemporary;
    public float startTime;
    public float duration;

    public float GetEndTime()
    {
        return startTime + duration;
    }
}
