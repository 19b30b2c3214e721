/*
 * Keeps each nation's opinion of other nations as a value clamped to -1..1, in a static nested
 * dictionary keyed by holder, then target. Changes go through the static UpdateOpinion, which
 * raises an event that this component handles only while enabled, so changes made with no enabled
 * instance are dropped. Unknown pairs read as 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

public class OpinionManager : MySingleton<OpinionManager>
{
    public static Dictionary<Nation, Dictionary<Nation, float>> opinions;
    public static event Action<Nation, Nation, float> updateOpinion;

    public static void UpdateOpinion(Nation nation, Nation opinionTarget, float opinionChange)
    {
        updateOpinion?.Invoke(nation, opinionTarget, opinionChange);
    }

    public override void Awake()
    {
        base.Awake();
        // Awake replaces the table, so opinions start empty and stay null until the first Awake.
        opinions = new Dictionary<Nation, Dictionary<Nation, float>>();
    }

    void OnEnable()
    {
        OpinionManager.updateOpinion += OnUpdateOpinion;
    }

    void OnDisable()
    {
        OpinionManager.updateOpinion -= OnUpdateOpinion;
    }

    void OnUpdateOpinion(Nation nation, Nation opinionTarget, float opinionChange)
    {
        // Preferably it was the attacked nation that calls this, but this works also
        if (!opinions.ContainsKey(nation))
            opinions[nation] = new Dictionary<Nation, float>();
        if (!opinions[nation].ContainsKey(opinionTarget))
            opinions[nation][opinionTarget] = 0;

        // Example: 0.8 plus 0.5 is clamped to 1.
        opinions[nation][opinionTarget] = Mathf.Clamp(opinions[nation][opinionTarget] + opinionChange, -1f, 1f);
    }

    public static float GetOpinion(Nation nation, Nation opinionTarget)
    {
        if (!opinions.ContainsKey(nation))
            return 0;
        if (!opinions[nation].ContainsKey(opinionTarget))
            return 0;

        return opinions[nation][opinionTarget];
    }
}
