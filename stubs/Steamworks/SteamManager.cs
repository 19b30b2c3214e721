// Stand-in for the SteamManager sample script that starts the Steam API for the game: the stand-in
// client is always there, so Initialized is true, and the first ask starts SteamAPI, whose
// callbacks then run at the start of every frame.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => SteamAPI.Init();
}
