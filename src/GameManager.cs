/*
 * GameManager is a persistent singleton that owns the player's Data, the Steam achievement and
 * leaderboard links, and scene changes with a fade. Awake claims the single instance, builds
 * default Data and starts a date lookup that sets the season. When a scene named "StartScane"
 * loads, StartGame reads the save file. If Steam is running, it also wires callbacks, picks a
 * language, reads achievement state, finds the leaderboard and fetches the avatar, then loads
 * "MainMenu" once no fade is running. FixedUpdate polls Data counters on every physics step to
 * unlock achievements. Scene requests only set static flags; FadeOutOnGUI does the actual load
 * when the screen is fully black.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;

public partial class GameManager : MonoBehaviour {
    /// <summary>
    /// Forms part of every save file name. With 45 the main, archive and text saves are sd45.z25,
    /// sda45.z25 and sdt45.z25 in persistentDataPath, so changing it makes LoadData no longer see
    /// earlier saves.
    /// </summary>
    private const int numberUpdate = 45;
    //СТИМ
    private enum Achievement : int { CHAPTER_1, CHAPTER_2, CHAPTER_3, DEATH_1, DEATH_20, DEATH_50, KILLS_25, KILLS_50, KILLS_150, KILLS_300, KILLS_1000, KILLS_2000 }
    /// <summary>
    /// Stays null until IconPlayerSteam has built a sprite from the Steam avatar; nothing here sets
    /// it when Steam is not initialized.
    /// </summary>
    public Sprite IconPlayer;
    /// <summary>
    /// Set from SteamUtils.GetAppID in StartGame and compared with incoming achievement callbacks,
    /// so only this app's stores are logged.
    /// </summary>
    private CGameID m_GameID;
    /// <summary>
    /// Stays false until achievement state has been read from Steam; while it is false, FixedUpdate
    /// reads that state instead of unlocking anything.
    /// </summary>
    private bool m_bAchievementValid;
    /// <summary>
    /// One entry per Achievement value, each identified to Steam by its enum name through
    /// ToString(), so renaming an enum member changes which Steam achievement is read or set. The
    /// names and descriptions are defaults that are overwritten with Steam's display attributes
    /// when the achievement is found, and m_bAchieved is the local cache that keeps each unlock
    /// from being sent twice.
    /// </summary>
    private Achievement_t[] m_Achievements = new Achievement_t[]
        {
            new Achievement_t(Achievement.CHAPTER_1,"Chapter 1 - \"Escape\"",string.Empty),
            new Achievement_t(Achievement.CHAPTER_2,"Chapter 2 - \"Tremors\"",string.Empty),
            new Achievement_t(Achievement.CHAPTER_3,"Chapter 3 - \"Sweet Home\"",string.Empty),
            new Achievement_t(Achievement.DEATH_1,"Newbie","Died 1 time"),
            new Achievement_t(Achievement.DEATH_20,"Expert","Died 20 time"),
            new Achievement_t(Achievement.DEATH_50,"Stubborn","Died 50 time"),
            new Achievement_t(Achievement.KILLS_25,"Tactician","Killed 25 times"),
            new Achievement_t(Achievement.KILLS_50,"Invincible","Killed 50 times"),
            new Achievement_t(Achievement.KILLS_150,"Indestructible","Killed 150 times"),
            new Achievement_t(Achievement.KILLS_300,"Fearless","Killed 300 times"),
            new Achievement_t(Achievement.KILLS_1000,"Crazy","Killed 1000 times"),
            new Achievement_t(Achievement.KILLS_2000,"Killer","Killed 2000 times")
        };
    /// <summary>
    /// Kept in fields so the callback registrations created in StartGame live as long as the
    /// manager.
    /// </summary>
    protected Callback<UserAchievementStored_t> m_UserAchievementStored;
    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;


    //ЛИДЕРСКАЯ ТАБЛИЦА
    public delegate void UploadLeaderBoard(List<LeaderboardEntry_t> ListEntriesLeaderboard);
    /// <summary>
    /// Raised after each completed entry download, with the list just built.
    /// </summary>
    public event UploadLeaderBoard uploadLeaderBoard;
    /// <summary>
    /// Static, and set to true only in OnLeaderboardFindResult; UpdateScore uploads nothing until
    /// then.
    /// </summary>
    private static bool s_leaderboar_initialized = false;
    private const string s_leaderboardName = "GLOBAL_SCORE";
    /// <summary>
    /// Keep-best upload: Steam keeps the higher of the uploaded score and the stored one.
    /// </summary>
    private const ELeaderboardUploadScoreMethod s_leaderboardMethod = ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest;
    private const ELeaderboardDataRequest users_leaderboardMethod = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
    /// <summary>
    /// Replaced with a new list on every download, so a reference taken earlier by a caller keeps
    /// the old entries.
    /// </summary>
    private List<LeaderboardEntry_t> s_ListEntriesLeaderboard = new List<LeaderboardEntry_t>();
    /// <summary>
    /// The handle returned by FindLeaderboard; it is only meaningful once s_leaderboar_initialized
    /// is true.
    /// </summary>
    private static SteamLeaderboard_t s_currentLeaderboard;
    /// <summary>
    /// Static call-result holders that route each asynchronous Steam request to its handler when
    /// the result arrives.
    /// </summary>
    private static CallResult<LeaderboardFindResult_t> m_findResult = new CallResult<LeaderboardFindResult_t>();
    private static CallResult<LeaderboardScoreUploaded_t> m_uploadResult = new CallResult<LeaderboardScoreUploaded_t>();
    private static CallResult<LeaderboardScoresDownloaded_t> m_scoresDownloaded = new CallResult<LeaderboardScoresDownloaded_t>();
    //СТИМ ЕНД


    public static GameManager gameManager { get; private set; }
    /// <summary>
    /// Replaced as a whole object by LoadData, LoadDataArhive and the reload console command, so
    /// handlers subscribed to the old Data's events no longer fire.
    /// </summary>
    [SerializeField]
    public Data data { get; private set; }
    /// <summary>
    /// Set to Summer in Awake, and changed by _Read_Date once the web reply arrives.
    /// </summary>
    public Season season { get; private set; }

    /// <summary>
    /// The order of this array defines progress. Data.activeChapter indexes it, and Data.FinishGame
    /// counts the game as finished once activeChapter reaches its length. With these defaults, 5,
    /// 10 and 15 levels make 30 levels in all.
    /// </summary>
    [Header("Список глав в игре")]
    [SerializeField]
    private Chapter[] _chapters = new Chapter[] {
        new Chapter(5,"Level0","Screensaver0"),
        new Chapter(10,"Level1","Screensaver0"),
        new Chapter(15,"Level2","Screensaver0")
    };
    /// <summary>
    /// Returns the array itself, not a copy, so callers can replace its entries.
    /// </summary>
    public Chapter[] Chapters { get { return _chapters; } }

    [Header("Список предметов в игре")]
    [Header("ОРУЖИЕ")]
    [SerializeField]
    private List<Item> _itemsWeapons;
    /// <summary>
    /// A read-only wrapper over the inspector list. The Item objects inside are shared, and Data
    /// works on clones of them before it changes Storage.
    /// </summary>
    public ReadOnlyCollection<Item> ItemsWeapons { get { return _itemsWeapons.AsReadOnly(); } }
    [Header("БОНУСЫ")]
    [SerializeField]
    private List<Item> _itemsBonuses;
    public ReadOnlyCollection<Item> ItemsBonuses { get { return _itemsBonuses.AsReadOnly(); } }
    [Header("СКИНЫ")]
    [SerializeField]
    private List<Item> _itemsSkins;
    public ReadOnlyCollection<Item> ItemsSkins { get { return _itemsSkins.AsReadOnly(); } }

    /// <summary>
    /// Static flag refreshed by SetActiveJoystick and read through ActiveJoystick.
    /// </summary>
    static bool activeJoystick = false;
    /// <summary>
    /// Polled every two seconds from Start. The flag is true only when at least one reported
    /// joystick name is non-empty, because Unity can list empty names for controllers that were
    /// disconnected.
    /// </summary>
    public void SetActiveJoystick()
    {
        if (Input.GetJoystickNames().Length > 0)
        {
            foreach (string jn in Input.GetJoystickNames())
            {
                if (jn != string.Empty)
                {
                    activeJoystick = true;
                    return;
                }
            }
        }
        activeJoystick = false;
    }
    #region СТИМ
    /// <summary>
    /// Sets the cached flag first, so the next FixedUpdate skips this entry, then sets the
    /// achievement in Steam under its enum name.
    /// </summary>
    private void UnlockAchievement(Achievement_t achievement)
    {
        achievement.m_bAchieved = true;

        SteamUserStats.SetAchievement(achievement.m_eAchievementID.ToString());
    }
    /// <summary>
    /// Ignores callbacks for other game IDs. A maximum progress of zero means a full unlock; any
    /// other value is a progress notice.
    /// </summary>
    private void OnAchievementStored(UserAchievementStored_t pCallback)
    {
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (pCallback.m_nMaxProgress == 0)
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
            }
            else
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }
    }

    /// <summary>
    /// Returns the current list object, which the next download replaces.
    /// </summary>
    public List<LeaderboardEntry_t> GetListEntriesLeaderboard()
    {
        return s_ListEntriesLeaderboard;
    }
    /// <summary>
    /// Throws ArgumentOutOfRangeException for an index outside the entries from the last download.
    /// </summary>
    public LeaderboardEntry_t GetListEntriesLeaderboard(int index)
    {
        return s_ListEntriesLeaderboard[index];
    }

    //Если в таблице лидеров обновлен
    public bool GetLeaderboarInitialized()
    {
        return s_leaderboar_initialized;
    }

    /// <summary>
    /// Called with the kill count on every scene load and on quit. Before the leaderboard handle
    /// exists it only logs and returns. Otherwise it uploads with keep-best and then asks for the
    /// global entries again, so that uploadLeaderBoard listeners get a fresh list.
    /// </summary>
    public void UpdateScore(int score)
    {
        if (!s_leaderboar_initialized)
        {
            Debug.Log("Не удается загрузить в таблицу лидеров, потому что пока не загружен");
            return;
        }

        Debug.Log("сохранение счета(" + score + ") в steam leaderboard(" + s_leaderboardName + ")");

        SteamAPICall_t hSteamAPICall = SteamUserStats.UploadLeaderboardScore(s_currentLeaderboard, s_leaderboardMethod, score, null, 0);
        m_uploadResult.Set(hSteamAPICall, OnLeaderboardUploadResult);

        // Requests the global range 0 to 5. OnLeaderboardDownloadedResult builds the list from
        // however many entries come back.
        hSteamAPICall = SteamUserStats.DownloadLeaderboardEntries(s_currentLeaderboard,users_leaderboardMethod, 0, 5);
        m_scoresDownloaded.Set(hSteamAPICall, OnLeaderboardDownloadedResult);
    }
    /// <summary>
    /// Starts the asynchronous lookup by name. The handle and the ready flag are only set when
    /// OnLeaderboardFindResult runs.
    /// </summary>
    public void GetLeaderboard()
    {
        SteamAPICall_t hSteamAPICall = SteamUserStats.FindLeaderboard(s_leaderboardName);
        m_findResult.Set(hSteamAPICall, OnLeaderboardFindResult);
    }
    /// <summary>
    /// Stores the handle and marks the leaderboard ready, then requests the first entries. This
    /// fills the list without waiting for a score upload.
    /// </summary>
    void OnLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool failure)
    {
        Debug.Log("STEAM LEADERBOARDS: Найденный - " + pCallback.m_bLeaderboardFound + " leaderboardID - " + pCallback.m_hSteamLeaderboard.m_SteamLeaderboard);

        s_currentLeaderboard = pCallback.m_hSteamLeaderboard;
        s_leaderboar_initialized = true;

        SteamAPICall_t hSteamAPICall = SteamUserStats.DownloadLeaderboardEntries(s_currentLeaderboard, users_leaderboardMethod, 0, 5);
        m_scoresDownloaded.Set(hSteamAPICall, OnLeaderboardDownloadedResult);
    }
    /// <summary>
    /// Only logs the result of the upload.
    /// </summary>
    void OnLeaderboardUploadResult(LeaderboardScoreUploaded_t pCallback, bool failure)
    {
        Debug.Log("STEAM LEADERBOARDS: отказ - " + failure + " Завершенный - " + pCallback.m_bSuccess + " Новый счет: " + pCallback.m_nGlobalRankNew + " Счет " + pCallback.m_nScore + " Изменено - " + pCallback.m_bScoreChanged);
    }
    /// <summary>
    /// Rebuilds the list in the order Steam returns the entries, reading m_cEntryCount of them.
    /// With zero entries the list is empty, but listeners are still notified.
    /// </summary>
    void OnLeaderboardDownloadedResult(LeaderboardScoresDownloaded_t pCallback, bool failure)
    {
        Debug.Log("STEAM LEADERBOARDS:  размер  топ 100 игроков - " + pCallback.m_cEntryCount);

        SteamLeaderboardEntries_t leaderboardEntries = pCallback.m_hSteamLeaderboardEntries;
        s_ListEntriesLeaderboard = new List<LeaderboardEntry_t>();
        for (int index = 0; index < pCallback.m_cEntryCount; index++)
        {
            LeaderboardEntry_t leaderboardEntry = new LeaderboardEntry_t();
            SteamUserStats.GetDownloadedLeaderboardEntry(leaderboardEntries, index, out leaderboardEntry, null, 0);
            s_ListEntriesLeaderboard.Add(leaderboardEntry);
        }
        if (uploadLeaderBoard != null)
        {
            uploadLeaderBoard(s_ListEntriesLeaderboard);
        }
    }

    /// <summary>
    /// Freezes time while the Steam overlay is open and restores the previous timeScale on close.
    /// For example, a timeScale of 0.5 becomes 0 while the overlay is open and 0.5 again
    /// afterwards, and a game already paused at 0 stays paused.
    /// </summary>
    void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {

        if (pCallback.m_bActive != 0)
        {
            oldPause = Time.timeScale;
            Time.timeScale = 0;
            Debug.Log("Steam Overlay Open");
        }
        else
        {
            Time.timeScale = oldPause;
            Debug.Log("Steam Overlay Close");
        }
    }
    /// <summary>
    /// Starts at 1, so a close event that arrives without an open event restores normal speed.
    /// </summary>
    private float oldPause = 1;
    #endregion СТИМ

    /// <summary>
    /// A second manager destroys its own GameObject and returns before subscribing, so only the
    /// first instance handles sceneLoaded. gameManager must be assigned before NewData runs,
    /// because Data reads the item catalogs through it. At this point Data holds defaults only; the
    /// save is read later, in StartGame.
    /// </summary>
    private void Awake() {
        if (!gameManager) {
            gameManager = this;
        } else {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        SceneManager.sceneLoaded += OnSceneLoaded;

        season = Season.Summer;
        StartCoroutine(_Read_Date());

        data = new Data();
        data.NewData();
    }

    /// <summary>
    /// Checks for joysticks every 2 seconds, starting after a 2 second delay.
    /// </summary>
    void Start () {
        InvokeRepeating("SetActiveJoystick",2,2);
    }

    /// <summary>
    /// Reads the main save as UTF-16 big-endian XML, with DTD processing prohibited and no
    /// resolver. On a missing file or any exception it falls back to the archive copy. On success
    /// DownloadedData applies the loaded state. If both files fail, the default Data from Awake
    /// stays in place and the result is false.
    /// </summary>
    private bool LoadData()
    {
        Debug.Log("Loading Data...");
        try
        {
            if (File.Exists(string.Format("{0}/sd{1}.z25", Application.persistentDataPath, numberUpdate.ToString())))
            {
                string src = File.ReadAllText(string.Format("{0}/sd{1}.z25", Application.persistentDataPath, numberUpdate.ToString()), Encoding.BigEndianUnicode);
                StringReader strReader = new StringReader(src);

                XmlSerializer serializer = new XmlSerializer(typeof(Data));
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                data = (Data)serializer.Deserialize(XmlReader.Create(strReader, settings));
                strReader.Dispose();

                data.DownloadedData();
                Debug.Log("Data Uploaded...");

                return true;
            }
            else
            {
                Debug.LogWarning("No Data...");
            }
        }
        catch {
            Debug.LogWarning("Error Retrieving Data...");
        }
        return LoadDataArhive();
    }
    /// <summary>
    /// Same steps as LoadData, applied to the sda file. SetData writes that file with the same
    /// content, so a broken main file can still be recovered from it.
    /// </summary>
    private bool LoadDataArhive()
    {
        Debug.Log("Loading Archive Data...");

        try
        {
            if (File.Exists(string.Format("{0}/sda{1}.z25", Application.persistentDataPath, numberUpdate.ToString())))
            {
                string src = File.ReadAllText(string.Format("{0}/sda{1}.z25", Application.persistentDataPath, numberUpdate.ToString()), Encoding.BigEndianUnicode);
                StringReader strReader = new StringReader(src);

                XmlSerializer serializer = new XmlSerializer(typeof(Data));
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                data = (Data)serializer.Deserialize(XmlReader.Create(strReader, settings));
                strReader.Dispose();

                data.DownloadedData();
                Debug.Log("Data Uploaded...");

                return true;
            }
            else
            {
                Debug.LogWarning("No Archive Data...");
            }
        }
        catch {
            Debug.LogWarning("Error Retrieving Archive Data...");
        }
        return false;
    }

    /// <summary>
    /// Waits one physics step, then loads the save. With Steam it registers callbacks, sets the
    /// language from the Steam UI language and reads achievements, then waits three seconds. It
    /// always waits for any running fade before asking for MainMenu.
    /// </summary>
    IEnumerator StartGame()
    {
        yield return new WaitForFixedUpdate();
        LoadData();

        if (SteamManager.Initialized)
        {
            Debug.Log("SteamManager Initialized!");
            m_GameID = new CGameID(SteamUtils.GetAppID());

            m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
            m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);

            // Runs after LoadData, so it replaces the saved language. Only "russian" selects "ru";
            // every other Steam language selects "en".
            switch (SteamUtils.GetSteamUILanguage())
            {
                case "russian":
                    GameManager.gameManager.data.SetLanguage("ru");
                    break;
                case "tchinese":
                    GameManager.gameManager.data.SetLanguage("en");
                    break;
                case "schinese":
                    GameManager.gameManager.data.SetLanguage("en");
                    break;
                case "spanish":
                    GameManager.gameManager.data.SetLanguage("en");
                    break;
                default:
                    GameManager.gameManager.data.SetLanguage("en");
                    break;
            }

            foreach (var item in m_Achievements)
            {
                if (SteamUserStats.GetAchievement(item.m_eAchievementID.ToString(), out item.m_bAchieved))
                {
                    item.m_strName = SteamUserStats.GetAchievementDisplayAttribute(item.m_eAchievementID.ToString(), "name");
                    item.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(item.m_eAchievementID.ToString(), "desc");
                }
                else
                {
                    // An achievement that Steam does not know is marked as achieved, so
                    // FixedUpdate never tries to set it.
                    item.m_bAchieved = true;
                    Debug.LogWarning("Could not find the achievement: " + item.m_eAchievementID);
                }

            }
            m_bAchievementValid = true;

            GetLeaderboard();
            data.NamePlayer = SteamFriends.GetPersonaName();
            StartCoroutine(IconPlayerSteam());

            yield return new WaitForSeconds(3);
        }
        else
        {
            Debug.LogWarning("SteamManager Not Initialized!");
        }

        // LoadScane ignores requests while a fade is running, so this wait keeps the MainMenu
        // request from being dropped.
        yield return wwLoadingLevel;
        LoadScane("MainMenu");
        yield return null;
    }

    /// <summary>
    /// GetLargeFriendAvatar returns -1 while the image is still loading, so the call is retried
    /// every frame; 0 means there is no avatar, and IconPlayer is then left unset.
    /// </summary>
    IEnumerator IconPlayerSteam()
    {
        // The sprite rect assumes a 184-pixel large avatar.
        Rect rect = new Rect(0, 0, 184, 184);
        Vector2 pivot = new Vector2(0.5f, 0.5f);

        int avatarInt = SteamFriends.GetLargeFriendAvatar(SteamUser.GetSteamID());

        while (avatarInt == -1)
        {
            yield return null;
            avatarInt = SteamFriends.GetLargeFriendAvatar(SteamUser.GetSteamID());
        }
        if (avatarInt > 0)
        {
            uint imageWidth;
            uint imageHeight;
            SteamUtils.GetImageSize(avatarInt, out imageWidth, out imageHeight);

            if (imageWidth > 0 && imageHeight > 0)
            {
                // Four bytes per RGBA pixel, so a 184 by 184 avatar needs 135424 bytes.
                byte[] Image = new byte[(int)(4 * imageWidth * imageHeight)];
                SteamUtils.GetImageRGBA(avatarInt, Image, (int)(4 * imageWidth * imageHeight));

                // RGBA32 without mipmaps matches the raw buffer layout, so LoadRawTextureData
                // takes the bytes exactly as given.
                Texture2D avatar = new Texture2D((int)imageWidth, (int)imageHeight, TextureFormat.RGBA32, false);
                avatar.LoadRawTextureData(Image);
                avatar.Apply();
                IconPlayer = Sprite.Create(avatar, rect, pivot);
            }
        }
    }

    /// <summary>
    /// Waits for the web reply, splits the text on '/' and reads the second field as the month. A
    /// reply whose second field is 7 gives Summer. A month outside 1 to 12 leaves the season as it
    /// was.
    /// </summary>
    IEnumerator _Read_Date()
    {
        WWW day = new WWW("http://dates.example/!_Day.php");
        yield return day;
        string[] date = day.text.Split('/');
        int month = System.Convert.ToInt32(date[1]);

        if (month == 12 || month == 1 || month == 2)
        {
            season = Season.Winter;
        }
        else if (month >= 3 && month <= 5)
        {
            season = Season.Spring;
        }
        else if (month >= 6 && month <= 8)
        {
            season = Season.Summer;
        }
        else if (month >= 9 && month <= 11)
        {
            season = Season.Autumn;
        }

        Debug.Log("ReadDate = " + season + "/" + month);
    }

    /// <summary>
    /// Runs only while Steam is initialized. Once state is valid, each entry not yet achieved is
    /// checked against the Data counters, and CHAPTER_3 uses FinishGame rather than a chapter
    /// index. For example, NumberOfKills at 50 unlocks KILLS_25 and KILLS_50 in the same step.
    /// </summary>
    protected void FixedUpdate()
    {
        if (SteamManager.Initialized) {
            if (m_bAchievementValid)
            {
                foreach (var item in m_Achievements)
                {
                    if (!item.m_bAchieved)
                    {
                        switch (item.m_eAchievementID)
                        {
                            case Achievement.CHAPTER_1:
                                if (data.activeChapter > 0)
                                    UnlockAchievement(item);
                                break;
                            case Achievement.CHAPTER_2:
                                if (data.activeChapter > 1)
                                    UnlockAchievement(item);
                                break;
                            case Achievement.CHAPTER_3:
                                if (data.FinishGame())
                                    UnlockAchievement(item);
                                break;
                            case Achievement.DEATH_1:
                                if (data.NumberOfDeaths >= 1)
                                    UnlockAchievement(item);
                                break;
                            case Achievement.DEATH_20:
                                if (data.NumberOfDeaths >= 20)
                                    UnlockAchievement(item);
                                break;
                            case Achievement.DEATH_50:
                                if (data.NumberOfDeaths >= 50)
                                    UnlockAchievement(item);
                                break;
                            case Achievement.KILLS_25:
                                if (data.NumberOfKills >= 25)
                                    UnlockAchievement(item);
                                break;
                            case Achievement.KILLS_50:
                                if (data.NumberOfKills >= 50)
                                    UnlockAchievement(item);
                                break;
                            case Achievement.KILLS_150:
                                if (data.NumberOfKills >= 150)
                                    UnlockAchievement(item);
                                break;
                            case Achievement.KILLS_300:
                                if (data.NumberOfKills >= 300)
                                    UnlockAchievement(item);
                                break;
                            case Achievement.KILLS_1000:
                                if (data.NumberOfKills >= 1000)
                                    UnlockAchievement(item);
                                break;
                            case Achievement.KILLS_2000:
                                if (data.NumberOfKills >= 2000)
                                    UnlockAchievement(item);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            else
            {
                // Reads achievement state here when StartGame has not done so. Unknown names are
                // marked as achieved so they are never set.
                foreach (var item in m_Achievements)
                {
                    if (SteamUserStats.GetAchievement(item.m_eAchievementID.ToString(), out item.m_bAchieved))
                    {
                        item.m_strName = SteamUserStats.GetAchievementDisplayAttribute(item.m_eAchievementID.ToString(), "name");
                        item.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(item.m_eAchievementID.ToString(), "desc");
                        Debug.LogWarning("Achievement: " + item.m_eAchievementID + ", m_bAchieved: " + item.m_bAchieved);
                    }
                    else
                    {
                        item.m_bAchieved = true;
                        Debug.LogWarning("Could not find the achievement: " + item.m_eAchievementID);
                    }
                }
                m_bAchievementValid = true;
            }
        }
    }
    /// <summary>
    /// Refreshes Data.GameTime once per frame.
    /// </summary>
    protected void LateUpdate()
    {
        data.LateUpdate();
    }
    /// <summary>
    /// Draws the fade overlay; scene changes depend on it, because the load itself happens inside
    /// FadeOutOnGUI.
    /// </summary>
    protected void OnGUI()
    {
        FadeOutOnGUI();
    }

    /// <summary>
    /// Debug console. Commands that read arguments[0] throw on an empty array or a non-number.
    /// </summary>
    public string ConsoleCode(string code, string[] arguments)
    {
        // Stays "DONE" for every known code, even when the command changes nothing.
        string answer = "DONE";
        switch (code)
        {
            case "/DATA/RELOAD/GAME":
                data = new Data();
                data.NewData();
                break;
            case "/DATA/ADD/MONEY":
                {
                    // SetPlayerScore ignores values of 350 or more, so "/DATA/ADD/MONEY 500"
                    // leaves the score unchanged but still answers DONE.
                    data.SetPlayerScore(System.Convert.ToInt32(arguments[0]));
                }
                break;
            case "/DATA/ADD/EXP":
                {
                    // Can raise several levels at once through the level-up loop in
                    // SetPlayerExperience.
                    data.SetPlayerExperience(System.Convert.ToInt32(arguments[0]));
                }
                break;
            case "/DATA/ADD/LANG":
                {
                    data.SetLanguage(arguments[0]);
                    break;
                }
            case "/DATA/SET/DATA":
                {
                    data.SetData();
                }
                break;
            case "/DATA/SET/NAME_PLAYER":
                // Joins all arguments, so a name containing spaces arrives as separate words and
                // is put back together.
                data.NamePlayer = string.Join(" ", arguments);
                break;
            case "/LOADING_SCANE":
                {
                    int scane = System.Convert.ToInt32(arguments[0]);
                    // Only indexes below the build scene count are loaded, using the scene file
                    // name without its extension.
                    if (SceneManager.sceneCountInBuildSettings > scane)
                    {
                        LoadScane(Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(scane)));
                    }
                }
                break;
            case "/DATA/ADD/LEVEL":
                {
                    int level = System.Convert.ToInt32(arguments[0]);
                    // Each call advances one level. NextLevel does nothing once the game is
                    // finished, so a large count stops having any effect there.
                    for (int i = 0; i < level; i++)
                    {
                        data.NextLevel();
                    }
                }
                break;
            case "/!FULL_SCREEN":
                // Toggles the stored flag and applies it to the real screen at once.
                data.FullScreen = !data.FullScreen;
                Screen.fullScreen = data.FullScreen;
                break;
            default:
                answer = "ERROR: THIS CODE IS NOT...";
                break;
        }
        // Echoes the command with its arguments; for example "/DATA/ADD/EXP" with "100" returns
        // "/DATA/ADD/EXP::100::DONE".
        return string.Format("{0}::{1}::{2}", code, string.Join(" ", arguments), answer);
    }

    /// <summary>
    /// Uploads the kill count (only if the leaderboard was found) and writes the save. If the
    /// leaderboard is still missing, it starts a lookup.
    /// </summary>
    protected void OnApplicationQuit()
    {
        UpdateScore(data.NumberOfKills);
        data.SetData();

        if(!s_leaderboar_initialized)
            GetLeaderboard();
    }

    /// <summary>
    /// Runs for every scene load after Awake subscribed it; StartGame starts only for "StartScane".
    /// </summary>
    protected void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "StartScane")
        {
            StartCoroutine(StartGame());
        }

        UpdateScore(data.NumberOfKills);
        Debug.Log("LOADED SCENE: " + scene.name);
        // Lets FadeOutOnGUI start fading back in from black.
        levelIsLoaded = true;
    }

    #region ЗАГРУЗКА УРОВНИ
    /// <summary>
    /// Fade opacity shared by all fade methods: 0 is clear and 1 is full black.
    /// </summary>
    private static float alpha = 0;
    /// <summary>
    /// True while the screen darkens toward a scene change or quit.
    /// </summary>
    private static bool fadeOut = false;
    /// <summary>
    /// Starts true. It is cleared at the end of each fade-in and set again by OnSceneLoaded, so the
    /// screen stays black between LoadScene and the new scene being ready.
    /// </summary>
    private static bool levelIsLoaded = true;
    /// <summary>
    /// True from a load request until the fade-in reaches 0. LoadScane and ReloadScane ignore
    /// requests while it is set.
    /// </summary>
    private static bool loadingLevel = false;
    /// <summary>
    /// Only records the target and starts the fade. The scene loads when alpha reaches 1, so this
    /// needs the manager's OnGUI to run.
    /// </summary>
    public static void LoadScane(string nameScane)
    {
        if (LoadingLevel())
            return;
        toNameScane = nameScane;
        loadingLevel = fadeOut = true;
        Debug.Log("LOADING SCANE: " + toNameScane);
    }
    /// <summary>
    /// Reuses toNameScane, so the target is whichever scene was requested last, not necessarily the
    /// current one.
    /// </summary>
    public static void ReloadScane()
    {
        if (LoadingLevel())
            return;
        loadingLevel = fadeOut = true;
    }
    /// <summary>
    /// Skips the busy check, so it takes over a scene change already in progress; the fade then
    /// ends in Application.Quit instead of a load.
    /// </summary>
    public static void Quit()
    {
        toNameScane = "Quit";
        loadingLevel = fadeOut = true;
    }
    /// <summary>
    /// Yields while LoadingLevel() returns true.
    /// </summary>
    WaitWhile wwLoadingLevel = new WaitWhile(LoadingLevel);
    public static bool LoadingLevel()
    {
        return loadingLevel;
    }

    private static Texture2D fadeTexture;
    /// <summary>
    /// Does nothing unless a load is in progress. Alpha moves by 0.5 per unscaled second, so each
    /// direction takes 2 seconds even while timeScale is 0.
    /// </summary>
    void FadeOutOnGUI()
    {
        if (!LoadingLevel()) return;

        // The 1 by 1 black texture is created once and stretched over the whole screen.
        if (!fadeTexture)
        {
            fadeTexture = new Texture2D(1, 1);
            fadeTexture.SetPixel(0, 0, Color.black);
            fadeTexture.Apply();
        }

        Color color = GUI.color;
        if (fadeOut)
        {
            // Unscaled time keeps the fade moving while the overlay has set timeScale to 0.
            alpha += fadespeed * Time.unscaledDeltaTime;
            alpha = Mathf.Clamp01(alpha);
            color.a = alpha;
            // The exact comparison works because Clamp01 returns exactly 1 once alpha passes it.
            // fadeOut is cleared here, so LoadScene is called only once.
            if (alpha == 1)
            {
                if (toNameScane != "Quit")
                {
                    fadeOut = false;
                    SceneManager.LoadScene(toNameScane);
                }
                else
                {
                    if (Application.isPlaying)
                        Application.Quit();
                }
            }
        }
        else if (levelIsLoaded)
        {
            // Fade-in only starts after OnSceneLoaded has set levelIsLoaded.
            alpha -= fadespeed * Time.unscaledDeltaTime;
            alpha = Mathf.Clamp01(alpha);
            color.a = alpha;
            if (alpha == 0)
            {
                loadingLevel = levelIsLoaded = false;
            }
        }

        GUI.color = color;
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeTexture);

        // Audio fades together with the picture. For example, alpha 0.25 with SoundVolume 0.8
        // gives a volume of 0.6.
        if (data.SoundVolume > 0)
        {
            AudioListener.volume = (1f - alpha) * data.SoundVolume;
        }
        else
        {
            AudioListener.volume = 0;
        }
    }
    const float fadespeed = 0.5f;
    /// <summary>
    /// The value "Quit" means exit the application instead of loading a scene.
    /// </summary>
    static string toNameScane;
    #endregion
}
