/*
 * Moves a sword marker across the map from pos1 to pos2. Init places it, plays its particles and
 * faces it toward pos2 by flipping yaw. LateUpdate slides it over about one second of unscaled
 * time, then levels its rotation and triggers the SwordSwing animation. SwingHit replays the
 * particles and SwingOver destroys the object.
 */
using UnityEngine;

public class MapSword : MonoBehaviour
{
    private Vector3 pos1;
    private Vector3 pos2;
    private float lerpValue;

    public void Init(Vector3 pos1, Vector3 pos2)
    {
        this.pos1 = pos1;
        transform.localPosition = pos1;
        GetComponent<ParticleSystem>().Play();

        this.pos2 = pos2;
        if (pos2.x > transform.position.x)
        {
            transform.eulerAngles = new Vector3(0, 0, -30);
        }
        else
        {
            transform.eulerAngles = new Vector3(0, 180, -30);
        }
    }

    public void SwingHit()
    {
        GetComponent<ParticleSystem>().Play();
    }

    public void SwingOver()
    {
        Destroy(this.gameObject);
    }

    private void LateUpdate()
    {
        if (lerpValue < 1)
        {
            // Unscaled time keeps the motion going while Time.timeScale is zero. Vector3.Lerp
            // clamps, so overshooting 1 still ends exactly at pos2.
            lerpValue += Time.unscaledDeltaTime;

            // Lerp Position
            transform.localPosition = Vector3.Lerp(pos1, pos2, lerpValue);

            // This block runs once, because lerpValue stays at or above 1 afterwards and the outer
            // check then fails.
            if (lerpValue >= 1)
            {
                // Flatten Rotation
                transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0); // Flatten

                // Animator
                GetComponent<Animator>().SetTrigger("SwordSwing");
            }
        }
    }
}
