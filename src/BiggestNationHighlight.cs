/*
 * Moves a highlight sprite to the capital of the active nation with the largest area, re-checked
 * once per second, and hides it when no session is active or no nation is active.
 */
using UnityEngine;

public class BiggestNationHighlight : MonoBehaviour
{
    [SerializeField] SpriteRenderer spriteRenderer;
    float timer;
    float updateFrequency = 1;

    void Update()
    {
        if (Session.Instance.activeStateOn && Events.activeNations.Count > 0)
        {
            spriteRenderer.enabled = true;
            timer -= Time.deltaTime;
            if (timer < 0)
            {
                timer = updateFrequency;
                // Only a strictly larger area replaces the pick, so ties keep the earlier nation;
                // the timer starts at 0, so the first active frame places the sprite at once.
                Nation biggestNation = Events.activeNations[0];
                foreach (Nation n in Events.activeNations)
                {
                    if (n.area > biggestNation.area)
                    {
                        biggestNation = n;
                    }
                }
                transform.localPosition = Map.grid.GetWorldPosition(biggestNation.capital, true);
            }
        }
        else
            spriteRenderer.enabled = false;
    }
}
