// Stand-in for the Discord game SDK. There is no Discord app here: the SDK starts without one,
// logs the activity set, and answers Ok through the callback on the next RunCallbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Discord
{
    public enum Result { Ok = 0, InternalError = 4 }

    public enum CreateFlags { NoRequireDiscord = 1 }

    public class ResultException : Exception
    {
        public readonly Result Result;

        public ResultException(Result result) : base("Discord result: " + result)
        {
            Result = result;
        }
    }

    public struct ActivityTimestamps
    {
        public long Start;
    }

    public struct ActivityAssets
    {
        public string LargeImage;
        public string LargeText;
    }

    public struct Activity
    {
        public string State;
        public string Details;
        public ActivityTimestamps Timestamps;
        public ActivityAssets Assets;
    }

    public class Discord : IDisposable
    {
        internal readonly Queue<Action> pending = new Queue<Action>();
        readonly ActivityManager activityManager;
        bool disposed;

        /// <summary>
        /// Ignores clientId and flags and never fails, whereas the SDK's constructor throws a
        /// ResultException when it cannot start.
        /// </summary>
        public Discord(long clientId, ulong flags)
        {
            activityManager = new ActivityManager(this);
        }

        public ActivityManager GetActivityManager()
        {
            if (disposed) throw new ResultException(Result.InternalError);
            return activityManager;
        }

        public void RunCallbacks()
        {
            if (disposed) throw new ResultException(Result.InternalError);
            while (pending.Count > 0) pending.Dequeue()();
        }

        public void Dispose()
        {
            disposed = true;
            pending.Clear();
        }
    }

    public class ActivityManager
    {
        public delegate void UpdateActivityHandler(Result result);
        public delegate void ClearActivityHandler(Result result);

        readonly Discord discord;

        internal ActivityManager(Discord discord)
        {
            this.discord = discord;
        }

        public void UpdateActivity(Activity activity, UpdateActivityHandler callback)
        {
            Debug.Log($"[Discord] activity details={activity.Details} state={activity.State} start={activity.Timestamps.Start}");
            discord.pending.Enqueue(() => callback(Result.Ok));
        }

        public void ClearActivity(ClearActivityHandler callback)
        {
            Debug.Log("[Discord] activity cleared");
            discord.pending.Enqueue(() => callback(Result.Ok));
        }
    }
}
