/*
 * Sends messages to the Unity console, each prefixed with a Category name. Log, Warning and Error
 * each build a "Category: message" string. Inside the editor the category name is bolded and
 * colored with rich-text tags; outside it the text stays plain. Log takes its color from
 * GetColorFromCategory, while Warning and Error use fixed yellow and red.
 */
using UnityEngine;
using System;

namespace App.Utils
{
    public static class Logger
    {
        public enum Category
        {
            General,
            Timer,
            SteamAPI,
            SteamWorkshop,
            AdMob,
            UnityPurchasing,
            FileReading,
            WorkshopItemPage,
            NationView,
            GameEvents,
            EventStopper,

            UnityAnalytics,
            Firebase,
        }

        /// <summary>
        /// Maps a category to a hex color string for editor rich text. The six service categories
        /// share one color. Any category without its own case, such as Timer, FileReading or
        /// NationView, falls through to white.
        /// </summary>
        public static string GetColorFromCategory(Category category)
        {
            switch (category)
            {
                case Category.General:
                    return "#f58d42";
                case Category.EventStopper:
                    return "#edce32";
                case Category.SteamAPI:
                case Category.SteamWorkshop:
                case Category.AdMob:
                case Category.UnityPurchasing:
                case Category.UnityAnalytics:
                case Category.Firebase:
                    return "#75c6e6";
                case Category.GameEvents:
                    return "#0d630c";
                default:
                    return "#ffffff";

            }
        }

        public static void Log(object logObject, Category category)
        {
            // Application.isEditor selects the format, so player builds never see color or bold
            // tags in their log text.
            if (!Application.isEditor)
            {
                Debug.Log(string.Format("{0}: {1}", category, logObject));
            }
            else Debug.Log(string.Format("<color={0}><b>{1}</b></color>: {2}", GetColorFromCategory(category), category, logObject));
        }

        public static void Warning(object logObject, Category category)
        {
            if (!Application.isEditor)
            {
                Debug.LogWarning(string.Format("{0}: {1}", category, logObject));
            }
            else Debug.LogWarning(string.Format("<color=yellow><b>{0}</b></color>: {1}", category, logObject));
        }

        public static void Error(object logObject, Category category, Exception e = null)
        {
            if (!Application.isEditor)
            {
                Debug.LogError(string.Format("{0}: {1}", category, logObject));
            }
            else Debug.LogError(string.Format("<color=red><b>{0}</b></color>: {1}", category, logObject));
            // The exception is logged as a separate console entry after the message, which keeps
            // its own stack trace. When e is null, only the message is logged.
            if (e != null)
            {
                Debug.LogException(e);
            }
        }
    }
}
