// Stand-in for the Steamworks.NET core: SteamAPI, CallResult<T>, Callback<T>, the handle and id
// types, the enums and the result structs that the game reads. The stand-in client posts its
// answers here; RunCallbacks runs at the start of every frame and hands over the answers posted
// before that frame began (a call made in Update is answered in the next frame, one made between
// frames in the next frame to run).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamAPI
    {
        /// <summary>Guards all client state: the game sends Workshop queries from worker threads.</summary>
        internal static readonly object gate = new object();
        static readonly List<(int frame, Action deliver)> posted = new List<(int, Action)>();
        static readonly Dictionary<ulong, Action<object>> awaiting = new Dictionary<ulong, Action<object>>();
        static ulong lastCall;
        static bool started;
        /// <summary>True from this frame's RunCallbacks to its end: calls then wait a frame.</summary>
        static bool framing;

        static int PostFrame => framing ? Engine.frame : Engine.frame - 1;

        public static bool Init()
        {
            lock (gate)
            {
                if (!started)
                {
                    started = true;
                    Engine.FrameStarted += () => { RunCallbacks(); framing = true; };
                    Engine.FrameEnded += () => framing = false;
                }
            }
            // Always returns true in this stub, unlike Steamworks, where Init returns false when
            // the Steam client cannot be reached.
            return true;
        }

        public static void RunCallbacks()
        {
            var due = new List<Action>();
            lock (gate)
            {
                int frame = Engine.frame;
                due.AddRange(posted.FindAll(p => p.frame < frame).ConvertAll(p => p.deliver));
                posted.RemoveAll(p => p.frame < frame);
            }
            foreach (Action deliver in due)
            {
                try
                {
                    deliver();
                }
                catch (Exception e)
                {
                    Engine.errors++;
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>Posts the answer to a new API call and returns the call's handle.</summary>
        internal static SteamAPICall_t PostCallResult<T>(T result)
        {
            lock (gate)
            {
                ulong call = ++lastCall;
                posted.Add((PostFrame, () =>
                {
                    Action<object> deliver;
                    lock (gate)
                    {
                        if (!awaiting.Remove(call, out deliver)) return;
                    }
                    deliver(result);
                }));
                return new SteamAPICall_t(call);
            }
        }

        internal static void PostCallback<T>(T data)
        {
            lock (gate)
            {
                posted.Add((PostFrame, () => Callback<T>.Dispatch(data)));
            }
        }

        internal static void Await(ulong previous, ulong call, Action<object> deliver)
        {
            lock (gate)
            {
                awaiting.Remove(previous);
                awaiting[call] = deliver;
            }
        }
    }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        readonly APIDispatchDelegate func;
        ulong call;

        CallResult(APIDispatchDelegate func)
        {
            this.func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func) => new CallResult<T>(func);

        /// <summary>Waits for this call's answer; a call set before is no longer waited for.</summary>
        public void Set(SteamAPICall_t hAPICall)
        {
            // bIOFailure is always false here; Steamworks sets it when the call fails to get an
            // answer.
            SteamAPI.Await(call, hAPICall.m_SteamAPICall, result => func((T)result, false));
            call = hAPICall.m_SteamAPICall;
        }
    }

    public sealed class Callback<T> : IDisposable
    {
        public delegate void DispatchDelegate(T param);

        static readonly List<Callback<T>> live = new List<Callback<T>>();
        readonly DispatchDelegate func;

        Callback(DispatchDelegate func)
        {
            this.func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            lock (SteamAPI.gate) live.Add(callback);
            return callback;
        }

        public void Dispose()
        {
            lock (SteamAPI.gate) live.Remove(this);
        }

        internal static void Dispatch(T data)
        {
            Callback<T>[] listeners;
            lock (SteamAPI.gate) listeners = live.ToArray();
            foreach (Callback<T> c in listeners) c.func(data);
        }
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
    }

    public struct AppId_t
    {
        /// <summary>
        /// The id is dropped in this stub, unlike Steamworks.NET, whose AppId_t keeps it in
        /// m_AppId.
        /// </summary>
        public AppId_t(uint value) { }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public uint GetAccountID() => (uint)(m_SteamID & 0xFFFFFFFFul);
    }

    public struct PublishedFileId_t
    {
        public ulong m_PublishedFileId;
        public PublishedFileId_t(ulong value) { m_PublishedFileId = value; }
        public override string ToString() => m_PublishedFileId.ToString();
    }

    public struct UGCQueryHandle_t
    {
        public ulong m_UGCQueryHandle;
        public UGCQueryHandle_t(ulong value) { m_UGCQueryHandle = value; }
    }

    public struct UGCUpdateHandle_t
    {
        public ulong m_UGCUpdateHandle;
        public UGCUpdateHandle_t(ulong value) { m_UGCUpdateHandle = value; }
    }

    public enum EResult { k_EResultOK = 1, k_EResultInvalidParam = 8, k_EResultFileNotFound = 9 }
    public enum EWorkshopFileType { k_EWorkshopFileTypeCommunity = 0 }
    public enum ERemoteStoragePublishedFileVisibility { k_ERemoteStoragePublishedFileVisibilityPublic = 0, k_ERemoteStoragePublishedFileVisibilityPrivate = 2 }
    public enum EUserUGCList { k_EUserUGCList_Published = 0 }
    public enum EUGCMatchingUGCType { k_EUGCMatchingUGCType_Items = 0 }
    public enum EUserUGCListSortOrder { k_EUserUGCListSortOrder_LastUpdatedDesc = 3 }
    public enum EActivateGameOverlayToWebPageMode { k_EActivateGameOverlayToWebPageMode_Default = 0 }
    public enum EFloatingGamepadTextInputMode { k_EFloatingGamepadTextInputModeModeSingleLine = 0 }

    public struct CreateItemResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
        public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
    }

    public struct SubmitItemUpdateResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct SteamUGCQueryCompleted_t
    {
        public UGCQueryHandle_t m_handle;
        public EResult m_eResult;
        public uint m_unNumResultsReturned;
    }

    public struct SteamUGCDetails_t
    {
        public PublishedFileId_t m_nPublishedFileId;
        public EResult m_eResult;
        public string m_rgchTitle;
        public string m_rgchDescription;
        public ulong m_ulSteamIDOwner;
        public uint m_rtimeUpdated;
        /// <summary>The tags, comma separated.</summary>
        public string m_rgchTags;
    }

    public struct UserStatsReceived_t
    {
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public EResult m_eResult;
    }
}
