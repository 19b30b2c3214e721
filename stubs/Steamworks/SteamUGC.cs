// Stand-in for the Steam client's Workshop (SteamUGC), kept in GAME_DATA_PATH/steam/workshop: an
// item is <id>.json (its details), the folder <id>/ (its content, where it is installed) and its
// preview <id>_preview.<ext>. Every item there is one of this user's subscriptions. Answers come
// through CallResults, in the frame after the call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUGC
    {
        const int PageSize = 50;
        const int ShortDescriptionLength = 255;

        class Item
        {
            public ulong id;
            public string title = "";
            public string description = "";
            public List<string> tags = new List<string>();
            public ulong owner;
            public ERemoteStoragePublishedFileVisibility visibility = ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPrivate;
            public uint updated;
            public string preview;
        }

        class Update
        {
            public ulong id;
            public string title, description, content, preview;
            public List<string> tags;
            public ERemoteStoragePublishedFileVisibility? visibility;
        }

        class Query
        {
            public ulong[] ids;
            public uint owner;
            public uint page;
            public bool longDescription;
            public List<SteamUGCDetails_t> results = new List<SteamUGCDetails_t>();
        }

        static readonly Dictionary<ulong, Update> updates = new Dictionary<ulong, Update>();
        static readonly Dictionary<ulong, Query> queries = new Dictionary<ulong, Query>();
        static ulong lastHandle;

        static string Root => Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "steam", "workshop")).FullName;
        static string RecordPath(ulong id) => Path.Combine(Root, id + ".json");
        static uint Now => (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        static Item Load(ulong id) => File.Exists(RecordPath(id)) ? JsonConvert.DeserializeObject<Item>(File.ReadAllText(RecordPath(id))) : null;

        static void Save(Item item) => File.WriteAllText(RecordPath(item.id), JsonConvert.SerializeObject(item, Formatting.Indented));

        static List<Item> AllItems()
        {
            return Directory.GetFiles(Root, "*.json")
                .Select(f => ulong.TryParse(Path.GetFileNameWithoutExtension(f), out ulong id) ? Load(id) : null)
                .Where(item => item != null)
                .OrderBy(item => item.id)
                .ToList();
        }

        /// <summary>
        /// The app id and file type are ignored here.
        /// </summary>
        public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType)
        {
            var item = new Item { owner = SteamUser.GetSteamID().m_SteamID, updated = Now };
            lock (SteamAPI.gate)
            {
                item.id = AllItems().Select(i => i.id).DefaultIfEmpty(0ul).Max() + 1;
                Save(item);
            }
            Debug.Log($"[Steam] workshop item {item.id} created");
            // Creating an item always succeeds here and never asks for the legal agreement. Steam
            // can fail the call or set m_bUserNeedsToAcceptWorkshopLegalAgreement.
            return SteamAPI.PostCallResult(new CreateItemResult_t { m_eResult = EResult.k_EResultOK, m_nPublishedFileId = new PublishedFileId_t(item.id) });
        }

        public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID)
        {
            lock (SteamAPI.gate)
            {
                updates[++lastHandle] = new Update { id = nPublishedFileID.m_PublishedFileId };
                return new UGCUpdateHandle_t(lastHandle);
            }
        }

        static bool Edit(UGCUpdateHandle_t handle, Action<Update> change)
        {
            lock (SteamAPI.gate)
            {
                if (!updates.TryGetValue(handle.m_UGCUpdateHandle, out Update update)) return false;
                change(update);
                return true;
            }
        }

        public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle) => Edit(handle, u => u.title = pchTitle);
        public static bool SetItemDescription(UGCUpdateHandle_t handle, string pchDescription) => Edit(handle, u => u.description = pchDescription);
        public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder) => Edit(handle, u => u.content = pszContentFolder);
        public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile) => Edit(handle, u => u.preview = pszPreviewFile);
        public static bool SetItemTags(UGCUpdateHandle_t updateHandle, IList<string> pTags) => Edit(updateHandle, u => u.tags = pTags.ToList());
        public static bool SetItemVisibility(UGCUpdateHandle_t handle, ERemoteStoragePublishedFileVisibility eVisibility) => Edit(handle, u => u.visibility = eVisibility);

        /// <summary>Copies the content folder and the preview in under the item's id and records the
        /// new details.</summary>
        public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote)
        {
            EResult result;
            ulong id = 0;
            lock (SteamAPI.gate)
            {
                if (updates.Remove(handle.m_UGCUpdateHandle, out Update update))
                {
                    id = update.id;
                    result = Apply(update);
                }
                else
                {
                    result = EResult.k_EResultInvalidParam;
                }
            }
            // The change note is only logged.
            Debug.Log($"[Steam] workshop item {id} update: {result} ({pchChangeNote})");
            return SteamAPI.PostCallResult(new SubmitItemUpdateResult_t { m_eResult = result, m_nPublishedFileId = new PublishedFileId_t(id) });
        }

        static EResult Apply(Update update)
        {
            Item item = Load(update.id);
            if (item == null || (update.content != null && !Directory.Exists(update.content)) || (update.preview != null && !File.Exists(update.preview)))
            {
                return EResult.k_EResultFileNotFound;
            }
            if (update.content != null)
            {
                string folder = Path.Combine(Root, item.id.ToString());
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
                Directory.CreateDirectory(folder);
                foreach (string dir in Directory.GetDirectories(update.content, "*", SearchOption.AllDirectories))
                {
                    Directory.CreateDirectory(Path.Combine(folder, Path.GetRelativePath(update.content, dir)));
                }
                foreach (string file in Directory.GetFiles(update.content, "*", SearchOption.AllDirectories))
                {
                    File.Copy(file, Path.Combine(folder, Path.GetRelativePath(update.content, file)));
                }
            }
            if (update.preview != null)
            {
                if (item.preview != null) File.Delete(Path.Combine(Root, item.preview));
                item.preview = item.id + "_preview" + Path.GetExtension(update.preview);
                File.Copy(update.preview, Path.Combine(Root, item.preview), true);
            }
            item.title = update.title ?? item.title;
            item.description = update.description ?? item.description;
            item.tags = update.tags ?? item.tags;
            item.visibility = update.visibility ?? item.visibility;
            item.updated = Now;
            Save(item);
            return EResult.k_EResultOK;
        }

        static UGCQueryHandle_t NewQuery(Query query)
        {
            lock (SteamAPI.gate)
            {
                queries[++lastHandle] = query;
                return new UGCQueryHandle_t(lastHandle);
            }
        }

        /// <summary>The user's items, newest update first, a page of 50.</summary>
        public static UGCQueryHandle_t CreateQueryUserUGCRequest(uint unAccountID, EUserUGCList eListType, EUGCMatchingUGCType eMatchingUGCType, EUserUGCListSortOrder eSortOrder, AppId_t nCreatorAppID, AppId_t nConsumerAppID, uint unPage)
        {
            // The list type, matching type, sort order and app ids are ignored. Results are always
            // the account's items, most recently updated first.
            return NewQuery(new Query { owner = unAccountID, page = Math.Max(1u, unPage) });
        }

        public static UGCQueryHandle_t CreateQueryUGCDetailsRequest(PublishedFileId_t[] pvecPublishedFileID, uint unNumPublishedFileIDs)
        {
            return NewQuery(new Query { ids = pvecPublishedFileID.Take((int)unNumPublishedFileIDs).Select(f => f.m_PublishedFileId).ToArray() });
        }

        public static bool SetReturnLongDescription(UGCQueryHandle_t handle, bool bReturnLongDescription)
        {
            lock (SteamAPI.gate)
            {
                if (!queries.TryGetValue(handle.m_UGCQueryHandle, out Query query)) return false;
                query.longDescription = bReturnLongDescription;
                return true;
            }
        }

        public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle)
        {
            var completed = new SteamUGCQueryCompleted_t { m_handle = handle, m_eResult = EResult.k_EResultInvalidParam };
            lock (SteamAPI.gate)
            {
                if (queries.TryGetValue(handle.m_UGCQueryHandle, out Query query))
                {
                    List<SteamUGCDetails_t> matching;
                    if (query.ids != null)
                    {
                        matching = query.ids.Select(id => Details(id, Load(id), query.longDescription)).ToList();
                    }
                    else
                    {
                        matching = AllItems().Where(item => (uint)item.owner == query.owner)
                            .OrderByDescending(item => item.updated).ThenByDescending(item => item.id)
                            .Select(item => Details(item.id, item, query.longDescription)).ToList();
                    }
                    query.results = query.ids != null ? matching : matching.Skip((int)(query.page - 1) * PageSize).Take(PageSize).ToList();
                    completed.m_eResult = EResult.k_EResultOK;
                    completed.m_unNumResultsReturned = (uint)query.results.Count;
                }
            }
            return SteamAPI.PostCallResult(completed);
        }

        static SteamUGCDetails_t Details(ulong id, Item item, bool longDescription)
        {
            var details = new SteamUGCDetails_t { m_nPublishedFileId = new PublishedFileId_t(id), m_eResult = EResult.k_EResultFileNotFound };
            if (item == null) return details;
            details.m_eResult = EResult.k_EResultOK;
            details.m_rgchTitle = item.title;
            details.m_rgchDescription = longDescription || item.description.Length <= ShortDescriptionLength ? item.description : item.description.Substring(0, ShortDescriptionLength);
            details.m_ulSteamIDOwner = item.owner;
            details.m_rtimeUpdated = item.updated;
            details.m_rgchTags = string.Join(",", item.tags);
            return details;
        }

        public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t pDetails)
        {
            lock (SteamAPI.gate)
            {
                pDetails = default;
                if (!queries.TryGetValue(handle.m_UGCQueryHandle, out Query query) || index >= query.results.Count) return false;
                pDetails = query.results[(int)index];
                return true;
            }
        }

        public static bool ReleaseQueryUGCRequest(UGCQueryHandle_t handle)
        {
            lock (SteamAPI.gate) return queries.Remove(handle.m_UGCQueryHandle);
        }

        public static uint GetNumSubscribedItems()
        {
            lock (SteamAPI.gate) return (uint)AllItems().Count;
        }

        public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries)
        {
            lock (SteamAPI.gate)
            {
                List<Item> items = AllItems();
                uint count = (uint)Math.Min(Math.Min(items.Count, cMaxEntries), pvecPublishedFileID.Length);
                for (int i = 0; i < count; i++) pvecPublishedFileID[i] = new PublishedFileId_t(items[i].id);
                return count;
            }
        }

        /// <summary>An item is installed once content has been submitted for it.</summary>
        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
        {
            lock (SteamAPI.gate)
            {
                string folder = Path.Combine(Root, nPublishedFileID.m_PublishedFileId.ToString());
                Item item = Load(nPublishedFileID.m_PublishedFileId);
                if (item == null || !Directory.Exists(folder))
                {
                    punSizeOnDisk = 0;
                    pchFolder = null;
                    punTimeStamp = 0;
                    return false;
                }
                punSizeOnDisk = (ulong)Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length);
                pchFolder = folder;
                punTimeStamp = item.updated;
                return true;
            }
        }
    }
}
