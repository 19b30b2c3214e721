/*
 * Keeps a queue of nations due to act. Update enqueues a random active nation every 20 seconds of
 * unpaused game time. Each EventUpdateLoop call takes the head of the queue, runs its NationMove
 * and enqueues 0 to 2 random neighbours, so activity spreads outward from its starting point.
 * StartConflict separately tries a war from a random active nation.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;

public class EventGiver : MySingleton<EventGiver>
{
    public List<Nation> origins = new List<Nation>();
    private float randomTimer;
    public void EventUpdateLoop()
    {
        // An empty queue receives a random active nation, so there is always a head to take.
        if (origins.Count < 1) // it shouldn't be 0 but fallback
        {
            origins.Add(Utils.GetRandom(Events.activeNations));
        }

        var currentNation = origins[0];
        // The queue is first in, first out; a destroyed nation is dropped without acting or
        // spreading.
        origins.RemoveAt(0);
        /// a nation can get destroyed and it doesn't get removed right away. could change that but this works fine
        if (currentNation.destroyed)
        {
            return;
        }
        currentNation.NationMove();
        //do between 0 and 2 incidences from that nation
        int amountToSpread = UnityEngine.Random.Range(0, 3);
        if (currentNation.neighbours.Count > 0)
        {
            for (int i = 0; i < amountToSpread; i++)
            {
                origins.Add(Utils.GetRandom(currentNation.neighbours));
            }
        }
    }

    void Update()
    {
        if (!Session.Instance.activeStateOn || Session.Instance.gamePaused)
        {
            return;
        }

        // The timer starts at 0, so the first incidence is added on the first active, unpaused
        // frame.
        randomTimer-= Time.deltaTime;
        if (randomTimer < 0)
        {
            randomTimer = 20;
            //add a random incidence
            origins.Add(Utils.GetRandom(Events.activeNations));
        }
    }

    IEnumerator EventRoutine(float time, Action eventToDo)
    {
        float elapsedTime = 0;
        while (elapsedTime < time)
        {
            // Time only accumulates while the game is unpaused, so pauses delay the action by
            // their full length.
            if (!Session.Instance.gamePaused)
            {
                elapsedTime = elapsedTime + Time.deltaTime;
            }
            yield return null;
        }
        eventToDo?.Invoke();
        yield break;
    }

    public void StartConflict()
    {
        // Picks a random active nation.
        var nation = Events.activeNations[UnityEngine.Random.Range(0, Events.activeNations.Count)];
        var target = MySingleton<Events>.Instance.GetWarTarget(nation);
        MySingleton<Events>.Instance.TryWar(nation, target, false, false);
        var spreadNumber = UnityEngine.Random.Range(0, 100);
    }

    public enum EventType
    {
        War,
        Ally,
        JoinAttacker,
        JoinDefender,
        AttackRandomParticipant,
        AllyNeighbour
    }

    public List<EventType> GetPossibleConsequences(EventType eventt)
    {
        if (eventt == EventType.War)
        {
            return new List<EventType> { EventType.JoinAttacker, EventType.JoinDefender };
        }
        // Any type other than War maps to Ally alone.
        return new List<EventType> { EventType.Ally };
    }
}
