/*
 * Destroys its GameObject once destroyTime seconds have passed, counting only while the session is
 * unpaused.
 */
using UnityEngine;

public class SimpleSuicide : MonoBehaviour
{
    public float destroyTime;
    
    void Update()
    {
        if (!Session.Instance.gamePaused) {
            destroyTime -= Time.deltaTime;
            if (destroyTime < 0)
            {
                Destroy(gameObject);
            }
        }
    }
}
