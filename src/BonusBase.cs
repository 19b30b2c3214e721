/*
 * Shared asset base for bonuses: an eligibility test, a name key, an icon and a tint.
 */
using UnityEngine;

public abstract class BonusBase : ScriptableObject
{
    public abstract bool RequirementMent(Nation n);
    public string locName;
    public Sprite icon;
    public Color iconColor = Color.white;
}
