using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A group of allied nations, saved in GameData.alliances. ids[0] is the leader, whose colour the
/// alliance shows and around whom a union forms. Unity runs from 0 to 100; ne is set once the
/// player has named the alliance, so generated names no longer replace it.
/// </summary>
[Serializable]
public class Alliance
{
    public string name;
    public List<int> ids;
    public float Unity;
    public bool unified;
    public bool ne;

    public bool HasNation(Nation n)
    {
        return n != null && ids.Contains(n.id);
    }

    public int GetArea()
    {
        return ids.Sum(id => Events.GetN(id).area);
    }

    public Color GetColor()
    {
        return Events.GetN(ids[0]).color;
    }

    public Color GetTextColor()
    {
        Color.RGBToHSV(GetColor(), out float hue, out float sat, out float vlu);
        return vlu < 0.33f ? Color.white : Color.black;
    }

    /// <summary>
    /// An alliance left with a single member breaks up. That member stays listed in ids, so code
    /// walking the ids while members leave still finds it.
    /// </summary>
    public void RemoveFromAlliance(Nation n)
    {
        ids.Remove(n.id);
        if (n.alliance == this)
            n.alliance = null;

        if (ids.Count < 2)
        {
            foreach (int id in ids)
                ReleaseMember(id);

            Events.alliances.Remove(this);
            PopupCommands.Instance.AllianceDisbandedText(this);
        }

        Map.Instance.UpdateWholeMap();
    }

    public void Disband()
    {
        foreach (int id in ids)
            ReleaseMember(id);

        ids.Clear();
        Events.alliances.Remove(this);
        PopupCommands.Instance.AllianceDisbandedText(this);
        Map.Instance.UpdateWholeMap();
    }

    private void ReleaseMember(int id)
    {
        Nation member = Events.GetN(id);
        if (member.alliance == this)
            member.alliance = null;
    }

    public bool CouldUnify()
    {
        return !unified && ids.Count > 1 && Unity >= Constants.UNION_THREASHOLD;
    }

    /// <summary>
    /// A union this united can merge into one nation (Events.AnnexUnion).
    /// </summary>
    public bool CouldFullyUnify()
    {
        return unified && ids.Count > 1 && Unity >= Constants.UNIFICATION_THREASHOLD;
    }

    public void FormUnion()
    {
        string oldName = name;
        unified = true;
        if (!ne)
            name = MySingletonPersistent<RandomNamesV2>.Instance.GetUnionName(Events.GetN(ids[0]));

        PopupCommands.Instance.UnionFormed(oldName, this);
        Map.Instance.UpdateWholeMap();
    }

    public void RevertUnion()
    {
        unified = false;
        if (!ne)
            name = MySingletonPersistent<RandomNamesV2>.Instance.GetAllianceName(Events.GetN(ids[0]));

        Map.Instance.UpdateWholeMap();
    }

    public void ManuallyChangeUnity(int value)
    {
        Unity = Mathf.Clamp(value, 0, 100);
    }

    public Alliance DeepCopy()
    {
        return new Alliance()
        {
            name = name,
            ids = ids?.ToList(),
            Unity = Unity,
            unified = unified,
            ne = ne
        };
    }
}
