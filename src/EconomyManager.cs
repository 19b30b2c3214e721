/*
 * Every two seconds of real time, it sums each nation's income history, scales the sums to a 0 to
 * 1 range, and notifies the Map.
 */
using System.Linq;
using UnityEngine;

public class EconomyManager : MySingleton<EconomyManager>
{
    public AnimationCurve cityCurve;
    public AnimationCurve tradeCurve;

    int[] incomes;
    float[] incomesScaled;
    float maxIncome;
    float timer;

    public void UpdateIncomeValues()
    {
        incomes = Events.allNations.Select(nation => nation.incomeHistory.Sum()).ToArray();
        maxIncome = incomes.Max();
        // For example, totals 50 and 200 become 0.25 and 1. A maximum of zero or below makes every
        // value 0.
        incomesScaled = incomes.Select(income => maxIncome > 0 ? income / maxIncome : 0).ToArray();
    }


    private void Update()
    {
        timer -= Time.unscaledDeltaTime;
        if(timer <= 0)
        {
            timer = 2;
            UpdateIncomeValues();
            MySingleton<Map>.Instance.EconomiesUpdated();
        }
    }

    public float GetNationIncome(Nation n)
    {
        // The arrays follow the order of Events.allNations, so a nation's id must equal its
        // position there.
        return incomes[n.id];
    }
    public float GetNationIncomeScaled(Nation n)
    {
        return incomesScaled[n.id];
    }
}
