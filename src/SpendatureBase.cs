/*
 * Base for spending options: a priority flag and a cost drawn from the running budget.
 */
using UnityEngine;

public abstract class SpendatureBase : BonusBase
{
    public abstract bool ShouldPrioritize(Nation n);
    public abstract int PointsSpent(Nation n, int monthlyBudget, out int level);
}
