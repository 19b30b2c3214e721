/*
 * Empty MonoBehaviour with no fields or behavior of its own.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SteamLinkButton : MonoBehaviour
{

}
