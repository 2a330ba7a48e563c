/*
 * Data is the object the save files are made from: player stats, settings and the player's own
 * inventory. NewData builds a fresh profile by cloning GameManager's item catalogs. DownloadedData
 * runs after XML loading; it applies settings to the screen, audio and localization, then rebuilds
 * the item lists and equipped slots from saved keys. SetData turns the lists into key/state arrays
 * and writes the files. Equipping weapons moves items between the store list and three slots, and
 * inventory changes raise uploadedItems so the UI can refresh. NewData and the Reset methods read
 * GameManager.gameManager, so the singleton must already be assigned.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using SmartLocalization;
using UnityEngine;
using Debug = UnityEngine.Debug;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Player progress and settings written to the save files with XmlSerializer. Only public
    /// fields and properties with public setters are stored, and NonSerialized members are rebuilt
    /// by DownloadedData.
    /// </summary>
    [Serializable]
    public class Data
    {
        public delegate void DataDownloaded();
        /// <summary>
        /// Raised at the very end of DownloadedData, after settings and inventory are restored.
        /// </summary>
        public event DataDownloaded dataDownloaded;
        public delegate void DataHelp(bool active);
        public delegate void DataUploaded();
        /// <summary>
        /// Raised by NewData and by DataUploadedInvoke.
        /// </summary>
        public event DataUploaded dataUploaded;
        public delegate void DataSaved();
        /// <summary>
        /// Raised only after all three save files were written without an exception.
        /// </summary>
        public event DataSaved dataSaved;
        public delegate void NewScreenResolution();
        /// <summary>
        /// Raised after every accepted SetScreenResolution call.
        /// </summary>
        public event NewScreenResolution newScreenResolution;

        /// <summary>
        /// Lets code outside Data raise dataUploaded.
        /// </summary>
        public void DataUploadedInvoke()
        {
            if (dataUploaded != null)
            {
                dataUploaded();
            }
        }
        [NonSerialized]
        private Vector2Int[] _ScreenResolutions;
        /// <summary>
        /// Returns the array built by NewScreenResolutions; it is null until that method has run on
        /// this instance.
        /// </summary>
        public Vector2Int[] ScreenResolutions()
        {
            return _ScreenResolutions;
        }
        /// <summary>
        /// The window size recorded by SetData. NewScreenResolutions selects the matching multiple
        /// if it still fits the display.
        /// </summary>
        public Vector2Int OldScreenResolutions;
        [NonSerialized]
        private int _ScreenResolutionIndex;
        public int ScreenResolutionIndex()
        {
            return _ScreenResolutionIndex;
        }
        /// <summary>
        /// Out-of-range indexes are ignored, which covers every index when the list is empty. The
        /// current full-screen mode is kept.
        /// </summary>
        public void SetScreenResolution(int index)
        {
            if (index < 0 || index >= _ScreenResolutions.Length)
            {
                return;
            }
            Vector2Int res = _ScreenResolutions[index];
            Screen.SetResolution(res.x, res.y, Screen.fullScreen);
            _ScreenResolutionIndex = index;

            if (newScreenResolution != null)
            {
                newScreenResolution();
            }
        }
        /// <summary>
        /// Builds integer multiples of a base size. The base width is
        /// PixelPerfectCamera.horizontalUnits, and the base height follows the aspect ratio of the
        /// last entry in Screen.resolutions. The list stops before the first multiple that exceeds
        /// that entry. For example, 320 units on 1920×1080 gives a base of 320×180 and six sizes up
        /// to 1920×1080. The saved size is selected if it is in the list, otherwise the largest
        /// size is.
        /// </summary>
        public void NewScreenResolutions()
        {
            Resolution largest = Screen.resolutions[Screen.resolutions.Length - 1];
            Vector2Int res = new Vector2Int(largest.width, largest.height);

            List<Vector2Int> resolutions = new List<Vector2Int>();
            // Rounded to whole pixels, so every multiple keeps the same integer ratio to the base.
            Vector2Int baseResolution = new Vector2Int(PixelPerfectCamera.horizontalUnits, Mathf.RoundToInt(PixelPerfectCamera.horizontalUnits * ((float)res.y / res.x)));

            Vector2Int resolution = baseResolution;
            int index = -1;
            // i runs one ahead of the multiple just added, so i - 2 is that entry's index in the
            // list.
            for (int i = 2; resolution.x <= res.x && resolution.y <= res.y ; i++)
            {
                resolutions.Add(resolution);
                if (OldScreenResolutions == resolution)
                {
                    index = i - 2;
                }
                resolution = new Vector2Int(baseResolution.x * i, baseResolution.y * i);
            }
            _ScreenResolutions = resolutions.ToArray();
            // If even the base size does not fit, the list is empty; the index is then -1 and
            // SetScreenResolution ignores it.
            SetScreenResolution(index == -1 ? _ScreenResolutions.Length - 1 : index);
        }

        public bool EnabledGlitchg;
        public string NamePlayer;
        private bool help = true;
        /// <summary>
        /// Raises dataHelpd with the new value on every set, even when the value does not change.
        /// </summary>
        public bool Help
        {
            get
            {
                return help;
            }
            set
            {
                help = value;
                if (dataHelpd != null)
                {
                    dataHelpd(help);
                }
            }
        }
        public event DataHelp dataHelpd;

        public float Intensity { get; set; }

        /// <summary>
        /// Maps a slider step to a 0..1 value: (value + 1) / 10, clamped. A step of 4 gives 0.5,
        /// and any step above 9 clamps to 1.
        /// </summary>
        public void SetIntensity(float value)
        {
            Intensity = Mathf.Clamp01((value + 1f) / 10f);
        }
        /// <summary>
        /// The inverse of SetIntensity; 0.5 gives back 4, and 1 gives 9.
        /// </summary>
        public int GetIntensity()
        {
            return (int)(Intensity * 10f - 1);
        }

        public string LanguageName { get; set; }
        /// <summary>
        /// Unsupported codes are ignored, leaving LanguageName and the loaded language unchanged.
        /// </summary>
        public void SetLanguage(string language)
        {
            if (LanguageManager.Instance.IsCultureSupported(language))
            {
                LanguageName = language;

                LanguageManager.Instance.ChangeLanguage(LanguageName);
                Debug.Log("New Language: " + LanguageName + "\n CurrentlyLoadedCulture: " + LanguageManager.Instance.CurrentlyLoadedCulture);
            }
        }
        /// <summary>
        /// Re-applies the stored name, falling back to the localization default when the stored
        /// name is not supported, for example an empty name from an older save.
        /// </summary>
        public void SetLanguage()
        {
            if (LanguageManager.Instance.IsCultureSupported(LanguageName))
            {
                LanguageManager.Instance.ChangeLanguage(LanguageName);
            }
            else
            {
                LanguageName = LanguageManager.Instance.defaultLanguage;
                LanguageManager.Instance.ChangeLanguage(LanguageName);
            }
            Debug.Log("New Language: " + LanguageName + "\n CurrentlyLoadedCulture: " + LanguageManager.Instance.CurrentlyLoadedCulture);
        }

        public int NumberOfVisits { get; set; }

        public int PlayerHealth { get; set; }
        public int PlayerScore { get; set; }
        /// <summary>
        /// Adds only values under 350, so a single award of 350 or more is dropped. Negative values
        /// always pass, and BuyItem relies on that to subtract the price.
        /// </summary>
        public void SetPlayerScore(int value)
        {
            if (value < 350)
                PlayerScore += value;
        }

        public int PlayerLevel { get; set; }
        public int PlayerExperience { get; set; }

        public int NextPlayerExperience { get; set; }

        /// <summary>
        /// Loops, so one gain can raise several levels. For example, at level 0 with a threshold of
        /// 400, adding 1300 leaves 900 at level 1 (threshold 800), then 100 at level 2. The
        /// threshold is then 1200 and PlayerHealth is 140.
        /// </summary>
        public void SetPlayerExperience(int value)
        {
            PlayerExperience += value;
            while (PlayerExperience >= NextPlayerExperience)
            {
                PlayerExperience -= NextPlayerExperience;
                PlayerLevel++;
                NextPlayerExperience = ( 1 + PlayerLevel) * 400;
                PlayerHealth = 100 + PlayerLevel * 20;
            }
        }

        /// <summary>
        /// Key and state pairs filled by SetData and read by DownloadedData; they are the only
        /// inventory data the XML keeps.
        /// </summary>
        public SaveItem[] _itemsStoreWeaponsSave;
        public SaveItem[] _itemsStoreBonusesSave;
        public SaveItem[] _itemsStoreSkinsSave;
        [NonSerialized]
        private Item _itemsDressedSkin;
        /// <summary>
        /// Holds the equipped skin's Key, or an empty string when none is equipped. The three
        /// weapon index fields below work the same way.
        /// </summary>
        public string _itemsDressedSkinIndex = string.Empty;
        [NonSerialized]
        private Item _itemsDressedCentral;
        public string _itemsDressedCentralIndex = string.Empty;
        [NonSerialized]
        private Item _itemsDressedLateral;
        public string _itemsDressedLateralIndex = string.Empty;
        [NonSerialized]
        private Item _itemsDressedExtreme;
        public string _itemsDressedExtremeIndex = string.Empty;

        [NonSerialized]
        private List<Item> _itemsStoreWeapons = new List<Item>();
        [NonSerialized]
        private List<Item> _itemsStoreBonuses = new List<Item>();
        [NonSerialized]
        private List<Item> _itemsStoreSkins = new List<Item>();

        public List<Item> GetItemsStoreWeapons()
        {
            return _itemsStoreWeapons;
        }
        public Item GetItemsStoreWeapons(int index)
        {
            return _itemsStoreWeapons[index];
        }
        public List<Item> GetItemsStoreBonuses()
        {
            return _itemsStoreBonuses;
        }
        /// <summary>
        /// Builds a new list of the bonuses whose state is Dressed, so later changes to the store
        /// do not alter it.
        /// </summary>
        public ReadOnlyCollection<Item> GetItemsActiveBonuses()
        {
            List<Item> activeBonus = new List<Item>();
            foreach (var item in _itemsStoreBonuses)
            {
                if (item.Storage == Item.TypePurchase.Dressed)
                {
                    activeBonus.Add(item);
                }
            }
            return activeBonus.AsReadOnly();
        }
        public List<Item> GetItemsStoreSkins()
        {
            return _itemsStoreSkins;
        }

        /// <summary>
        /// When no skin is equipped, equips the skin keyed "Standart", provided it has been
        /// purchased; otherwise null is returned.
        /// </summary>
        public Item GetItemsDressedSkin()
        {
            if (_itemsDressedSkin == null)
            {
                foreach (var item in _itemsStoreSkins)
                {
                    if (item.Key == "Standart")
                    {
                        DressedPlayerInventory(item);
                    }
                }
            }
            return _itemsDressedSkin;
        }
        public Item GetItemsDressedCentral()
        {
            return _itemsDressedCentral;
        }
        /// <summary>
        /// Returns the slot's item to the front of the weapon list as NotDressed and empties the
        /// slot. Returns false when the slot was already empty.
        /// </summary>
        public bool RemoveItemsDressedCentral()
        {
            if (_itemsDressedCentral == null)
            {
                return false;
            }

            _itemsDressedCentral.Storage = Item.TypePurchase.NotDressed;
            _itemsStoreWeapons.Insert(0, _itemsDressedCentral);
            _itemsDressedCentral = null;

            if (uploadedItems != null)
            {
                uploadedItems();
            }

            return true;
        }
        public Item GetItemsDressedLateral()
        {
            return _itemsDressedLateral;
        }
        /// <summary>
        /// Same steps as RemoveItemsDressedCentral, applied to the lateral slot.
        /// </summary>
        public bool RemoveItemsDressedLateral()
        {
            if (_itemsDressedLateral == null)
            {
                return false;
            }
            _itemsDressedLateral.Storage = Item.TypePurchase.NotDressed;
            _itemsStoreWeapons.Insert(0, _itemsDressedLateral);
            _itemsDressedLateral = null;

            if (uploadedItems != null)
            {
                uploadedItems();
            }

            return true;
        }
        public Item GetItemsDressedExtreme()
        {
            return _itemsDressedExtreme;
        }
        /// <summary>
        /// Same steps as RemoveItemsDressedCentral, applied to the extreme slot.
        /// </summary>
        public bool RemoveItemsDressedExtreme()
        {
            if (_itemsDressedExtreme == null)
            {
                return false;
            }

            _itemsDressedExtreme.Storage = Item.TypePurchase.NotDressed;
            _itemsStoreWeapons.Insert(0, _itemsDressedExtreme);
            _itemsDressedExtreme = null;

            if (uploadedItems != null)
            {
                uploadedItems();
            }

            return true;
        }

        /// <summary>
        /// For slot weapons it empties whichever item occupies the slot of that type. Passive and
        /// External items only switch to NotDressed. A Skin is replaced by re-equipping "Standart".
        /// Items not yet purchased return false.
        /// </summary>
        public bool RemovePlayerInventory(Item item)
        {
            if (item.Storage != Item.TypePurchase.NotPurchased)
            {
                switch (item.Type)
                {
                    case Item.TypeItem.Central:
                        return RemoveItemsDressedCentral();
                    case Item.TypeItem.Lateral:
                        return RemoveItemsDressedLateral();
                    case Item.TypeItem.Extreme:
                        return RemoveItemsDressedExtreme();
                    case Item.TypeItem.Passive:
                        item.Storage = Item.TypePurchase.NotDressed;
                        if (uploadedItems != null)
                        {
                            uploadedItems();
                        }
                        return true;
                    case Item.TypeItem.External:
                        item.Storage = Item.TypePurchase.NotDressed;
                        if (uploadedItems != null)
                        {
                            uploadedItems();
                        }
                        return true;
                    case Item.TypeItem.Skin:
                        foreach (Item itemstandart in _itemsStoreSkins)
                        {
                            if (itemstandart.Key == "Standart")
                            {
                                return DressedPlayerInventory(itemstandart);
                            }
                        }
                        return false;
                    default:
                        return false;
                }
            }
            return false;
        }
        /// <summary>
        /// For the three weapon slots, an item taken from the store list swaps places with the
        /// slot's current item. For example, with list [A, B] and C in the central slot, equipping
        /// B gives list [A, C] and slot B. If the slot is empty, the item is simply removed from
        /// the list.
        /// </summary>
        public bool DressedPlayerInventory(Item item)
        {
            // Looked up before anything changes; -1 means the item is not in the weapon store
            // list.
            int index = _itemsStoreWeapons.Contains(item) ? _itemsStoreWeapons.IndexOf(item) : -1;

            if (item.Storage != Item.TypePurchase.NotPurchased)
            {
                switch (item.Type)
                {
                    //снятие оружие и одевания другого
                    case Item.TypeItem.Central:

                        // Storage is set before the swap, so the new item is Dressed even on the
                        // path that returns early.
                        item.Storage = Item.TypePurchase.Dressed;
                        if (_itemsDressedCentral != null)
                        {
                            if (index >= 0)
                            {
                                _itemsDressedCentral.Storage = Item.TypePurchase.NotDressed;
                                _itemsStoreWeapons[index] = _itemsDressedCentral;
                            }
                            else
                            {
                                return RemoveItemsDressedCentral();
                            }
                        }
                        else if (index >= 0) _itemsStoreWeapons.RemoveAt(index);

                        _itemsDressedCentral = item;
                        if (uploadedItems != null)
                        {
                            uploadedItems();
                        }
                        return true;
                    //снятие оружие и одевания другого
                    case Item.TypeItem.Lateral:

                        item.Storage = Item.TypePurchase.Dressed;
                        if (_itemsDressedLateral != null)
                        {
                            if (index >= 0)
                            {
                                _itemsDressedLateral.Storage = Item.TypePurchase.NotDressed;
                                _itemsStoreWeapons[index] = _itemsDressedLateral;
                            }
                            else
                            {
                                return RemoveItemsDressedLateral();
                            }
                        }
                        else if (index >= 0) _itemsStoreWeapons.RemoveAt(index);

                        _itemsDressedLateral = item;
                        if (uploadedItems != null)
                        {
                            uploadedItems();
                        }
                        return true;
                    //снятие оружие и одевания другого
                    case Item.TypeItem.Extreme:

                        item.Storage = Item.TypePurchase.Dressed;
                        if (_itemsDressedExtreme != null)
                        {
                            if (index >= 0)
                            {
                                _itemsDressedExtreme.Storage = Item.TypePurchase.NotDressed;
                                _itemsStoreWeapons[index] = _itemsDressedExtreme;
                            }
                            else
                            {
                                return RemoveItemsDressedExtreme();
                            }
                        }
                        else if (index >= 0) _itemsStoreWeapons.RemoveAt(index);

                        _itemsDressedExtreme = item;
                        if (uploadedItems != null)
                        {
                            uploadedItems();
                        }
                        return true;

                    case Item.TypeItem.Passive:
                        item.Storage = Item.TypePurchase.Dressed;
                        if (uploadedItems != null)
                        {
                            uploadedItems();
                        }
                        return true;
                    case Item.TypeItem.External:
                        item.Storage = Item.TypePurchase.Dressed;
                        if (uploadedItems != null)
                        {
                            uploadedItems();
                        }
                        return true;
                    case Item.TypeItem.Skin:
                        // Skins stay in _itemsStoreSkins; only the state flags change, and the
                        // previous skin becomes NotDressed.
                        item.Storage = Item.TypePurchase.Dressed;
                        if (_itemsDressedSkin != null)
                        {
                            _itemsDressedSkin.Storage = Item.TypePurchase.NotDressed;
                        }
                        _itemsDressedSkin = item;
                        if (uploadedItems != null)
                        {
                            uploadedItems();
                        }
                        return true;
                    default:
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Needs NotPurchased, a high enough level and enough score. For example, a score of 100
        /// and a price of 60 leave 40, and the item becomes NotDressed.
        /// </summary>
        public bool BuyItem(Item item)
        {
            if (item.Storage == Item.TypePurchase.NotPurchased &&
                PlayerLevel >= item.Level &&
                PlayerScore >= item.Price)
            {
                item.Storage = Item.TypePurchase.NotDressed;
                SetPlayerScore(-item.Price);

                if (uploadedItems != null)
                {
                    uploadedItems();
                }
                return true;
            }
            return false;
        }
        public delegate void UploadedItems();
        public event UploadedItems uploadedItems;

        /// <summary>
        /// Also used as the leaderboard score and for the kill achievement thresholds.
        /// </summary>
        public int NumberOfKills { get; set; }

        public void AddNumberOfKills()
        {
            ++NumberOfKills;
        }
        public int NumberOfDeaths { get; set; }
        public int NumberOfDamage;
        public void AddNumberOfDeaths()
        {
            ++NumberOfDeaths;
        }
        /// <summary>
        /// Minutes restored from the save. LateUpdate adds Time.time in minutes, so a saved 30 plus
        /// 90 seconds since launch gives a GameTime of 31.5.
        /// </summary>
        [NonSerialized]
        private float gameTime = 0;
        public float GameTime { get; set; }

        public int activeChapter { get; set; }
        public int activeLevel { get; set; }

        public bool FullScreen = true;
        public float SoundVolume = 0.5f;
        /// <summary>
        /// True once activeChapter reaches the chapter count; with three chapters, that is at 3.
        /// </summary>
        public bool FinishGame()
        {
            return activeChapter >= GameManager.gameManager.Chapters.Length;
        }
        /// <summary>
        /// With 5 levels in chapter 0, a call at level 4 moves to chapter 1, level 0. After the
        /// last chapter, activeChapter equals the chapter count, and the FinishGame check keeps
        /// Chapters from being indexed past its end.
        /// </summary>
        public void NextLevel()
        {
            if (!FinishGame())
            {
                ++activeLevel;
                if (activeLevel >= GameManager.gameManager.Chapters[activeChapter].MaxLevels)
                {
                    activeChapter++;
                    activeLevel = 0;
                }
            }
        }

        public void LateUpdate()
        {
            GameTime = gameTime + Time.time / 60f;
        }
        #region РАБОТА С ДАННЫМИ
        /// <summary>
        /// Turns the lists into SaveItem arrays, records the equipped keys and the screen state,
        /// then serializes the singleton's data to three files. The main and archive files use
        /// UTF-16 big-endian. The sdt file uses StreamWriter's default UTF-8. Any exception is
        /// logged, any files not yet written are skipped, and dataSaved is not raised.
        /// </summary>
        public void SetData()
        {
            try
            {
                //ИНВЕНТАРЬ
                Debug.Log("//СОХРАНЕНИЕ ИНВЕНТОРЯ...");
                // Equipped weapons are not in _itemsStoreWeapons, so they are saved only through
                // the three key fields below.
                _itemsStoreWeaponsSave = new SaveItem[_itemsStoreWeapons.Count];
                Debug.Log("    //ОРУЖИЕ(" + _itemsStoreWeaponsSave.Length + ")");
                for (int i = 0; i < _itemsStoreWeaponsSave.Length; i++)
                {
                    Debug.Log("         //" + _itemsStoreWeapons[i].Key);
                    _itemsStoreWeaponsSave[i] = new SaveItem();
                    _itemsStoreWeaponsSave[i].key = _itemsStoreWeapons[i].Key;
                    _itemsStoreWeaponsSave[i].typePurchase = _itemsStoreWeapons[i].Storage;
                }
                _itemsStoreBonusesSave = new SaveItem[_itemsStoreBonuses.Count];
                Debug.Log("    //БОНУСЫ(" + _itemsStoreBonusesSave.Length + ")");
                for (int i = 0; i < _itemsStoreBonusesSave.Length; i++)
                {
                    Debug.Log("         //" + _itemsStoreBonuses[i].Key);
                    _itemsStoreBonusesSave[i] = new SaveItem();
                    _itemsStoreBonusesSave[i].key = _itemsStoreBonuses[i].Key;
                    _itemsStoreBonusesSave[i].typePurchase = _itemsStoreBonuses[i].Storage;
                }
                _itemsStoreSkinsSave = new SaveItem[_itemsStoreSkins.Count];
                Debug.Log("    //СКИНЫ(" + _itemsStoreSkinsSave.Length + ")");
                for (int i = 0; i < _itemsStoreSkinsSave.Length; i++)
                {
                    Debug.Log("         //" + _itemsStoreSkins[i].Key);
                    _itemsStoreSkinsSave[i] = new SaveItem();
                    _itemsStoreSkinsSave[i].key = _itemsStoreSkins[i].Key;
                    _itemsStoreSkinsSave[i].typePurchase = _itemsStoreSkins[i].Storage;
                }
                // An empty string stands for no equipped skin, and DownloadedData then falls back
                // to "Standart".
                _itemsDressedSkinIndex = _itemsDressedSkin != null ? _itemsDressedSkin.Key : string.Empty;
                Debug.Log("    //ОДЕТЫЙ СКИН: " + _itemsDressedSkinIndex);


                Debug.Log("//СОХРАНЕНИЕ ОДЕТОГО ОРУЖИЯ...");

                _itemsDressedCentralIndex = _itemsDressedCentral != null ? _itemsDressedCentral.Key : string.Empty;
                Debug.Log("    //ЦЕНТРАЛЬНОЕ: " + _itemsDressedCentralIndex);

                _itemsDressedExtremeIndex = _itemsDressedExtreme != null ? _itemsDressedExtreme.Key : string.Empty;
                Debug.Log("    //ДОПОЛНИТЕЛЬНОЕ: " + _itemsDressedExtremeIndex);

                _itemsDressedLateralIndex = _itemsDressedLateral != null ? _itemsDressedLateral.Key : string.Empty;
                Debug.Log("    //ОСНОВНОЕ: " + _itemsDressedLateralIndex);

                Debug.Log("//СОХРАНЕНИЕ НАСТРОЕК...");

                // Records the real screen state, so the next launch restores this window size and
                // mode.
                FullScreen = Screen.fullScreen;
                OldScreenResolutions = new Vector2Int(Screen.width, Screen.height);
                Debug.Log("//ЗАПИСЬ...");
                FileStream fstream;
                // File.Create truncates any existing file, and disposing the writer closes the
                // stream.
                fstream = File.Create(string.Format("{0}/sd{1}.z25", Application.persistentDataPath, numberUpdate.ToString()));

                XmlSerializer serializer = new XmlSerializer(typeof(Data));
                using (StreamWriter writer = new StreamWriter(fstream, Encoding.BigEndianUnicode))
                {
                    serializer.Serialize(writer, GameManager.gameManager.data);
                }

                fstream = File.Create(string.Format("{0}/sda{1}.z25", Application.persistentDataPath, numberUpdate.ToString()));
                using (StreamWriter writer = new StreamWriter(fstream, Encoding.BigEndianUnicode))
                {
                    serializer.Serialize(writer, GameManager.gameManager.data);
                }

                // A third copy in plain default encoding, written but never read by LoadData or
                // LoadDataArhive.
                fstream = File.Create(string.Format("{0}/sdt{1}.z25", Application.persistentDataPath, numberUpdate.ToString()));
                using (StreamWriter writer = new StreamWriter(fstream))
                {
                    serializer.Serialize(writer, GameManager.gameManager.data);
                }

                if (dataSaved != null)
                {
                    dataSaved();
                }
                Debug.Log("//ДАННЫЕ СОХРАНЕНЫ...");
            }
            catch (Exception ex)
            {
                Debug.LogError("//ОШИБКА: ДАННЫЕ НЕ СОХРАНЕНЫ...\n" + ex);
            }
        }


        /// <summary>
        /// Settings are applied first. Then each category is reset from the catalog and the saved
        /// states are applied by key. Keys missing from the catalog are skipped, and catalog items
        /// missing from the save keep their defaults. Each successful load counts as one more
        /// visit.
        /// </summary>
        public void DownloadedData()
        {
            NumberOfVisits++;

            // A zero gain runs the level-up loop, so experience saved at or above the threshold
            // turns into levels.
            SetPlayerExperience(0);

            #region ГЛАВНЫЕ
            // The saved GameTime becomes the base that LateUpdate adds the running time to.
            gameTime = GameTime;
            Screen.fullScreen = FullScreen;
            AudioListener.volume = SoundVolume;
            // Uses the stored LanguageName, falling back to the default when it is not supported.
            SetLanguage();
            NewScreenResolutions();

            Debug.Log("//ДАННЫЕ...");
            Debug.Log("     Number Of Visits: " + NumberOfVisits + ", Name Player: " + NamePlayer + ", Player Score: " + PlayerScore);
            Debug.Log("     Player Level: " + PlayerLevel + ", Player Experience: " + PlayerExperience + ", Next Player Experience: " + NextPlayerExperience);
            Debug.Log("     Player Health: " + PlayerHealth + ", Number Of Damage: " + NumberOfDamage + ", Number Of Kills: " + NumberOfKills);
            Debug.Log("     Number Of Deaths: " + NumberOfDeaths + ", Game Time: " + gameTime);
            Debug.Log("     Active Chapter: " + activeChapter + ", Active Level: " + activeLevel);
            Debug.Log("//НАСТРОЙКИ");
            Debug.Log("     Intensity: " + Intensity + ", Full Screen: " + FullScreen + ", Enabled Glitchg: " + EnabledGlitchg);
            Debug.Log("     SoundVolume: " + SoundVolume + ", Language: " + LanguageName);
            #endregion

            Debug.Log("//ИНВЕНТАРЬ...");
            #region ОРУЖИЕ
            ResetItemsWeapons();
            Item item;
            if (_itemsStoreWeaponsSave != null)
            {
                Debug.Log("    //ОРУЖИЕ: " + _itemsStoreWeaponsSave.Length);
                foreach (var itSW in _itemsStoreWeaponsSave)
                {
                    // Equipped keys are skipped here and handled below, so those store entries do
                    // not get a plain saved state first.
                    if (itSW.key != _itemsDressedCentralIndex && itSW.key != _itemsDressedExtremeIndex && itSW.key != _itemsDressedLateralIndex)
                    {
                        item = SearchItemWeapons(itSW.key);
                        if (item != null)
                        {
                            item.Storage = itSW.typePurchase;
                        }
                    }
                }
                Debug.Log("//ОДЕТОЕ ОРУЖИЕ...");
                if (_itemsDressedCentralIndex != string.Empty)
                {
                    item = SearchItemWeapons(_itemsDressedCentralIndex);
                    if (item != null)
                    {
                        Debug.Log("    //ЦЕНТРАЛЬНОЕ: " + _itemsDressedCentralIndex);
                        // The item is marked Dressed and moved only when its type matches the
                        // slot. DressedPlayerInventory then swaps out any default weapon that
                        // ResetItemsWeapons put in that slot.
                        item.Storage = Item.TypePurchase.Dressed;
                        if (item.Type == Item.TypeItem.Central)
                        {
                            DressedPlayerInventory(item);
                        }
                    }
                    else if (_itemsDressedCentral != null && _itemsDressedCentralIndex != _itemsDressedCentral.Key)
                    {
                        Debug.Log("    //ЦЕНТРАЛЬНОЕ УЖЕ ОДЕТО: " + _itemsDressedCentralIndex);
                    }
                }
                else
                {
                    Debug.Log("    //ЦЕНТРАЛЬНОЕ: NULL");
                    // An empty key clears any default weapon that the catalog put into this slot.
                    _itemsDressedCentral = null;
                }
                if (_itemsDressedExtremeIndex != string.Empty)
                {
                    item = SearchItemWeapons(_itemsDressedExtremeIndex);
                    if (item != null)
                    {
                        Debug.Log("    //ДОПОЛНИТЕЛЬНОЕ: " + _itemsDressedExtremeIndex);
                        item.Storage = Item.TypePurchase.Dressed;
                        if (item.Type == Item.TypeItem.Extreme)
                        {
                            DressedPlayerInventory(item);
                        }
                    }
                    else if (_itemsDressedExtreme != null && _itemsDressedExtremeIndex != _itemsDressedExtreme.Key)
                    {
                        Debug.Log("    //ДОПОЛНИТЕЛЬНОЕ УЖЕ ОДЕТО: " + _itemsDressedExtremeIndex);
                    }
                }
                else
                {
                    Debug.Log("    //ДОПОЛНИТЕЛЬНОЕ: NULL");
                    _itemsDressedExtreme = null;
                }
                if (_itemsDressedLateralIndex != string.Empty)
                {
                    item = SearchItemWeapons(_itemsDressedLateralIndex);
                    if (item != null)
                    {
                        Debug.Log("    //ОСНОВНОЕ: " + _itemsDressedLateralIndex);
                        item.Storage = Item.TypePurchase.Dressed;
                        if (item.Type == Item.TypeItem.Lateral)
                        {
                            DressedPlayerInventory(item);
                        }
                    }
                    else if (_itemsDressedLateral != null && _itemsDressedLateralIndex == _itemsDressedLateral.Key)
                    {
                        Debug.Log("    //ОСНОВНОЕ УЖЕ ОДЕТО: " + _itemsDressedLateralIndex);
                    }
                }
                else
                {
                    Debug.Log("    //ОСНОВНОЕ: NULL");
                    _itemsDressedLateral = null;
                }
            }
            else
            {
                Debug.LogError("    //ОРУЖИЕ: NULL");
            }
            #endregion
            #region БОНУСЫ
            // Bonuses have no slots; each saved state is copied onto the clone with the same key.
            ResetItemsBonuses();
            if (_itemsStoreBonusesSave != null)
            {
                Debug.Log("    //БОНУСЫ:  " + _itemsStoreBonusesSave.Length);
                foreach (var itBon in _itemsStoreBonusesSave)
                {
                    item = SearchItemBonuses(itBon.key);
                    if (item != null)
                    {
                        item.Storage = itBon.typePurchase;
                    }
                }
            }
            else
            {
                Debug.LogError("    //БОНУСЫ: NULL");
            }
            #endregion
            #region СКИНЫ
            ResetItemsSkins();
            if (_itemsStoreSkinsSave != null)
            {
                Debug.Log("    //СКИНЫ: " + _itemsStoreSkinsSave.Length);
                foreach (var itSS in _itemsStoreSkinsSave)
                {
                    item = SearchItemSkins(itSS.key);
                    if (item != null)
                    {
                        // Only the entry whose key matches the saved equipped skin stays Dressed
                        // and fills the slot. Any other saved Dressed entry is downgraded.
                        if (itSS.typePurchase == Item.TypePurchase.Dressed)
                        {
                            Debug.Log(itSS.typePurchase + ", " + itSS.key + ", " + _itemsDressedSkinIndex);
                            if (itSS.key != _itemsDressedSkinIndex)
                            {
                                // This also changes the SaveItem in the array, not only the value
                                // applied below.
                                itSS.typePurchase = Item.TypePurchase.NotDressed;
                            }
                            else
                            {
                                _itemsDressedSkin = item;
                                Debug.Log("        //ОДЕТЫЙ СКИН: " + _itemsDressedSkinIndex);
                            }
                        }

                        item.Storage = itSS.typePurchase;
                    }
                }
                // When no equipped skin was restored, "Standart" is equipped.
                if (_itemsDressedSkin == null)
                {
                    Debug.Log("        //НЕТ ОДЕТОГО СКИНА...");
                    GetItemsDressedSkin();
                }
            }
            else
            {
                Debug.LogError("    //СКИНЫ: NULL");
            }
            #endregion

            Debug.Log("//ДАННЫЕ ЗАГРУЖЕНЫ...");

            if (dataDownloaded != null)
            {
                dataDownloaded();
            }
        }
        /// <summary>
        /// Builds a fresh profile: catalog clones, the resolution list and default values.
        /// NextPlayerExperience 400 and PlayerHealth 100 match the level-0 values of
        /// SetPlayerExperience's formulas.
        /// </summary>
        public void NewData()
        {
            ResetItemsBonuses();
            ResetItemsSkins();
            ResetItemsWeapons();
            NewScreenResolutions();
            // Removes every uploadedItems handler on this instance.
            uploadedItems = null;

            Intensity = 0.5f;

            NumberOfVisits = 1;
            NamePlayer = "PRISONER 25";
            PlayerScore = 100;
            PlayerExperience = PlayerLevel = 0;
            NextPlayerExperience = (1 + PlayerLevel) * 400;
            PlayerHealth = 100;

            NumberOfDeaths = NumberOfKills = NumberOfDamage = 0;
            GameTime = 0;

            activeLevel = activeChapter = 0;

            EnabledGlitchg = false;
            SoundVolume = 0.5f;
            AudioListener.volume = SoundVolume;

            FullScreen = Screen.fullScreen;
            // A Russian system language selects "ru"; any other selects the localization default,
            // and SetLanguage re-checks that choice.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Russian:
                    LanguageName = "ru";
                    break;
                default:
                    LanguageName = LanguageManager.Instance.defaultLanguage;
                    break;
            }
            SetLanguage();
            Debug.Log("//НОВЫ СТАНДАРТЫНЕ ДАННЫЕ...");

            if (dataUploaded != null)
            {
                dataUploaded();
            }
        }

        /// <summary>
        /// Linear search that returns the first item with the key, or null when there is none; the
        /// two methods below work the same way.
        /// </summary>
        private Item SearchItemWeapons(string key)
        {
            foreach (var itW in _itemsStoreWeapons)
            {
                if (itW.Key == key)
                {
                    return itW;
                }
            }
            return null;
        }
        private Item SearchItemBonuses(string key)
        {
            foreach (var itB in _itemsStoreBonuses)
            {
                if (itB.Key == key)
                {
                    return itB;
                }
            }
            return null;
        }
        private Item SearchItemSkins(string key)
        {
            foreach (var itS in _itemsStoreSkins)
            {
                if (itS.Key == key)
                {
                    return itS;
                }
            }
            return null;
        }

        /// <summary>
        /// The first catalog weapon marked Dressed for each slot type becomes that slot's default.
        /// Later ones go into the store as NotDressed. Dressed items of any other type are added to
        /// neither.
        /// </summary>
        private void ResetItemsWeapons()
        {
            _itemsDressedCentral = _itemsDressedLateral = _itemsDressedExtreme = null;
            _itemsStoreWeapons = new List<Item>();
            foreach (var item in GameManager.gameManager.ItemsWeapons)
            {
                if (item.Storage != Item.TypePurchase.Dressed)
                {
                    // Clone is a memberwise copy, so prefab and sprite references are shared while
                    // Storage belongs to each copy and the catalog stays unchanged.
                    _itemsStoreWeapons.Add(item.Clone());
                }
                else
                {
                    // Each slot type takes at most one default. Later Dressed copies of the same
                    // type become NotDressed store entries.
                    switch (item.Type)
                    {
                        case Item.TypeItem.Central:
                            if (_itemsDressedCentral == null)
                            {
                                _itemsDressedCentral = item.Clone();
                            }
                            else
                            {
                                Item dress = item.Clone();
                                dress.Storage = Item.TypePurchase.NotDressed;
                                _itemsStoreWeapons.Add(dress);
                            }
                            break;
                        case Item.TypeItem.Lateral:
                            if (_itemsDressedLateral == null)
                            {
                                _itemsDressedLateral = item.Clone();
                            }
                            else
                            {
                                Item dress = item.Clone();
                                dress.Storage = Item.TypePurchase.NotDressed;
                                _itemsStoreWeapons.Add(dress);
                            }
                            break;
                        case Item.TypeItem.Extreme:
                            if (_itemsDressedExtreme == null)
                            {
                                _itemsDressedExtreme = item.Clone();
                            }
                            else
                            {
                                Item dress = item.Clone();
                                dress.Storage = Item.TypePurchase.NotDressed;
                                _itemsStoreWeapons.Add(dress);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        private void ResetItemsBonuses()
        {
            _itemsStoreBonuses = new List<Item>();
            foreach (var item in GameManager.gameManager.ItemsBonuses)
            {
                _itemsStoreBonuses.Add(item.Clone());
            }
        }
        private void ResetItemsSkins()
        {
            _itemsDressedSkin = null;
            _itemsStoreSkins = new List<Item>();
            foreach (var item in GameManager.gameManager.ItemsSkins)
            {
                if (item.Storage != Item.TypePurchase.Dressed)
                {
                    _itemsStoreSkins.Add(item.Clone());
                }
                else
                {
                    if (_itemsDressedSkin == null)
                    {
                        _itemsDressedSkin = item.Clone();
                        // Unlike equipped weapons, the equipped skin also stays in the store list.
                        _itemsStoreSkins.Add(_itemsDressedSkin);
                    }
                    else
                    {
                        Item dress = item.Clone();
                        dress.Storage = Item.TypePurchase.NotDressed;
                        _itemsStoreSkins.Add(dress);
                    }

                }
            }
        }

        /// <summary>
        /// A shallow copy: the lists, arrays and event handlers are shared with the original.
        /// </summary>
        public Data Clone()
        {
            return (Data)MemberwiseClone();
        }
        #endregion РАБОТА С ДАННЫМИ
    }
}
