// Stand-in for Steam (Steamworks.NET and its SteamManager script): a plain in-process sign-in and
// stats service. Settings: STEAM_RUNNING ("0" starts it as not running), STEAM_USER_ID,
// STEAM_PERSONA_NAME (default: the system's user name), STEAM_UI_LANGUAGE (default "english"),
// STEAM_APP_ID. Achievements come from achievements.txt beside it; leaderboards live in memory.
// Results arrive through Callback and CallResult when SteamManager's Update runs the callbacks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Steamworks
{
    public struct AppId_t { public uint m_AppId; public AppId_t(uint value) { m_AppId = value; } }
    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public override string ToString() { return m_SteamID.ToString(); }
    }
    public struct CGameID
    {
        public ulong m_GameID;
        public CGameID(AppId_t appId) { m_GameID = appId.m_AppId; }
        public static explicit operator ulong(CGameID id) { return id.m_GameID; }
    }
    public struct SteamAPICall_t { public ulong m_SteamAPICall; }
    public struct SteamLeaderboard_t { public ulong m_SteamLeaderboard; }
    public struct SteamLeaderboardEntries_t { public ulong m_SteamLeaderboardEntries; }

    public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodKeepBest }
    public enum ELeaderboardDataRequest { k_ELeaderboardDataRequestGlobal }

    public struct UserAchievementStored_t { public ulong m_nGameID; public string m_rgchAchievementName; public uint m_nCurProgress; public uint m_nMaxProgress; }
    public struct GameOverlayActivated_t { public byte m_bActive; }
    public struct AvatarImageLoaded_t { public int m_iImage; }
    public struct LeaderboardEntry_t { public CSteamID m_steamIDUser; public int m_nGlobalRank; public int m_nScore; }
    public struct LeaderboardFindResult_t { public SteamLeaderboard_t m_hSteamLeaderboard; public byte m_bLeaderboardFound; }
    public struct LeaderboardScoreUploaded_t { public byte m_bSuccess; public SteamLeaderboard_t m_hSteamLeaderboard; public int m_nScore; public byte m_bScoreChanged; public int m_nGlobalRankNew; }
    public struct LeaderboardScoresDownloaded_t { public SteamLeaderboard_t m_hSteamLeaderboard; public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries; public int m_cEntryCount; }

    /// <summary>The queue of callbacks and call results that SteamManager's Update runs.</summary>
    internal static class SteamAPI
    {
        internal static List<Action> queue = new List<Action>();
        internal static List<object> callbacks = new List<object>();
        internal static List<object> results = new List<object>();
        internal static ulong nextCall;

        internal static string Setting(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        internal static void Post<T>(T data)
        {
            queue.Add(() => { foreach (var c in callbacks.OfType<Callback<T>>().ToArray()) c.Dispatch(data); });
        }

        internal static SteamAPICall_t Call<T>(T result)
        {
            var handle = new SteamAPICall_t { m_SteamAPICall = ++nextCall };
            queue.Add(() => { foreach (var r in results.OfType<CallResult<T>>().ToArray()) r.Complete(handle, result); });
            return handle;
        }

        internal static void RunCallbacks()
        {
            var now = queue.ToArray();
            queue.Clear();
            foreach (var a in now) a();
        }
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        readonly DispatchDelegate handler;
        Callback(DispatchDelegate handler) { this.handler = handler; }
        public static Callback<T> Create(DispatchDelegate func)
        {
            var c = new Callback<T>(func);
            SteamAPI.callbacks.Add(c);
            return c;
        }
        internal void Dispatch(T data) { handler(data); }
    }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);
        APIDispatchDelegate handler;
        SteamAPICall_t call;

        /// <summary>Waits for the result of this call; a later Set replaces an earlier one.</summary>
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func)
        {
            call = hAPICall;
            handler = func;
            if (!SteamAPI.results.Contains(this)) SteamAPI.results.Add(this);
        }
        internal void Complete(SteamAPICall_t handle, T result)
        {
            if (call.m_SteamAPICall != handle.m_SteamAPICall) return;
            SteamAPI.results.Remove(this);
            // The call always completes with bIOFailure false here; Steam passes true when the
            // request fails in transit, which never happens in this stub.
            handler(result, false);
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID() { return new AppId_t(uint.Parse(SteamAPI.Setting("STEAM_APP_ID", "480"))); }
        public static string GetSteamUILanguage() { return SteamAPI.Setting("STEAM_UI_LANGUAGE", "english"); }
        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            bool known = SteamFriends.avatars.ContainsValue(iImage);
            pnWidth = pnHeight = known ? 184u : 0u;
            return known;
        }
        /// <summary>A blank placeholder: every avatar is transparent.</summary>
        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
        {
            if (!SteamFriends.avatars.ContainsValue(iImage) || nDestBufferSize < 4 * 184 * 184) return false;
            Array.Clear(pubDest, 0, 4 * 184 * 184);
            return true;
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { return new CSteamID(ulong.Parse(SteamAPI.Setting("STEAM_USER_ID", "76561197960265729"))); }
    }

    public static class SteamFriends
    {
        internal static Dictionary<ulong, int> avatars = new Dictionary<ulong, int>();
        internal static Dictionary<ulong, string> names = new Dictionary<ulong, string>();

        public static string GetPersonaName()
        {
            string name = SteamAPI.Setting("STEAM_PERSONA_NAME", Environment.UserName);
            names[SteamUser.GetSteamID().m_SteamID] = name;
            return name;
        }
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            string name;
            return names.TryGetValue(steamIDFriend.m_SteamID, out name) ? name : "[unknown]";
        }
        /// <summary>-1 while loading: the image arrives with an AvatarImageLoaded_t callback.</summary>
        public static int GetLargeFriendAvatar(CSteamID steamIDFriend)
        {
            int image;
            if (avatars.TryGetValue(steamIDFriend.m_SteamID, out image)) return image;
            avatars[steamIDFriend.m_SteamID] = -1;
            SteamAPI.queue.Add(() =>
            {
                int handle = avatars.Count(a => a.Value > 0) + 1;
                avatars[steamIDFriend.m_SteamID] = handle;
                SteamAPI.Post(new AvatarImageLoaded_t { m_iImage = handle });
            });
            return -1;
        }
    }

    public static class SteamUserStats
    {
        static Dictionary<string, string[]> achievements;
        static HashSet<string> achieved = new HashSet<string>();
        static List<string> boards = new List<string>();
        static List<List<LeaderboardEntry_t>> scores = new List<List<LeaderboardEntry_t>>();
        static List<LeaderboardEntry_t[]> downloads = new List<LeaderboardEntry_t[]>();

        static Dictionary<string, string[]> Achievements()
        {
            if (achievements == null)
                achievements = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Steamworks", "achievements.txt"))
                    .Select(l => l.Split('|')).Where(p => p.Length == 3).ToDictionary(p => p[0]);
            return achievements;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = achieved.Contains(pchName);
            return Achievements().ContainsKey(pchName);
        }
        /// <summary>
        /// The achievement is set only in memory and lasts until the process ends. Steam keeps it
        /// once stats are stored and reports it with a UserAchievementStored_t callback, which this
        /// stub never posts.
        /// </summary>
        public static bool SetAchievement(string pchName)
        {
            if (!Achievements().ContainsKey(pchName)) return false;
            achieved.Add(pchName);
            return true;
        }
        /// <summary>"name" and "desc" of an achievement of the app; "" otherwise.</summary>
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
        {
            string[] a;
            if (!Achievements().TryGetValue(pchName, out a)) return "";
            // Steam also answers the key "hidden" with "0" or "1"; here that key, like any other
            // key but "name" and "desc", gives "".
            return pchKey == "name" ? a[1] : pchKey == "desc" ? a[2] : "";
        }

        /// <summary>
        /// In Steam, FindLeaderboard reports m_bLeaderboardFound as 0 for a board that does not
        /// exist, and only FindOrCreateLeaderboard makes one. Here any name creates an empty
        /// in-memory board, which is always found.
        /// </summary>
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            if (!boards.Contains(pchLeaderboardName))
            {
                boards.Add(pchLeaderboardName);
                scores.Add(new List<LeaderboardEntry_t>());
            }
            var board = new SteamLeaderboard_t { m_SteamLeaderboard = (ulong)boards.IndexOf(pchLeaderboardName) + 1 };
            return SteamAPI.Call(new LeaderboardFindResult_t { m_hSteamLeaderboard = board, m_bLeaderboardFound = 1 });
        }

        static List<LeaderboardEntry_t> Ranked(SteamLeaderboard_t board)
        {
            var list = scores[(int)board.m_SteamLeaderboard - 1];
            list.Sort((a, b) => b.m_nScore.CompareTo(a.m_nScore));
            for (int i = 0; i < list.Count; i++)
            {
                var e = list[i];
                e.m_nGlobalRank = i + 1;
                list[i] = e;
            }
            return list;
        }

        /// <summary>
        /// The upload method and the score details are ignored: every upload keeps the better score
        /// and stores no details, so GetDownloadedLeaderboardEntry never fills pDetails.
        /// </summary>
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            var list = Ranked(hSteamLeaderboard);
            ulong user = SteamUser.GetSteamID().m_SteamID;
            SteamFriends.GetPersonaName(); // records the uploader's name for GetFriendPersonaName
            int index = list.FindIndex(e => e.m_steamIDUser.m_SteamID == user);
            bool change = index < 0 || nScore > list[index].m_nScore;
            if (change)
            {
                if (index >= 0) list.RemoveAt(index);
                list.Add(new LeaderboardEntry_t { m_steamIDUser = new CSteamID(user), m_nScore = nScore });
            }
            int rank = Ranked(hSteamLeaderboard).First(e => e.m_steamIDUser.m_SteamID == user).m_nGlobalRank;
            return SteamAPI.Call(new LeaderboardScoreUploaded_t
            {
                m_bSuccess = 1, m_hSteamLeaderboard = hSteamLeaderboard, m_nScore = nScore,
                m_bScoreChanged = (byte)(change ? 1 : 0), m_nGlobalRankNew = rank
            });
        }

        /// <summary>Global: the entries ranked from nRangeStart to nRangeEnd (ranks start at 1).</summary>
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
        {
            var entries = Ranked(hSteamLeaderboard).Where(e => e.m_nGlobalRank >= nRangeStart && e.m_nGlobalRank <= nRangeEnd).ToArray();
            downloads.Add(entries);
            return SteamAPI.Call(new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboard = hSteamLeaderboard,
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t { m_SteamLeaderboardEntries = (ulong)downloads.Count },
                m_cEntryCount = entries.Length
            });
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            var entries = downloads[(int)hSteamLeaderboardEntries.m_SteamLeaderboardEntries - 1];
            bool ok = index >= 0 && index < entries.Length;
            pLeaderboardEntry = ok ? entries[index] : default(LeaderboardEntry_t);
            return ok;
        }
    }
}

/// <summary>
/// Stand-in for the SteamManager script: created on first use, it survives scene loads and runs the
/// queued callbacks every frame. The host's part opens and closes the overlay with SetOverlay.
/// </summary>
public class SteamManager : MonoBehaviour
{
    static SteamManager instance;
    bool initialized;

    static SteamManager Instance
    {
        get
        {
            if (!instance)
            {
                var go = new GameObject("SteamManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<SteamManager>();
                instance.initialized = Steamworks.SteamAPI.Setting("STEAM_RUNNING", "1") != "0";
            }
            return instance;
        }
    }

    public static bool Initialized { get { return Instance.initialized; } }

    public static void SetOverlay(bool open)
    {
        if (Initialized) Steamworks.SteamAPI.Post(new Steamworks.GameOverlayActivated_t { m_bActive = (byte)(open ? 1 : 0) });
    }

    void Update()
    {
        if (initialized) Steamworks.SteamAPI.RunCallbacks();
    }
}
