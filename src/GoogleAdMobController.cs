/*
 * Derives from MySingletonPersistent with its own type and adds no members.
 */
using UnityEngine;

public class GoogleAdMobController : MySingletonPersistent<GoogleAdMobController>
{
}
