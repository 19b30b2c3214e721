/*
 * Base for timed bonuses; in random rounds, non-stackable ones refresh an existing entry of the
 * same type.
 */
using UnityEngine;

public abstract class TempBonusBase : BonusBase
{
    public abstract float Duration(Nation n);
    public abstract int Points(Nation n, out int level, params object[] parameters);
    public virtual bool CanBeStacked => false;

}
