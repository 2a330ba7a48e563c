/*
 * Drives a scene's menu UI. It fills settings controls, player info, chapter progress and an item
 * store from GameManager's saved data, and writes the user's changes back to that data. Start
 * fills each section whose Enable flag is on, subscribes SetChapter to language changes and
 * UploadInventory to item-data changes, and OnDestroy removes both handlers under the same flags.
 * Update keeps keyboard or gamepad selection alive, polls the intensity and sound sliders, opens
 * the pause menu on Cancel and refreshes the score. Pause and finish menus set Time.timeScale to 0
 * or 1, and the loader methods choose which chapter scene to load.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIMenu : MonoBehaviour
{
    [SerializeField, Header("EventSystem")]
    private EventSystem eventSystem;

    [SerializeField, Header("Начальная кнопка")]
    private GameObject StartCurrentSelectedGameObject;
    /// <summary>
    /// The last object the EventSystem had selected. Update restores it when directional input
    /// arrives and nothing is selected, and falls back to StartCurrentSelectedGameObject while this
    /// is still null.
    /// </summary>
    [SerializeField]
    private GameObject currentSelectedGameObject;

    [SerializeField, Header("Главные меню")]
    private GameObject PauseMenuObj;
    [SerializeField, Header("Главные меню")]
    private GameObject FinishMenuObj;
    [SerializeField, Header("Главные меню")]
    private GameObject FinishGameMenuObj;

    [SerializeField, Header("Главные меню кнопк")]
    private GameObject PauseMenuObjButton;
    [SerializeField, Header("Главные меню кнопк")]
    private GameObject FinishMenuObjButton;

    [Header("Player")]
    [SerializeField]
    private bool EnablePlayer;
    [SerializeField]
    private Text NamePlayer;
    [SerializeField]
    private Image IconPlayer;
    [SerializeField]
    private Text CountPlayer;
    [SerializeField]
    private Text LevelPlayer;
    [SerializeField]
    private Image ExpPlayer;

    [Header("Settings")]
    [SerializeField]
    private bool EnableSettings;
    [SerializeField]
    private Dropdown ScreenResolutionsUI;
    [SerializeField]
    private Dropdown LanguageUI;
    [SerializeField]
    private Toggle FullScreenUI;
    [SerializeField]
    private Toggle GlitchUI;
    [SerializeField]
    private Slider SoundUI;
    [SerializeField]
    private Slider IntensityUI;
    /// <summary>
    /// The last slider values seen by Update. A slider change is written to the game data only when
    /// the slider differs from these, so each change is applied once and not on every frame.
    /// </summary>
    private float intensityBuffer, soundBuffer;

    [Header("Levels")]
    [SerializeField]
    private bool EnableLevels;
    /// <summary>
    /// Chapter images. SetChapter gives each unlocked one the ChapterTrue sprite and turns on the
    /// matching entry in LinePoints.
    /// </summary>
    [SerializeField]
    private Image[] Chapters;
    [SerializeField]
    private Image LevelLine;
    [SerializeField]
    private Text LevelText;

    [SerializeField]
    private Sprite ChapterTrue;
    [SerializeField]
    private GameObject[] LinePoints;

    [SerializeField]
    private Text ChapterNameLanguage;
    [SerializeField]
    private Text ChapterDiscrirtionLanguage;

    /// <summary>
    /// Label text put in front of the level counter, such as the word before "3/10". Both
    /// LanguagePassedPatch and SetChapter use it.
    /// </summary>
    [SerializeField]
    private string PassedPatch;

    /// <summary>
    /// Режим открытого мира: кнопка следующего уровня перезагружает сцену
    /// </summary>
    public bool openworld = false;

    #region Inventory
    [Header("Inventory")]
    [SerializeField]
    private bool EnableInventory;

    [SerializeField]
    private GameObject NoMoney;
    [SerializeField]
    private GameObject Buy;
    [SerializeField]
    private GameObject Dressed;

    [SerializeField]
    private GameObject NoMoneyButton;
    [SerializeField]
    private GameObject BuyButton;
    [SerializeField]
    private GameObject DressedButton;

    [SerializeField]
    private GameObject ItemMenu;

    [SerializeField]
    private GameObject ItemMenuButtonBuy;

    [SerializeField]
    private Image ItemIcon;
    [SerializeField]
    private Text ItemName;
    [SerializeField]
    private Text ItemDiscrirtion;
    [SerializeField]
    private Text ItemPrice;
    [SerializeField]
    private Text ItemButton;

    [SerializeField]
    private GameObject storeBackButton;
    [SerializeField]
    private GameObject storeNextButton;

    [SerializeField]
    private Image[] ButtonsPanelsImage;
    [SerializeField]
    private List<WeaponStoreUI> waeponUIInventory;

    [SerializeField]
    private WeaponStorePlayerUI ItemsDressedCentral;
    [SerializeField]
    private WeaponStorePlayerUI ItemsDressedLateral;
    [SerializeField]
    private WeaponStorePlayerUI ItemsDressedExtreme;

    [SerializeField]
    private RectTransform PlayerWeaponsUI;
    [SerializeField]
    private GameObject ItemsDressedCentralPlayer;
    [SerializeField]
    private GameObject ItemsDressedLateralPlayer;
    [SerializeField]
    private GameObject ItemsDressedExtremePlayer;
    [SerializeField]
    private GameObject ItemsDressedSkinPlayer;

    /// <summary>
    /// Selected store tab: 0 lists weapons, 1 bonuses and 2 skins. Any other value is reset to 0 by
    /// UploadInventory.
    /// </summary>
    [SerializeField]
    private int _storePanel;
    /// <summary>
    /// Zero-based page of the store list. Each page shows up to five items, so page 2 starts at
    /// item 10.
    /// </summary>
    [SerializeField]
    private int _storeBlock;

    /// <summary>
    /// Item currently shown in the item menu. BuyRemoveDressedItemButton acts on it after
    /// OpenItemMenuButton has set it.
    /// </summary>
    [SerializeField]
    private GameManager.Item _item;
    #endregion

    /// <summary>
    /// Задать текущий выбранный обьект
    /// </summary>
    public void SetCurrentSelectedGameObject(GameObject obj) { currentSelectedGameObject = obj; }

    /// <summary>
    /// Название пути прохождения уровня
    /// </summary>
    public void LanguagePassedPatch(string _passedPatch)
    {
        // The label is stored first so a later SetChapter call reuses it. The counter is rewritten
        // only while the game is not finished, in the form "<label> 3/10 KM".
        PassedPatch = _passedPatch;

        if (!GameManager.gameManager.data.FinishGame() && LevelText)
        {
            LevelText.text = PassedPatch + " " + GameManager.gameManager.data.activeLevel.ToString() + "/" +
                             GameManager.gameManager.Chapters[GameManager.gameManager.data.activeChapter].MaxLevels.ToString() + " KM";
        }
    }

    void Start()
    {
        Debug.Log("StartInventory");

        // A scene without a pause menu keeps the cursor shown. A scene with one hides the cursor
        // until the pause menu opens.
        if (!PauseMenuObj)
        {
            UIManager.uiManager.CursorVisible = true;
        }
        else
        {
            UIManager.uiManager.CursorVisible = false;
        }

        // Time.timeScale survives scene loads, so a scene loaded from the paused menu (timeScale
        // 0) would stay frozen without this reset.
        Time.timeScale = 1;

        #region Settings
        if (EnableSettings)
        {
            SetSettings();
        }

        if (EnablePlayer)
        {
            SetIconAndNamePlayer();
        }
        #endregion

        #region Levels
        if (EnableLevels)
        {
            // SetChapter is called once directly so the texts are filled at start. After that it
            // runs only when the language changes, and OnDestroy removes the handler.
            SetChapter(LanguageManager.Instance);
            LanguageManager.Instance.OnChangeLanguage += SetChapter;
        }
        #endregion

        #region Inventory
        if (EnableInventory)
        {
            SetInventory();
        }
        #endregion

        // Each slider and its buffer receive the same value, so the first Update finds no
        // difference and writes nothing back. These lines run after SetSettings and overwrite the
        // values it set.
        if (IntensityUI) IntensityUI.value = intensityBuffer = GameManager.gameManager.data.GetIntensity();
        if (FullScreenUI) FullScreenUI.isOn = GameManager.gameManager.data.FullScreen;
        if (GlitchUI) GlitchUI.isOn = GameManager.gameManager.data.EnabledGlitchg;
        if (SoundUI) SoundUI.value = soundBuffer = GameManager.gameManager.data.SoundVolume;
    }

    private void Update()
    {

        // Once the selection is lost, for example after a mouse click on empty space, any arrow or
        // stick input selects the remembered object again so navigation can resume.
        if (Input.GetAxisRaw("Horizontal") != 0 || Input.GetAxisRaw("Vertical") != 0)
        {
            if (!eventSystem.currentSelectedGameObject)
            {
                eventSystem.SetSelectedGameObject(currentSelectedGameObject ? currentSelectedGameObject : StartCurrentSelectedGameObject);
            }
        }

        if (eventSystem.currentSelectedGameObject && currentSelectedGameObject != eventSystem.currentSelectedGameObject)
        {
            currentSelectedGameObject = eventSystem.currentSelectedGameObject;
        }

        // Changes are found by polling against the buffer rather than through slider events. A
        // drag that moves the slider over several frames calls Intensity once per frame in which
        // the value changed.
        if (IntensityUI && intensityBuffer != IntensityUI.value)
        {
            intensityBuffer = IntensityUI.value;
            Intensity(intensityBuffer);
        }

        if (SoundUI && soundBuffer != SoundUI.value)
        {
            soundBuffer = SoundUI.value;
            SoundVolume(soundBuffer);
        }

        //если открыта пауза, завершение уровня, завершение игры то пауза не открыватьcя
        if (PauseMenuObj && !FinishMenuObj.activeSelf && !FinishGameMenuObj.activeSelf && Input.GetButtonDown("Cancel") && !PauseMenuObj.activeSelf)
        {
            // Opening the pause menu freezes gameplay with timeScale 0. PauseButton undoes this by
            // setting timeScale back to 1 and hiding the cursor.
            eventSystem.SetSelectedGameObject(PauseMenuObjButton);
            UIManager.uiManager.MenuOpen(PauseMenuObj);
            UIManager.uiManager.CursorVisible = true;
            Time.timeScale = 0;
        }

        // The score text is rewritten every frame. CountPlayer must be assigned in every scene
        // that uses this component.
        CountPlayer.text = GameManager.gameManager.data.PlayerScore.ToString();
    }

    /// <summary>
    /// Обновить информацию о главах по смене языка языка
    /// </summary>
    /// <param name="lm"></param>
    private void SetChapter(LanguageManager lm)
    {
        // A finished game always shows the last chapter. The number of lit images is limited by
        // the UI array: with activeChapter 2 and five images, images 0 to 2 are lit and
        // LinePoints[2] is turned on, and with chapterIndex 6 all five images are lit.
        int chapterIndex = GameManager.gameManager.data.FinishGame() ? GameManager.gameManager.Chapters.Length - 1 : GameManager.gameManager.data.activeChapter;
        int maximumAvailable = (chapterIndex < Chapters.Length) ? chapterIndex + 1 : Chapters.Length;

        //прорисовка доступных глав
        for (int i = 0; i < maximumAvailable; i++)
        {
            Chapters[i].sprite = ChapterTrue;
        }

        LinePoints[maximumAvailable - 1].SetActive(true);

        // The chapter record is indexed with chapterIndex, not with the clamped count, so its data
        // can belong to a chapter that has no image.
        GameManager.Chapter chapter = GameManager.gameManager.Chapters[chapterIndex];

        #region Level Information
        if (ChapterNameLanguage)
        {
            // The chapter number is shown 1-based. Its name and description come from the
            // localization keys "Chapter N Name" and "Chapter N Discription" with that same
            // number.
            ChapterNameLanguage.text = string.Format("{0} {1} - \"{2}\"",
                                       lm.GetTextValue("Chapter"),
                                       chapterIndex + 1,
                                       lm.GetTextValue("Chapter " + (chapterIndex + 1) + " Name"));
        }

        if (ChapterDiscrirtionLanguage)
        {
            ChapterDiscrirtionLanguage.text = lm.GetTextValue("Chapter " + (chapterIndex + 1) + " Discription");
        }
        #endregion

        #region Map
        if (!GameManager.gameManager.data.FinishGame())
        {
            if (LevelLine)
            {
                // The float cast avoids integer division. With level 3 of 10 the fill is 0.3,
                // while 3 / 10 in integers would give 0.
                LevelLine.fillAmount = (float)GameManager.gameManager.data.activeLevel / chapter.MaxLevels;
            }

            if (LevelText)
            {
                LevelText.text = string.Format("{0} {1}/{2}",
                                 PassedPatch,
                                 GameManager.gameManager.data.activeLevel.ToString(),
                                 chapter.MaxLevels.ToString());
            }
        }
        else
        {
            // In a finished game the progress bar is full and the counter shows
            // MaxLevels/MaxLevels, whatever activeLevel holds.
            if (LevelLine)
            {
                LevelLine.fillAmount = (float)chapter.MaxLevels / chapter.MaxLevels;
            }

            if (LevelText)
            {
                LevelText.text = string.Format("{0} {1}/{2}", PassedPatch,
                                 chapter.MaxLevels.ToString(),
                                 chapter.MaxLevels.ToString());
            }
        }
        #endregion
    }

    #region Player
    /// <summary>
    /// Задать данные пллера имя и текущую иконку
    /// </summary>
    private void SetIconAndNamePlayer()
    {
        if (NamePlayer)
        {
            NamePlayer.text = GameManager.gameManager.data.NamePlayer;
        }
        if (IconPlayer)
        {
            IconPlayer.sprite = GameManager.gameManager.IconPlayer;
        }
        if (LevelPlayer)
        {
            LevelPlayer.text = string.Format("{0}: {1}", LanguageManager.Instance.GetTextValue("Level"), GameManager.gameManager.data.PlayerLevel.ToString());
        }
        if (ExpPlayer)
        {
            // The float cast turns the experience into a fraction of the next threshold. For
            // example, 40 of 100 gives a fill of 0.4.
            ExpPlayer.fillAmount = (float)GameManager.gameManager.data.PlayerExperience / GameManager.gameManager.data.NextPlayerExperience;
        }
    }
    #endregion

    #region Settings
    /// <summary>
    /// Обновить настройки
    /// </summary>
    private void SetSettings()
    {
        if (ScreenResolutionsUI)
        {
            // The options are built in the same order as ScreenResolutions(), so the dropdown
            // index is the same index that ScreenResolution(int) passes to SetScreenResolution.
            // Labels look like "1920x1080".
            Vector2Int[] ScreenResolutions = GameManager.gameManager.data.ScreenResolutions();

            // Clearing the options first keeps repeated calls from adding the list twice.
            ScreenResolutionsUI.ClearOptions();

            List<string> dropdownListOption = new List<string>();
            for (int i = 0; i < ScreenResolutions.Length; i++)
            {
                dropdownListOption.Add(string.Format("{0}x{1}", ScreenResolutions[i].x.ToString(), ScreenResolutions[i].y.ToString()));
            }
            ScreenResolutionsUI.AddOptions(dropdownListOption);
            ScreenResolutionsUI.value = GameManager.gameManager.data.ScreenResolutionIndex();
        }

        if (IntensityUI)
        {
            IntensityUI.value = GameManager.gameManager.data.Intensity;
        }

        if (LanguageUI)
        {
            // This mapping must match Language(int): en is 0, ru is 1 and es is 2. Any other code
            // leaves the dropdown as it was.
            switch (GameManager.gameManager.data.LanguageName)
            {
                case "en": LanguageUI.value = 0; break;
                case "ru": LanguageUI.value = 1; break;
                case "es": LanguageUI.value = 2; break;
            }
        }

        if (FullScreenUI)
        {
            FullScreenUI.isOn = GameManager.gameManager.data.FullScreen;
        }

        if (GlitchUI)
        {
            GlitchUI.isOn = GameManager.gameManager.data.EnabledGlitchg;
        }

        if (SoundUI)
        {
            SoundUI.value = GameManager.gameManager.data.SoundVolume;
        }
    }
    #endregion

    #region Menu
    /// <summary>
    /// Открыть меню завершения уровня
    /// </summary>
    public void OpenFinishMenu()
    {
        // Gameplay keeps running behind the finish menu because timeScale is set to 1, even if it
        // was 0 before. The finish button is selected so a gamepad can use it at once.
        eventSystem.SetSelectedGameObject(FinishMenuObjButton);
        UIManager.uiManager.MenuOpen(FinishMenuObj);
        UIManager.uiManager.CursorVisible = true;
        Time.timeScale = 1;
    }

    /// <summary>
    /// Открыть меню пройденной игры
    /// </summary>
    public void OpenFinishGameMenu()
    {
        // Nothing happens unless the save data reports the game as finished.
        if (GameManager.gameManager.data.FinishGame())
        {
            UIManager.uiManager.MenuOpen(FinishGameMenuObj);
            UIManager.uiManager.CursorVisible = false;
            Time.timeScale = 1;
        }
    }
    #endregion

    /// <summary>
    /// Задать текущий выбранный обьект через EventSystem
    /// </summary>
    public void EventSystemSetSelectedGameObject(GameObject obj) { eventSystem.SetSelectedGameObject(obj); }

    #region GameSattings
    /// <summary>
    /// Задать разрешение экрану
    /// </summary>
    public void ScreenResolution(int index) { GameManager.gameManager.data.SetScreenResolution(index); }

    /// <summary>
    /// Задать интенсивность эффекта
    /// </summary>
    public void Intensity(float index) { GameManager.gameManager.data.SetIntensity(index); }

    /// <summary>
    /// Выбрать язык
    /// </summary>
    /// <param name="index"></param>
    public void Language(int index)
    {
        // Indexes outside 0 to 2 are ignored and leave the language unchanged.
        switch (index)
        {
            case 0: GameManager.gameManager.data.SetLanguage("en"); break;
            case 1: GameManager.gameManager.data.SetLanguage("ru"); break;
            case 2: GameManager.gameManager.data.SetLanguage("es"); break;
        }
    }

    /// <summary>
    /// Перевести игру в полноэкраный регим
    /// </summary>
    public void FullScreen(bool value) { Screen.fullScreen = GameManager.gameManager.data.FullScreen = value; }

    /// <summary>
    ///  Задать размер звука игры
    /// </summary>
    public void SoundVolume(float value)
    {
        GameManager.gameManager.data.SoundVolume = value;
        // AudioListener.volume is global, so this changes every sound in the scene. The value is
        // read back from the data after it is stored there.
        AudioListener.volume = GameManager.gameManager.data.SoundVolume;
    }

    /// <summary>
    /// Вкл/Откл Глитч эффект
    /// </summary>
    public void Glitchg(bool value) { GameManager.gameManager.data.EnabledGlitchg = PixelPerfectCamera.pixelPerfectCamera.EnabedVHSEffect = value; }
    #endregion

    #region Loader
    /// <summary>
    /// Загрузить следующий уровень
    /// </summary>
    public void NextLevelButton()
    {
        // In open-world mode the current scene is reloaded instead of moving forward.
        if (!openworld)
        {
            int i = GameManager.gameManager.data.activeChapter;
            if (i < GameManager.gameManager.Chapters.Length)
            {
                // Level 0 of a chapter loads the chapter's ScreencaverName scene, and any later
                // level loads its ScaneName scene.
                if (GameManager.gameManager.data.activeLevel == 0)
                {
                    GameManager.LoadScane(GameManager.gameManager.Chapters[i].ScreencaverName);
                }
                else
                {
                    GameManager.LoadScane(GameManager.gameManager.Chapters[i].ScaneName);
                }
            }
            else
            {
                // An activeChapter at or past the chapter count loads the last chapter's main
                // scene.
                GameManager.LoadScane(GameManager.gameManager.Chapters[GameManager.gameManager.Chapters.Length - 1].ScaneName);
            }
        }
        else
        {
            RealoadButton();
        }
    }

    /// <summary>
    /// Загрузить сцену
    /// </summary>
    public void ScaneButton(string nameScane) { GameManager.LoadScane(nameScane); }

    /// <summary>
    /// Продолжить игру, по паузе меню
    /// </summary>
    public void PauseButton()
    {
        // Closing the pause menu resumes time and hides the cursor again. Nothing happens in
        // scenes without a pause menu.
        if (PauseMenuObj)
        {
            UIManager.uiManager.MenuClose(PauseMenuObj);
            UIManager.uiManager.CursorVisible = false;
            Time.timeScale = 1;
        }
    }

    public void FinishButton()
    {
        if (FinishMenuObj)
        {
            UIManager.uiManager.MenuClose(FinishMenuObj);
            UIManager.uiManager.CursorVisible = false;
            Time.timeScale = 1;
        }
    }
    #endregion

    #region Inventory
    public void StorePanelButton(int index)
    {
        // The highlight moves from the old tab to the new one. The index must be valid for
        // ButtonsPanelsImage, and the list restarts at its first page.
        ButtonsPanelsImage[_storePanel].enabled = false;
        _storePanel = index;
        ButtonsPanelsImage[_storePanel].enabled = true;
        _storeBlock = 0;
        UploadInventory();
    }

    public void StoreBackButton()
    {
        // Paging back stops at page 0.
        _storeBlock--;
        if (_storeBlock < 0)
        {
            _storeBlock = 0;
        }
        UploadInventory();
    }

    public void StoreNextButton()
    {
        // No upper bound is checked here. UploadInventory steps the page back by one when it
        // starts past the end of the list.
        _storeBlock++;
        UploadInventory();
    }

    public void SetInventory()
    {
        Debug.Log("SetInventory");
        UploadInventory();
        // Whenever the item data fires uploadedItems, the whole inventory is redrawn. OnDestroy
        // removes this handler when EnableInventory is set.
        GameManager.gameManager.data.uploadedItems += UploadInventory;
    }

    /// <summary>
    /// загрузить инвентарь
    /// </summary>
    public void UploadInventory()
    {
        /// Загружаем выбранную экипировку
        //Центральное обвесы
        GameManager.Item dressedItem = GameManager.gameManager.data.GetItemsDressedCentral();

        // Each slot's old preview object is destroyed before a new one is made, so at most one
        // preview per slot stays under PlayerWeaponsUI. An empty slot leaves no preview.
        if (ItemsDressedCentralPlayer)
        {
            Destroy(ItemsDressedCentralPlayer);
        }

        if (dressedItem != null)
        {
            // The preview is placed under PlayerWeaponsUI, at its position.
            ItemsDressedCentralPlayer = Instantiate(dressedItem.UI, PlayerWeaponsUI.position, PlayerWeaponsUI.localRotation, PlayerWeaponsUI);
        }

        // SetData receives null for an empty slot, and the slot then shows its empty icon.
        ItemsDressedCentral.SetData(dressedItem);

        //латеральное обвесы
        dressedItem = GameManager.gameManager.data.GetItemsDressedLateral();

        if (ItemsDressedLateralPlayer)
        {
            Destroy(ItemsDressedLateralPlayer);
        }

        if (dressedItem != null)
        {
            ItemsDressedLateralPlayer = Instantiate(dressedItem.UI, PlayerWeaponsUI.position, PlayerWeaponsUI.localRotation, PlayerWeaponsUI);
        }

        ItemsDressedLateral.SetData(dressedItem);

        //Экстремальное обвесы
        dressedItem = GameManager.gameManager.data.GetItemsDressedExtreme();

        if (ItemsDressedExtremePlayer)
        {
            Destroy(ItemsDressedExtremePlayer);
        }

        if (dressedItem != null)
        {
            ItemsDressedExtremePlayer = Instantiate(dressedItem.UI, PlayerWeaponsUI.position, PlayerWeaponsUI.localRotation, PlayerWeaponsUI);
        }

        ItemsDressedExtreme.SetData(dressedItem);

        //Сикны для корабля
        dressedItem = GameManager.gameManager.data.GetItemsDressedSkin();

        if (ItemsDressedSkinPlayer)
        {
            Destroy(ItemsDressedSkinPlayer);
        }

        if (dressedItem != null)
        {
            // The skin slot gets a preview only. Unlike the other three slots, it has no
            // WeaponStorePlayerUI to update.
            ItemsDressedSkinPlayer = Instantiate(dressedItem.UI, PlayerWeaponsUI.position, PlayerWeaponsUI.localRotation, PlayerWeaponsUI);
        }

        /// обновить магазин
        List<GameManager.Item> Items;

        switch (_storePanel)
        {
            case 0: Items = GameManager.gameManager.data.GetItemsStoreWeapons(); break;
            case 1: Items = GameManager.gameManager.data.GetItemsStoreBonuses(); break;
            case 2: Items = GameManager.gameManager.data.GetItemsStoreSkins(); break;
            default:
                _storePanel = 0;
                Items = GameManager.gameManager.data.GetItemsStoreWeapons(); break;
        }

        // A page that starts at or past the end is moved back by one. With 12 items, page 3 starts
        // at 15, so it becomes page 2.
        if (_storeBlock * 5 >= Items.Count)
        {
            _storeBlock--;
        }

        int activeCount = 0;

        //если массив нешей не пустй
        if (Items.Count > 0)
        {
            // A full page shows five slots, and the last page shows the remainder. With 12 items
            // on page 2, 15 > 12, so 12 % 5 = 2 slots show items 10 and 11.
            activeCount = ((_storeBlock * 5) + 5) <= Items.Count ? 5 : Items.Count % 5;

            for (int i = 0; i < activeCount; i++)
            {
                // count is the item's index in the full list. It is passed along with the slot
                // index i, and waeponUIInventory needs at least five entries.
                int count = i + _storeBlock * 5;
                waeponUIInventory[i].gameObject.SetActive(true);
                waeponUIInventory[i].SetData(Items[count], count, i);
            }
        }

        // Slots with nothing to show are hidden, including all of them when the list is empty.
        for (int i = activeCount; i < waeponUIInventory.Count; i++)
        {
            waeponUIInventory[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Открыть меню с данными предмета
    /// </summary>
    public void OpenItemMenuButton(GameManager.Item Item)
    {
        // The item is stored even when it is null, so a later BuyRemoveDressedItemButton call
        // returns early instead of acting on the previous item.
        _item = Item;

        if (_item == null) { return; }

        switch (_item.Storage)
        {
            case GameManager.Item.TypePurchase.Dressed:
                ItemButton.text = LanguageManager.Instance.GetTextValue("Remove");

                switch (_item.Type)
                {
                    case GameManager.Item.TypeItem.Central:
                        // If the data shows nothing worn in this slot, the item's Dressed state is
                        // corrected to NotDressed. A data-update notice is then sent and the
                        // method returns without opening the menu.
                        if (GameManager.gameManager.data.GetItemsDressedCentral() == null)
                        {
                            _item.Storage = GameManager.Item.TypePurchase.NotDressed;
                            GameManager.gameManager.data.DataUploadedInvoke();
                            return;
                        }
                        // For owned items, ItemPrice shows the item's category label rather than a
                        // price.
                        ItemPrice.text = LanguageManager.Instance.GetTextValue("The central weapon");
                        break;
                    case GameManager.Item.TypeItem.Lateral:
                        if (GameManager.gameManager.data.GetItemsDressedLateral() == null)
                        {
                            _item.Storage = GameManager.Item.TypePurchase.NotDressed;
                            GameManager.gameManager.data.DataUploadedInvoke();
                            return;
                        }
                        ItemPrice.text = LanguageManager.Instance.GetTextValue("The main weapon");
                        break;
                    case GameManager.Item.TypeItem.Extreme:
                        if (GameManager.gameManager.data.GetItemsDressedExtreme() == null)
                        {
                            _item.Storage = GameManager.Item.TypePurchase.NotDressed;
                            GameManager.gameManager.data.DataUploadedInvoke();
                            return;
                        }
                        ItemPrice.text = LanguageManager.Instance.GetTextValue("Additional weapons");
                        break;
                    case GameManager.Item.TypeItem.Passive:
                        ItemPrice.text = LanguageManager.Instance.GetTextValue("Bonus");
                        break;
                    case GameManager.Item.TypeItem.External:
                        ItemPrice.text = LanguageManager.Instance.GetTextValue("Drone");
                        break;
                    case GameManager.Item.TypeItem.Skin:
                        ItemPrice.text = LanguageManager.Instance.GetTextValue("Skin");
                        break;
                }

                break;
            case GameManager.Item.TypePurchase.NotDressed:
                switch (_item.Type)
                {
                    case GameManager.Item.TypeItem.Central:
                        ItemPrice.text = LanguageManager.Instance.GetTextValue("The central weapon");
                        // "Replace" is shown when the slot already holds an item, and "Dress up"
                        // when it is empty. Passive, External and Skin items always show "Dress
                        // up".
                        ItemButton.text = GameManager.gameManager.data.GetItemsDressedCentral() != null ? LanguageManager.Instance.GetTextValue("Replace") : LanguageManager.Instance.GetTextValue("Dress up");
                        break;
                    case GameManager.Item.TypeItem.Lateral:
                        ItemPrice.text = LanguageManager.Instance.GetTextValue("The main weapon");
                        ItemButton.text = GameManager.gameManager.data.GetItemsDressedLateral() != null ? LanguageManager.Instance.GetTextValue("Replace") : LanguageManager.Instance.GetTextValue("Dress up");
                        break;
                    case GameManager.Item.TypeItem.Extreme:
                        ItemPrice.text = LanguageManager.Instance.GetTextValue("Additional weapons");
                        ItemButton.text = GameManager.gameManager.data.GetItemsDressedExtreme() != null ? LanguageManager.Instance.GetTextValue("Replace") : LanguageManager.Instance.GetTextValue("Dress up");
                        break;
                    case GameManager.Item.TypeItem.Passive:
                        ItemPrice.text = LanguageManager.Instance.GetTextValue("Bonus");
                        ItemButton.text = LanguageManager.Instance.GetTextValue("Dress up");
                        break;
                    case GameManager.Item.TypeItem.External:
                        ItemPrice.text = LanguageManager.Instance.GetTextValue("Drone");
                        ItemButton.text = LanguageManager.Instance.GetTextValue("Dress up");
                        break;
                    case GameManager.Item.TypeItem.Skin:
                        ItemPrice.text = LanguageManager.Instance.GetTextValue("Skin");
                        ItemButton.text = LanguageManager.Instance.GetTextValue("Dress up");
                        break;
                }
                break;
            case GameManager.Item.TypePurchase.NotPurchased:
                // Rich text shows the price in white. For example, a price of 150 gives "Price:"
                // and then "150$" on the next line.
                ItemPrice.text = LanguageManager.Instance.GetTextValue("Price") + ":\n<color=white>" + _item.Price.ToString() + "$</color>";
                ItemButton.text = LanguageManager.Instance.GetTextValue("Buy");
                break;
        }

        ItemIcon.sprite = _item.Sprite;
        ItemName.text = LanguageManager.Instance.GetTextValue(_item.Name);
        ItemDiscrirtion.text = LanguageManager.Instance.GetTextValue(_item.Discription);

        UIManager.uiManager.MenuOpen(ItemMenu);
        // The action button is selected so keyboard or gamepad input reaches it as soon as the
        // menu opens.
        eventSystem.SetSelectedGameObject(ItemMenuButtonBuy);
    }

    /// <summary>
    /// Купить/надеть/снять предмет
    /// </summary>
    public void BuyRemoveDressedItemButton()
    {
        if (_item == null) { return; }

        switch (_item.Storage)
        {
            case GameManager.Item.TypePurchase.Dressed:
                // The button's action depends on the item's current Storage state: a worn item is
                // removed, an owned one is put on, and an unowned one is bought.
                GameManager.gameManager.data.RemovePlayerInventory(_item);
                break;
            case GameManager.Item.TypePurchase.NotDressed:

                if (GameManager.gameManager.data.DressedPlayerInventory(_item))
                {
                    MenuOpen(Dressed);
                    eventSystem.SetSelectedGameObject(DressedButton);
                }
                break;
            case GameManager.Item.TypePurchase.NotPurchased:
                // A successful purchase shows the Buy popup and puts the item on right away. A
                // failed purchase shows the NoMoney popup instead.
                if (GameManager.gameManager.data.BuyItem(_item))
                {
                    MenuOpen(Buy);
                    GameManager.gameManager.data.DressedPlayerInventory(_item);
                    eventSystem.SetSelectedGameObject(BuyButton);
                }
                else
                {
                    MenuOpen(NoMoney);
                    eventSystem.SetSelectedGameObject(NoMoneyButton);
                }
                break;
        }

        // The item menu is closed after every action, whether it succeeded or failed.
        UIManager.uiManager.MenuClose(ItemMenu);
    }
    #endregion

    #region Loader
    /// <summary>
    /// Сигнал загрузить игру из меню
    /// </summary>
    public void Play()
    {
        // This works like NextLevelButton but decides by the finished state: a finished game loads
        // the last chapter's main scene, and otherwise level 0 loads the chapter's ScreencaverName
        // scene.
        if (!GameManager.gameManager.data.FinishGame())
        {
            GameManager.Chapter chapter = GameManager.gameManager.Chapters[GameManager.gameManager.data.activeChapter];

            if (GameManager.gameManager.data.activeLevel == 0)
            {
                GameManager.LoadScane(chapter.ScreencaverName);
            }
            else
            {
                GameManager.LoadScane(chapter.ScaneName);
            }
        }
        else
        {
            GameManager.Chapter chapter = GameManager.gameManager.Chapters[GameManager.gameManager.Chapters.Length - 1];
            GameManager.LoadScane(chapter.ScaneName);
        }
    }

    public void RealoadButton()
    {
        GameManager.ReloadScane();
    }

    public void ExitButton()
    {
        GameManager.Quit();
    }
    #endregion

    #region Menu
    /// <summary>
    /// Открыть меню
    /// </summary>
    public void MenuOpen(GameObject obj) { UIManager.uiManager.MenuOpen(obj); }

    /// <summary>
    /// Закрыть меню
    /// </summary>
    public void MenuClose(GameObject obj) { UIManager.uiManager.MenuClose(obj); }
    #endregion

    void OnDestroy()
    {
        // Each handler added in Start is removed under the same flag, so the singletons hold no
        // handler that points to this destroyed component.
        if (EnableLevels)
        {
            LanguageManager.Instance.OnChangeLanguage -= SetChapter;
        }

        if (EnableInventory)
        {
            GameManager.gameManager.data.uploadedItems -= UploadInventory;
        }
    }
}
