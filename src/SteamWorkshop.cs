/*
 * Wraps the Steam UGC API to upload a local content folder as a new or updated Workshop item, load
 * the user's published items, and list and describe downloaded subscribed items. Steam answers
 * asynchronously, so each request keeps a CallResult in a static field and its handler continues
 * the chain. SubmitToWorkshop leads either to CreateItem then OnCreateItem, or straight to
 * UpdateWorkshopItem, and both submit and end in OnSubmitItem. itemToSubmit is set first and read
 * by each later step. GetDownloadedItemPaths also starts the query that fills
 * subscribedWorkshopItems, which the lookup methods read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class SteamWorkshop
{
    /// <summary>
    /// Raised after each published-items query completes, with the newly replaced list; the list is
    /// empty if the query failed.
    /// </summary>
    public static event System.Action<List<SteamUGCDetails_t>> createdItemsListUpdated;

    /// <summary>
    /// Each pending Steam call keeps its CallResult in one of these fields, so it stays referenced
    /// until the response arrives. A new request of the same kind replaces the previous one.
    /// </summary>
    private static CallResult<CreateItemResult_t> itemCreatedResult;
    private static CallResult<SubmitItemUpdateResult_t> itemSubmittedResult;
    private static CallResult<SteamUGCQueryCompleted_t> loadCreatedItemsResult;
    private static CallResult<SteamUGCQueryCompleted_t> metadataLoadResult;

    /// <summary>
    /// Shared by the create and update paths and reassigned by each StartItemUpdate call.
    /// </summary>
    private static UGCUpdateHandle_t itemUpdateHandle;

    /// <summary>
    /// Set by SubmitToWorkshop and read later by the asynchronous create callback. A second
    /// submission made before the first finishes replaces it.
    /// </summary>
    private static WorkshopItemContent itemToSubmit;

    // Workshop tags used with item uploading
    public const string TAG_M_HISTORICAL = "Maps - Historical";
    public const string TAG_M_ALT_HISTORY = "Maps - Alternative History";
    public const string TAG_M_FANTASY = "Maps - Fantasy";
    public const string TAG_M_MODERN = "Maps - Modern Day";

    public const string TAG_S_HISTORICAL = "Scenarios - Historical";
    public const string TAG_S_ALT_HISTORY = "Scenarios - Alternative History";
    public const string TAG_S_FANTASY = "Scenarios - Fantasy";
    public const string TAG_S_MODERN = "Scenarios - Modern Day";

    public const string TAG_F_FLAGPACKS = "Flag Packs";

    /// <summary>
    /// Filled by OnQueryCompleted in the query's order, most recently updated first.
    /// SubmitToWorkshop indexes into this list when updating.
    /// </summary>
    public static List<SteamUGCDetails_t> publishedWorkshopItems = new List<SteamUGCDetails_t>();

    /// <summary>
    /// Filled by OnItemQueryCompleted, so it is empty, or still holds older data, until that query
    /// returns.
    /// </summary>
    public static List<SteamUGCDetails_t> subscribedWorkshopItems = new List<SteamUGCDetails_t>();

    /// <summary>
    /// Does nothing if Steam is not initialized. Requests only page 1 of the current user's
    /// published items, with long descriptions, and leaves the result to OnQueryCompleted.
    /// </summary>
    public static void LoadCreatedItems()
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        loadCreatedItemsResult = CallResult<SteamUGCQueryCompleted_t>.Create(OnQueryCompleted);
        UGCQueryHandle_t createdQuery = SteamUGC.CreateQueryUserUGCRequest(SteamUser.GetSteamID().GetAccountID(), EUserUGCList.k_EUserUGCList_Published, EUGCMatchingUGCType.k_EUGCMatchingUGCType_Items, EUserUGCListSortOrder.k_EUserUGCListSortOrder_LastUpdatedDesc, new AppId_t(2186320u), new AppId_t(2186320u), 1);
        SteamUGC.SetReturnLongDescription(createdQuery, true);
        SteamAPICall_t handle = SteamUGC.SendQueryUGCRequest(createdQuery);
        loadCreatedItemsResult.Set(handle);
    }

    private static void OnQueryCompleted(SteamUGCQueryCompleted_t pCallback, bool bIOFailure)
    {
        // The list is replaced before the result is checked, so a failed query leaves it empty
        // rather than stale.
        publishedWorkshopItems = new List<SteamUGCDetails_t>();

        if (pCallback.m_eResult == EResult.k_EResultOK)
        {
            // The logged count also includes results that were skipped because their own result
            // was not OK.
            for (uint i = 0; i < pCallback.m_unNumResultsReturned; i++)
            {
                SteamUGC.GetQueryUGCResult(pCallback.m_handle, i, out SteamUGCDetails_t item);
                if (item.m_eResult == EResult.k_EResultOK)
                {
                    publishedWorkshopItems.Add(item);
                }
            }
            Logger.Log($"<b>{pCallback.m_unNumResultsReturned}</b> User created items loaded", Logger.Category.SteamWorkshop);
        }
        // The query handle is released on both success and failure.
        SteamUGC.ReleaseQueryUGCRequest(pCallback.m_handle);

        createdItemsListUpdated?.Invoke(publishedWorkshopItems);
    }

    /// <summary>
    /// Does the same edit-and-submit steps as the create path, but on an existing item id and with
    /// its own change note.
    /// </summary>
    private static void UpdateWorkshopItem(PublishedFileId_t itemId)
    {
        ModalAlertPanel.Instance.ShowLoc("ws_submission_start_h", "ws_submission_start_d", false, 3f);

        itemUpdateHandle = SteamUGC.StartItemUpdate(new AppId_t(2186320u), itemId);

        SteamUGC.SetItemTitle(itemUpdateHandle, itemToSubmit.itemTitle);
        SteamUGC.SetItemDescription(itemUpdateHandle, itemToSubmit.itemDescription);
        SteamUGC.SetItemContent(itemUpdateHandle, itemToSubmit.contentFolderPath);
        SteamUGC.SetItemTags(itemUpdateHandle, itemToSubmit.itemTags);
        SteamUGC.SetItemVisibility(itemUpdateHandle, ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);

        if (itemToSubmit.dataType == DataType.Scenario)
        {
            SteamUGC.SetItemPreview(itemUpdateHandle, Path.Combine(itemToSubmit.contentFolderPath, "Preview.jpg"));
        }
        else
        {
            // HasRequiredFiles has already required exactly one PNG for non-scenario items, so
            // index 0 is that image.
            SteamUGC.SetItemPreview(itemUpdateHandle, Directory.GetFiles(itemToSubmit.contentFolderPath, "*.png")[0]);
        }

        SteamAPICall_t apiCall = SteamUGC.SubmitItemUpdate(itemUpdateHandle, $"Workshop item updated! (Game Version: {Application.version})");
        Logger.Log("Submit", Logger.Category.SteamWorkshop);
        itemSubmittedResult = CallResult<SubmitItemUpdateResult_t>.Create(OnSubmitItem);
        itemSubmittedResult.Set(apiCall);
    }

    /// <summary>
    /// Used for the main items that we upload
    /// </summary>
    public static void SubmitToWorkshop(WorkshopItemContent item, bool update, int itemIndex)
    {
        // When update is true, itemIndex must point into publishedWorkshopItems, so
        // LoadCreatedItems must have completed first. Otherwise a new item is created and the rest
        // happens in OnCreateItem. If Steam is not initialized or the folder fails
        // HasRequiredFiles, only an error alert is shown.
        if (SteamManager.Initialized && HasRequiredFiles(item))
        {
            itemToSubmit = item;

            if (update)
            {
                UpdateWorkshopItem(publishedWorkshopItems[itemIndex].m_nPublishedFileId);
                return;
            }

            itemCreatedResult = CallResult<CreateItemResult_t>.Create(OnCreateItem);
            SteamAPICall_t apiCall = SteamUGC.CreateItem(new AppId_t(2186320u), EWorkshopFileType.k_EWorkshopFileTypeCommunity);
            itemCreatedResult.Set(apiCall);
        }
        else
        {
            ModalAlertPanel.Instance.ShowLoc("ws_creation_fail", "ws_not_right_files", true, 3f);
            Debug.Log($"Something went wrong {SteamManager.Initialized}");
            return;
        }
    }

    /// <summary>
    /// A scenario needs a file named after its title with the .aoc extension, so the title Europe
    /// needs Europe.aoc. A flag pack needs exactly one PNG plus flagPackNames.txt, and any other
    /// type needs exactly one PNG.
    /// </summary>
    private static bool HasRequiredFiles(WorkshopItemContent item)
    {
        if (item.dataType == DataType.Scenario)
        {
            return File.Exists(Path.Combine(item.contentFolderPath, $"{item.itemTitle}.aoc"));
        }
        else if (item.dataType == DataType.FlagPack)
        {
            return Directory.GetFiles(item.contentFolderPath, "*.png").Length == 1 && File.Exists(Path.Combine(item.contentFolderPath, "flagPackNames.txt"));
        }
        return Directory.GetFiles(item.contentFolderPath, "*.png").Length == 1;
    }
    /// <summary>
    /// If the user has not accepted the Workshop legal agreement, shows an error and opens the
    /// agreement in the overlay without uploading. On success, fills the new item from itemToSubmit
    /// and submits it.
    /// </summary>
    private static void OnCreateItem(CreateItemResult_t pCallback, bool bIOFailure)
    {
        // if the user has to accept the legal agreement....
        if (pCallback.m_bUserNeedsToAcceptWorkshopLegalAgreement)
        {
            ModalAlertPanel.Instance.ShowLoc("ws_submission_fail_h", "ws_submission_fail_d", isError: true, showTime: 3f);
            SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/workshoplegalagreement", EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
            return;
        }

        if (pCallback.m_eResult == EResult.k_EResultOK)
        {
            Debug.Log($"Item created with file id {pCallback.m_nPublishedFileId.m_PublishedFileId}");
            ModalAlertPanel.Instance.ShowLoc("ws_submission_start_h", "ws_submission_start_d", false, 3f);

            itemUpdateHandle = SteamUGC.StartItemUpdate(new AppId_t(2186320u), pCallback.m_nPublishedFileId);

            SteamUGC.SetItemTitle(itemUpdateHandle, itemToSubmit.itemTitle);
            SteamUGC.SetItemDescription(itemUpdateHandle, itemToSubmit.itemDescription);
            SteamUGC.SetItemContent(itemUpdateHandle, itemToSubmit.contentFolderPath);
            SteamUGC.SetItemTags(itemUpdateHandle, itemToSubmit.itemTags);
            SteamUGC.SetItemVisibility(itemUpdateHandle, ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);

            if (itemToSubmit.dataType == DataType.Scenario)
            {
                SteamUGC.SetItemPreview(itemUpdateHandle, Path.Combine(itemToSubmit.contentFolderPath, "Preview.jpg"));
            }
            else
            {
                SteamUGC.SetItemPreview(itemUpdateHandle, Directory.GetFiles(itemToSubmit.contentFolderPath, "*.png")[0]);
            }

            SteamAPICall_t apiCall = SteamUGC.SubmitItemUpdate(itemUpdateHandle, $"Workshop item created! (Game Version: {Application.version})");

            itemSubmittedResult = CallResult<SubmitItemUpdateResult_t>.Create(OnSubmitItem);
            itemSubmittedResult.Set(apiCall);
        }
        else
        {
            Debug.LogError($"Item Creation Failed!! {pCallback.m_eResult}");
            // The Steam result is passed to the ws_error text, so the alert can show why creation
            // failed.
            ModalAlertPanel.Instance.Show(LocalizationSystem.Localize("ws_creation_fail"), LocalizationSystem.Localize("ws_error", pCallback.m_eResult), true, 3f);
        }
    }

    /// <summary>
    /// On success, shows a confirmation, opens the item's page in the Steam overlay and reloads the
    /// published list so a later update can find the new item by index.
    /// </summary>
    private static void OnSubmitItem(SubmitItemUpdateResult_t pCallback, bool bIOFailure)
    {
        Debug.Log($"Submit item completed with state {pCallback.m_eResult}");

        if (pCallback.m_eResult == EResult.k_EResultOK)
        {
            ModalAlertPanel.Instance.ShowLoc("ws_published_h", "ws_published_d", isError: false, showTime: 4f);
            SteamFriends.ActivateGameOverlayToWebPage("steam://url/CommunityFilePage/" + pCallback.m_nPublishedFileId, EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
            LoadCreatedItems();
        }
        else
        {
            Debug.LogError($"Item Creation Failed!! {pCallback.m_eResult}");
            ModalAlertPanel.Instance.Show(LocalizationSystem.Localize("ws_submission_fail_h"), LocalizationSystem.Localize("ws_error", pCallback.m_eResult), true, 3f);
        }
    }

    /// <summary>
    /// Get the directories of all the downloaded workshop maps/scenarios on this PC
    /// </summary>
    public static List<string> GetDownloadedItemPaths(DataType dataType)
    {
        // Builds the returned paths right away from the install folders, while the metadata query
        // sent here fills subscribedWorkshopItems later. Maps yield the path of a PNG file;
        // scenarios and flag packs yield the item directory. Items not yet downloaded are logged
        // and skipped. With no subscriptions or Steam not initialized, the list is empty and no
        // query is sent.
        List<string> paths = new List<string>();

        if (SteamManager.Initialized)
        {
            //Figure out how many items we are subsribed to
            uint itemCount = SteamUGC.GetNumSubscribedItems();
            if (itemCount > 0)
            {
                PublishedFileId_t[] subscribedItemList = new PublishedFileId_t[itemCount];
                SteamUGC.GetSubscribedItems(subscribedItemList, itemCount);

                // Create a query handle that will request all the info about the items we are subscribed to
                UGCQueryHandle_t queryMetadataHandle = SteamUGC.CreateQueryUGCDetailsRequest(subscribedItemList, itemCount);

                // Lets get the long description as well.
                SteamUGC.SetReturnLongDescription(queryMetadataHandle, true);

                SteamAPICall_t metadataQuery = SteamUGC.SendQueryUGCRequest(queryMetadataHandle);
                metadataLoadResult = CallResult<SteamUGCQueryCompleted_t>.Create(OnItemQueryCompleted);
                metadataLoadResult.Set(metadataQuery);

                // Gather all the itemDirectories we need to grab found map files from
                foreach (var item in subscribedItemList)
                {
                    // Only the folder path is used here; 1024 is the buffer size given for it.
                    SteamUGC.GetItemInstallInfo(item, out ulong _, out string itemDirectory, 1024, out _);

                    if (itemDirectory == null || !Directory.Exists(itemDirectory))
                    {
                        Debug.LogError($"Workshop item with id {item} failed to load due to not being downloaded");
                        continue;
                    }

                    if ((dataType == DataType.Map))
                    {
                        // A folder holding a scenario file or a flag-pack names file is not
                        // treated as a map, even if it contains a PNG.
                        if (Directory.GetFiles(itemDirectory, "*.aoc").Length > 0 || File.Exists(Path.Combine(itemDirectory, Constants.FLAGPACK_NAMES_FILENAME)))
                        {
                            continue;
                        }
                        string[] files = Directory.GetFiles(itemDirectory, "*.png");
                        if (files.Length == 0)
                        {
                            continue;
                        }
                        paths.Add(files[0]);
                        continue;
                    }

                    if (dataType == DataType.Scenario)
                    {
                        // A scenario folder must hold exactly one .aoc file; zero files or several
                        // skip the item.
                        if (Directory.GetFiles(itemDirectory, "*.aoc").Length != 1)
                        {
                            continue;
                        }
                        paths.Add(itemDirectory);
                        continue;
                    }

                    if (dataType == DataType.FlagPack)
                    {
                        // For a flag pack to be submitted it should have a flagPackNames.txt file to associate names with the flags + a single png image.
                        if (File.Exists(Path.Combine(itemDirectory, Constants.FLAGPACK_NAMES_FILENAME)) &&
                        Directory.GetFiles(itemDirectory, "*.png").Length == 1)
                        {
                            paths.Add(itemDirectory);
                        }
                        continue;
                    }


                }
            }
        }

        return paths;
    }

    /// <summary>
    /// Follows the same pattern as OnQueryCompleted, for subscribed items, but raises no event.
    /// </summary>
    private static void OnItemQueryCompleted(SteamUGCQueryCompleted_t pCallback, bool bIOFailure)
    {
        subscribedWorkshopItems = new List<SteamUGCDetails_t>();

        if (pCallback.m_eResult == EResult.k_EResultOK)
        {
            for (uint i = 0; i < pCallback.m_unNumResultsReturned; i++)
            {
                SteamUGC.GetQueryUGCResult(pCallback.m_handle, i, out SteamUGCDetails_t item);
                if (item.m_eResult == EResult.k_EResultOK)
                {
                    subscribedWorkshopItems.Add(item);
                }
            }
            Logger.Log($"<b>{pCallback.m_unNumResultsReturned}</b> Subscribed items loaded", Logger.Category.SteamWorkshop);
        }
        SteamUGC.ReleaseQueryUGCRequest(pCallback.m_handle);
    }

    /// <summary>
    /// Looks up the owner of a subscribed item. Per the Steamworks API, RequestUserInformation
    /// returns false when the name is already available, so the name is returned only then.
    /// Otherwise the localized loading text is returned until the data arrives, and unknown ids
    /// give Unknown.
    /// </summary>
    internal static string GetCreatedByUser(ulong workshopItemId)
    {
        foreach (SteamUGCDetails_t subscribedItem in subscribedWorkshopItems)
        {
            if (subscribedItem.m_nPublishedFileId.m_PublishedFileId == workshopItemId)
            {
                var steamId = new CSteamID(subscribedItem.m_ulSteamIDOwner);
                if (!SteamFriends.RequestUserInformation(steamId, true))
                {
                    return SteamFriends.GetFriendPersonaName(steamId);
                }
                else
                {
                    return LocalizationSystem.Localize("loading");
                }
            }

        }

        return "Unknown";
    }

    internal static bool GetItemName(ulong workshopItemId, out string name)
    {
        // Id 0 never matches. When no item matches, name is empty and the result is false.
        if (workshopItemId > 0)
        {
            foreach (SteamUGCDetails_t subscribedItem in subscribedWorkshopItems)
            {
                if (subscribedItem.m_nPublishedFileId.m_PublishedFileId == workshopItemId)
                {
                    name = subscribedItem.m_rgchTitle;
                    return true;
                }
            }
        }
        name = "";
        return false;
    }

    internal static string GetLastEdited(ulong workshopItemId)
    {
        foreach (SteamUGCDetails_t subscribedItem in subscribedWorkshopItems)
        {
            if (subscribedItem.m_nPublishedFileId.m_PublishedFileId == workshopItemId)
            {
                // m_rtimeUpdated holds seconds since the Unix epoch. The result is a UTC time
                // formatted as month/day/year hour:minute.
                var t = DateTime.UnixEpoch.AddSeconds(subscribedItem.m_rtimeUpdated);
                return t.ToString("MM/dd/yyyy HH:mm");
            }

        }

        return "?";
    }

    /// <summary>
    /// Returns the long description from the subscribed-item metadata, or ? when the id is not
    /// found.
    /// </summary>
    internal static string GetLongDescription(ulong workshopItemId)
    {
        foreach (SteamUGCDetails_t subscribedItem in subscribedWorkshopItems)
        {
            if (subscribedItem.m_nPublishedFileId.m_PublishedFileId == workshopItemId)
            {
                return subscribedItem.m_rgchDescription;
            }

        }

        return "?";
    }
}

/// <summary>
/// Describes one local folder to upload. Its dataType decides which files HasRequiredFiles demands
/// and which preview image is used, and itemTitle also names the scenario file.
/// </summary>
public class WorkshopItemContent
{
    public DataType dataType;
    public string contentFolderPath;
    public string itemTitle;
    public string itemDescription;
    public List<string> itemTags;
}
