/*
 * Persistent singleton exposing one public flag, firebaseReady, which starts false.
 */
using UnityEngine;

public class FirebaseInitializer : MySingletonPersistent<FirebaseInitializer>
{
    public bool firebaseReady = false;
}
