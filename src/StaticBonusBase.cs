/*
 * Base for bonuses recomputed each check, returning points and a display level.
 */
using UnityEngine;

public abstract class StaticBonusBase : BonusBase
{
    public abstract int Points(Nation n, out int level);
}
