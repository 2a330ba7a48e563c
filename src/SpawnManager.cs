/*
 * Runs a level's spawning as a scene singleton. Start reads the active level from GameManager
 * data. Update then spawns bonuses, garbage and enemies along a strip around this object while the
 * shared typing and finish flags allow it. In wave mode the nested LevelSettings hands out one
 * WaveSettings at a time. NextWave types an announcement, spawns any boss and clears typing, and
 * Update starts it again once the wave's quota is spawned and the Enemy list is empty. Destroyed
 * enemies feed a decaying kill counter that seriesKills turns into streak sprites, and a result
 * chosen in Update goes through Finish to the typed-out StatsText summary.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SpawnManager : MonoBehaviour
{
    /// <summary>
    /// UnityEvent with two int arguments: the active level index and a second value, which is 0 at
    /// start, the 1-based wave number on each new wave, and -1 on victory.
    /// </summary>
    [System.Serializable]
    class EventLevel : UnityEvent<int, int> { }
    [SerializeField]
    [Header("EventSystem")]
    UIMenu uIMenu;
    [SerializeField]
    [Header("Dialogs")]
    Dialogs dialogs;
    [SerializeField]
    [Header("Территоия спавна")]
    float spawnMapX;
    /// <summary>
    /// These four strings are localization keys passed to LanguageManager.GetTextValue in NextWave;
    /// for a normal wave the wave number is prefixed to the looked-up text.
    /// </summary>
    [SerializeField]
    string keyTextWave = "wave is approaching!";
    [SerializeField]
    string keyTextBoss = "The boss is coming!";
    [SerializeField]
    string keyOpenWorld = "There are no winners! Only the survivors...";
    [SerializeField]
    string keyTextEndWave = "The Last Wave!";
    [SerializeField]
    [Header("UI")]
    Text UITextMassager;
    [SerializeField]
    Text UIText;
    [SerializeField]
    Text UIStats;
    [SerializeField]
    Text UIFinishText;
    [SerializeField]
    Image UIFinishImage;
    [SerializeField]
    Sprite Defeat;
    [SerializeField]
    Sprite Victory;
    /// <summary>
    /// UIExp shows the experience fill after the level and UIExpLast the fill before it; Finish
    /// sets both together.
    /// </summary>
    [SerializeField]
    Image UIExp;
    [SerializeField]
    Image UIExpLast;
    [SerializeField]
    Text UIExpText;
    [SerializeField]
    [Header("AudioMassager")]
    AudioSource audioSourceMassager;
    [SerializeField]
    [Header("AudioMassager2")]
    AudioSource audioSourceMassager2;
    [SerializeField]
    [Header("ClipEnemy")]
    AudioClip audioClipEnemy;
    [SerializeField]
    [Header("ClipVictory")]
    AudioClip audioClipVictory;
    [SerializeField]
    [Header("ClipDefeat")]
    AudioClip audioClipDefeat;


    #region Level
    [Header("ОТКРЫТЫЙ МИР")]
    [SerializeField]
    [Header("OpenWorld")]
    bool OpenWorld;
    [SerializeField]
    [Header("Настройка OpenWorld")]
    LevelSettingsOpenWorld levelOpenWorldSetting;
    [Header("ПРОХОЖДЕНИЕ")]
    [SerializeField]
    EventLevel StartLevel;
    [Header("ПРОХОЖДЕНИЕ")]
    [SerializeField]
    EventLevel NextLevel;
    [Header("ПРОХОЖДЕНИЕ")]
    [SerializeField]
    EventLevel FiishLevel;
    [SerializeField]
    [Header("Настройки уровней")]
    LevelSettings[] levelSettings;
    [SerializeField]
    [Header("Активный уровней")]
    int levelActive;
    /// <summary>
    /// The entry chosen in Start; in open-world mode it stays unassigned and only the open-world
    /// branches run.
    /// </summary>
    LevelSettings _levelSettings;
    #endregion
    /// <summary>
    /// Set by the first Awake, so other scripts can reach the live manager through this property.
    /// </summary>
    public static SpawnManager spawnManager
    {
        get;
        private set;
    }
    /// <summary>
    /// Enemies spawned by this manager. An entry becomes null when its object is destroyed; Update
    /// removes it and counts a kill. The list's count limits further spawning.
    /// </summary>
    [SerializeField]
    public List<GameObject> Enemy;

    [Header("ФРАЗЫ")]
    [SerializeField]
    [Header("Коолличество убийств")]
    int numberKills;
    [SerializeField]
    [Header("Пауза между фразами")]
    float Cooldown;
    /// <summary>
    /// Time since the last streak sprite. seriesKills acts only once this reaches Cooldown and sets
    /// it back to 0 when it shows a new sprite.
    /// </summary>
    float cooldown;
    [SerializeField]
    [Header("Врмея сброса 1 убийства")]
    float ResetTime = 0.5f;
    float resetTime;

    [SerializeField]
    [Header("Уровень серий")]
    int _levelSeriesKills = 0;
    /// <summary>
    /// Negative values are ignored, so a decrement at 0 leaves it at 0. Any accepted write restarts
    /// the decay timer, so a newly reached level lasts the full CooldownLevelSeriesKills.
    /// </summary>
    int levelSeriesKills
    {
        get
        {
            return _levelSeriesKills;
        }
        set
        {
            if (value >= 0)
            {
                _levelSeriesKills = value;
                cooldownLevelSeriesKills = 0;
            }
        }
    }
    [SerializeField]
    [Header("Врмея сброса 1 фразы")]
    float CooldownLevelSeriesKills = 2f;
    float cooldownLevelSeriesKills;
    [SerializeField]
    Image imageText;
    [SerializeField]
    Sprite[] spritesText = new Sprite[5];
    [SerializeField]
    Animator imageAnimator;

    /// <summary>
    /// Set once a result is chosen. It stops spawning in Update, ends the seriesKills loop, and
    /// gates Finish, Reload and Next.
    /// </summary>
    bool finish;
    /// <summary>
    /// Starts true so Update spawns nothing before the first NextWave, launched from Start,
    /// finishes its announcement.
    /// </summary>
    bool typing = true;
    bool _pause;
    /// <summary>
    /// Snapshot taken in Start; Finish compares the live data against it to show this level's
    /// kills, damage, time and experience change.
    /// </summary>
    GameManager.Data startdata;

    /// <summary>
    /// Cached waits shared by the coroutines: 0.04 s per typed character or counter step, 1 s
    /// between streak checks, and 2 s to hold an announcement.
    /// </summary>
    WaitForSeconds WFS = new WaitForSeconds(0.04f);
    WaitForSeconds WFS1 = new WaitForSeconds(1f);
    WaitForSeconds WFSPause = new WaitForSeconds(2f);
    /// <summary>
    /// Returns null when the list is empty; the returned entry may already be destroyed if Update
    /// has not yet removed it.
    /// </summary>
    public GameObject GetRandomEnemy()
    {
        if (Enemy.Count > 0)
        {
            return Enemy[Random.Range(0, Enemy.Count)];
        }
        return null;
    }
    /// <summary>
    /// Difficulty factor. In open world it is the Gain counter, raised once per boss. Otherwise it
    /// is the current wave number plus the level index; for example, level index 2 during the third
    /// wave (numberWave 3) gives 5.
    /// </summary>
    public float Gain()
    {
        return OpenWorld ? levelOpenWorldSetting.Gain : _levelSettings.GetNumberWave() + levelActive;
    }
    public void Pause(bool pause)
    {
        _pause = pause;
    }
    #region mono
    /// <summary>
    /// Keeps the first instance as the singleton; a later instance destroys only this component and
    /// leaves its GameObject in place.
    /// </summary>
    void Awake()
    {
        if (!spawnManager)
        {
            spawnManager = this;
        }
        else
        {
            Destroy(this);
        }
    }
    void Start()
    {
        // The clone is taken before anything in this level changes the data, so later differences
        // belong to this level alone.
        startdata = GameManager.gameManager.data.Clone();
        if (GameManager.gameManager.data.FinishGame() == false)
        {
            levelActive = GameManager.gameManager.data.activeLevel;
        }
        else
        {
            // After the game is finished, the level index becomes the final chapter's MaxLevels
            // minus one, which is its last zero-based level.
            levelActive = GameManager.gameManager.Chapters[GameManager.gameManager.Chapters.Length - 1].MaxLevels - 1;
        }
        // Open-world mode skips levelSettings entirely and tells the menu which mode is running.
        if (OpenWorld == false)
        {
            _levelSettings = levelSettings[levelActive];
        }
        else
        {
            uIMenu.openworld = true;
        }

        // A full cooldown at start lets the first streak sprite show without waiting.
        cooldown = Cooldown;
        StartCoroutine(seriesKills());

        typing = true;
        StartCoroutine(NextWave());

        // Raised with wave 0 because the first NextWave has not yet advanced the wave counter.
        if (StartLevel != null) StartLevel.Invoke(levelActive, 0);
    }

    void Update()
    {
        // typing stays true while an announcement or the result screen is running, and spawning
        // waits until it clears. finish stops all spawning once a result has been chosen.
        if (typing == false && finish == false)
        {
            // When no players remain, the level ends as a defeat in either mode.
            if (Player.GetPlayers().Count > 0)
            {
                if (OpenWorld == false)
                {
                    // The bonus and garbage timers advance every frame of play, even after the
                    // wave's quota has been spawned.
                    GameObject g = _levelSettings.SpawnBonus();
                    if (g) Instantiate(g, randomPos(), transform.rotation);
                    g = _levelSettings.SpawnGarbage();
                    if (g) Instantiate(g, randomPos(), transform.rotation);
                    // Stop turns true once the current wave has spawned its quota. Until then,
                    // enemies come on the wave's timer while the live count is under the level's
                    // cap.
                    if (_levelSettings.Stop() == false)
                    {
                        if (Enemy.Count < _levelSettings.GetMaxEnemys())
                        {
                            g = _levelSettings.SpawnEnemy();
                            if (g) Enemy.Add(Instantiate(g, randomPos(), transform.rotation));
                        }
                    }
                    else
                    {
                        // The wave ends only when its quota is spawned and every tracked enemy is
                        // gone. It then either starts the next wave or, after the last wave, wins
                        // the level.
                        if (Enemy.Count == 0)
                        {
                            if (_levelSettings.Finish() == false)
                            {
                                // NextWave sets typing to true on its first line, so this branch
                                // stops Update until the announcement ends. That keeps the
                                // coroutine from being started twice.
                                StartCoroutine(NextWave());
                            }
                            else
                            {
                                // finish must be set before Finish is called, because Finish does
                                // nothing unless the flag is true.
                                finish = true;
                                Finish(true);
                            }
                        }
                    }
                }
                else
                {
                    // Open world ends only by defeat. All four spawn timers advance only while
                    // fewer than 20 enemies are tracked, and each boss raises Gain by one.
                    if (Enemy.Count < 20)
                    {
                        GameObject g = levelOpenWorldSetting.SpawnBonus();
                        if (g) Instantiate(g, randomPos(), transform.rotation);
                        g = levelOpenWorldSetting.SpawnGarbage();
                        if (g) Instantiate(g, randomPos(), transform.rotation);
                        g = levelOpenWorldSetting.SpawnEnemy();
                        if (g) Enemy.Add(Instantiate(g, randomPos(), transform.rotation));
                        g = levelOpenWorldSetting.SpawnBoss();
                        if (g)
                        {
                            Enemy.Add(Instantiate(g, randomPos(), transform.rotation));
                            levelOpenWorldSetting.Gain++;
                        }
                    }
                }
            }
            else
            {
                finish = true;
                Finish(false);
            }
        }
        // Destroyed Unity objects compare equal to null, which is how a kill is detected here
        // without any callback from the enemy.
        for (int i = 0; i < Enemy.Count; i++)
        {
            if (Enemy[i] == null)
            {
                Enemy.RemoveAt(i);
                numberKills++;
            }
        }
        // Decay: while any recent kills remain, one is forgotten every ResetTime seconds.
        if (numberKills > 0)
        {
            if (resetTime < ResetTime)
            {
                resetTime += Time.deltaTime;
            }
            else
            {
                resetTime = 0;
                numberKills--;
            }
        }

        // The cooldown climbs until it reaches Cooldown and then holds there until seriesKills
        // resets it.
        if (cooldown < Cooldown)
        {
            cooldown += Time.deltaTime;
        }
        // Every CooldownLevelSeriesKills seconds the streak level drops by one, which makes room
        // for a lower streak to be announced again later.
        if (cooldownLevelSeriesKills < CooldownLevelSeriesKills)
        {
            cooldownLevelSeriesKills += Time.deltaTime;
        }
        else
        {
            levelSeriesKills--;
            cooldownLevelSeriesKills = 0;
        }
    }
    #endregion
    /// <summary>
    /// Builds the result screen. On victory it raises FiishLevel and advances the saved level
    /// through NextLevel, then sets the experience bars and level label and starts StatsText.
    /// Callers must set finish first.
    /// </summary>
    void Finish(bool victory)
    {
        if (finish == true)
        {

            if (victory == true)
            {
                if (FiishLevel != null) FiishLevel.Invoke(levelActive, -1);
                GameManager.gameManager.data.NextLevel();
            }
            GameManager.Data data = GameManager.gameManager.data;
            UIExpText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Level") + ":" + data.PlayerLevel;
            // Example: starting at 30 of 100 and ending at 60 of 100 gives UIExpLast 0.3 and UIExp
            // 0.6. If experience is not above the starting value, the before bar is left empty.
            if (startdata.PlayerExperience < data.PlayerExperience)
            {
                UIExpLast.fillAmount = (float)startdata.PlayerExperience / startdata.NextPlayerExperience;
            }
            else
            {
                UIExpLast.fillAmount = 0;
            }
            UIExp.fillAmount = (float)data.PlayerExperience / data.NextPlayerExperience;
            // Until the game is finished, the stats are this level's differences from startdata;
            // after that, whole-game totals are shown. The check runs after NextLevel has been
            // applied on victory.
            if (!GameManager.gameManager.data.FinishGame())
            {
                StartCoroutine(StatsText(victory, data.NumberOfKills - startdata.NumberOfKills, data.NumberOfDamage - startdata.NumberOfDamage, data.GameTime - startdata.GameTime));
            }
            else
            {
                StartCoroutine(StatsText(victory, data.NumberOfKills, data.NumberOfDamage, data.GameTime));
            }
        }
    }
    /// <summary>
    /// Reload and Next ignore presses until a result exists.
    /// </summary>
    public void Reload()
    {
        if (finish == true)
        {
            GameManager.ReloadScane();
        }
    }
    public void Next()
    {
        if (finish == true)
        {
            GameManager.LoadScane("MainMenu");
        }
    }
    Vector2 randomPos()
    {
        return new Vector2(transform.position.x + Random.Range(-spawnMapX, spawnMapX), transform.position.y);
    }

    /// <summary>
    /// Once a second, while no sprite is cooling down, compares the decaying kill count with the
    /// streak level and jumps straight to the highest level the count reaches. The loop runs until
    /// finish is set.
    /// </summary>
    IEnumerator seriesKills()
    {
        while (finish == false)
        {
            if (cooldown >= Cooldown)
            {
                // From level 0, more than 3 kills gives level 1, 5 or more gives level 2, 8 or
                // more gives level 3, 12 or more gives level 4, and 15 or more gives level 5; 9
                // kills goes straight to level 3. From a higher level, the count must exceed that
                // level's bound (5, 8, 12, 15). Level 5 has no case and only decays.
                switch (levelSeriesKills)
                {
                    case 0:
                        if (numberKills > 3)
                        {
                            if (numberKills < 5)
                            {
                                imageText.sprite = spritesText[0];
                                levelSeriesKills = 1;
                                cooldown = 0;
                            }
                            else if (numberKills < 8)
                            {
                                imageText.sprite = spritesText[1];
                                levelSeriesKills = 2;
                                cooldown = 0;
                            }
                            else if (numberKills < 12)
                            {
                                imageText.sprite = spritesText[2];
                                levelSeriesKills = 3;
                                cooldown = 0;
                            }
                            else if (numberKills < 15)
                            {
                                imageText.sprite = spritesText[3];
                                levelSeriesKills = 4;
                                cooldown = 0;
                            }
                            else
                            {
                                imageText.sprite = spritesText[4];
                                levelSeriesKills = 5;
                                cooldown = 0;
                            }
                            // The trigger fires once per level change, after the new sprite is in
                            // place.
                            imageAnimator.SetTrigger("Start");
                        }
                        break;
                    case 1:
                        if (numberKills > 5)
                        {
                            if (numberKills < 8)
                            {
                                imageText.sprite = spritesText[1];
                                levelSeriesKills = 2;
                                cooldown = 0;
                            }
                            else if (numberKills < 12)
                            {
                                imageText.sprite = spritesText[2];
                                levelSeriesKills = 3;
                                cooldown = 0;
                            }
                            else if (numberKills < 15)
                            {
                                imageText.sprite = spritesText[3];
                                levelSeriesKills = 4;
                                cooldown = 0;
                            }
                            else
                            {
                                imageText.sprite = spritesText[4];
                                levelSeriesKills = 5;
                                cooldown = 0;
                            }
                            imageAnimator.SetTrigger("Start");
                        }
                        break;
                    case 2:
                        if (numberKills > 8)
                        {
                            if (numberKills < 12)
                            {
                                imageText.sprite = spritesText[2];
                                levelSeriesKills = 3;
                                cooldown = 0;
                            }
                            else if (numberKills < 15)
                            {
                                imageText.sprite = spritesText[3];
                                levelSeriesKills = 4;
                                cooldown = 0;
                            }
                            else
                            {
                                imageText.sprite = spritesText[4];
                                levelSeriesKills = 5;
                                cooldown = 0;
                            }
                            imageAnimator.SetTrigger("Start");
                        }
                        break;
                    case 3:
                        if (numberKills > 12)
                        {
                            if (numberKills < 15)
                            {
                                imageText.sprite = spritesText[3];
                                levelSeriesKills = 4;
                                cooldown = 0;
                            }
                            else
                            {
                                imageText.sprite = spritesText[4];
                                levelSeriesKills = 5;
                                cooldown = 0;
                            }
                            imageAnimator.SetTrigger("Start");
                        }
                        break;
                    case 4:
                        if (numberKills > 15)
                        {
                            imageText.sprite = spritesText[4];
                            levelSeriesKills = 5;
                            cooldown = 0;
                            imageAnimator.SetTrigger("Start");
                        }
                        break;
                }
            }
            yield return WFS1;
        }
    }
    /// <summary>
    /// Shows the result: it waits for dialogs, opens the matching menu with its clip, then types
    /// each localized label and counts its value up. typing is cleared at the end. After the final
    /// victory of the game, it waits for any key before loading MainMenu.
    /// </summary>
    IEnumerator StatsText(bool victory, int _numberOfKills, int _numberOfDamage, float _gameTime)
    {
        // Setting typing to true here keeps Update from spawning while the result is being
        // animated.
        typing = true;
        yield return WFS;
        if (dialogs != null)
        {
            yield return new WaitWhile(() => dialogs.DialogActive());
        }
        bool finishgame = GameManager.gameManager.data.FinishGame();

        if (victory == true)
        {
            if (!finishgame)
            {
                Debug.Log("Victory");
                UIFinishImage.sprite = Victory;
                audioSourceMassager2.clip = audioClipVictory;
                UIFinishText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("VictoryText");
                uIMenu.OpenFinishMenu();
            }
            else
            {
                uIMenu.OpenFinishGameMenu();
            }
        }
        else
        {
            Debug.Log("Defeat");
            UIFinishImage.sprite = Defeat;
            UIFinishText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("DefeatText");
            audioSourceMassager2.clip = audioClipDefeat;
            uIMenu.OpenFinishMenu();
        }

        audioSourceMassager2.Play();

        // The step is a twentieth of the total in integer division, but at least 1. Example: 130
        // kills gives a step of 6, showing 0, 6 and so on up to 126, the last multiple not above
        // 130.
        float step = Mathf.RoundToInt(_numberOfKills / 20);
        if (step < 1)
        {
            step = 1;
        }
        audioSourceMassager.Play();
        string label = SmartLocalization.LanguageManager.Instance.GetTextValue("Kills");
        string typed = string.Empty;
        // The label appears one character per 0.04 s. The color tags and the colon are rebuilt
        // around the partial label each time, so the rich-text markup stays complete.
        for (int i = 0; i < label.Length; i++)
        {
            typed += label[i];
            UIStats.text = string.Format("{0}{1}{2}{3}", "<color=#E7894EFF>", typed, ":", "</color>");
            yield return WFS;
        }
        // The typed label becomes the fixed prefix for the number counting up after it.
        string text = UIStats.text;

        for (float i = 0; i <= _numberOfKills; i += step)
        {
            UIStats.text = text + i;
            yield return WFS;
        }
        UIStats.text += "  |  ";
        text = UIStats.text;
        yield return WFS;

        label = SmartLocalization.LanguageManager.Instance.GetTextValue("Damage");
        typed = string.Empty;
        for (int i = 0; i < label.Length; i++)
        {
            typed += label[i];
            UIStats.text = text + string.Format("{0}{1}{2}{3}", "<color=#E7894EFF>", typed, ":", "</color>");
            yield return WFS;
        }
        text = UIStats.text;
        step = Mathf.RoundToInt(_numberOfDamage / 20);
        if (step < 1)
        {
            step = 1;
        }
        for (float i = 0; i <= _numberOfDamage; i += step)
        {
            UIStats.text = text + i;
            yield return WFS;
        }
        UIStats.text += "  |  ";
        text = UIStats.text;
        yield return WFS;
        label = SmartLocalization.LanguageManager.Instance.GetTextValue("Time");
        typed = string.Empty;
        for (int i = 0; i < label.Length; i++)
        {
            typed += label[i];
            UIStats.text = text + string.Format("{0}{1}{2}{3}", "<color=#E7894EFF>", typed, ":", "</color>");
            yield return WFS;
        }
        text = UIStats.text;
        // Time uses a step of three times its value and runs up to sixty times it plus half a
        // step, about 20 steps, with each shown value rounded to two decimals. Example: a value of
        // 2 gives a step of 6 and shows 0, 6 and so on up to 120.
        step = _gameTime * 3;
        for (float i = 0; i <= _gameTime * 60 + step / 2; i += step)
        {
            UIStats.text = text + (Mathf.Round(i * 100) / 100);
            yield return WFS;
        }
        UIStats.text += "c";
        audioSourceMassager.Stop();
        typing = false;

        // Only the win that completes the game goes back to the main menu on its own; other
        // results wait for the menu buttons.
        if (victory == true && finishgame == true)
        {
            yield return new WaitForSeconds(4);
            yield return new WaitWhile(() => !Input.anyKeyDown);
            uIMenu.ScaneButton("MainMenu");
        }
    }

    /// <summary>
    /// Starts the next wave and announces it: types the text, holds it for two seconds, erases it,
    /// then spawns the wave's boss and shows the wave number. Open world shows only its fixed line.
    /// Clearing typing at the end, once any dialog has closed, is what resumes spawning in Update.
    /// </summary>
    IEnumerator NextWave()
    {
        typing = true;
        yield return WFS;
        if (dialogs != null)
        {
            yield return new WaitWhile(() => dialogs.DialogActive());
        }
        string text = string.Empty;
        if (OpenWorld == false)
        {
            // GetNextWave is read before NextWave advances, so it tells whether another wave
            // follows the one now starting. Example with three waves: at numberWave 1 it is true,
            // and at numberWave 2 the starting wave is the last, so keyTextEndWave is used.
            bool next = _levelSettings.GetNextWave();
            _levelSettings.NextWave();
            if (NextLevel != null) NextLevel.Invoke(levelActive, _levelSettings.GetNumberWave());

            // A wave with a boss prefab always gets the boss announcement, even when it is the
            // last wave.
            if (_levelSettings._waveSettings.GetBoss())
            {
                text = SmartLocalization.LanguageManager.Instance.GetTextValue(keyTextBoss);
            }
            else
            {
                if (next == true)
                {
                    text = _levelSettings.GetNumberWave().ToString() + " " + SmartLocalization.LanguageManager.Instance.GetTextValue(keyTextWave);
                }
                else
                {
                    text = SmartLocalization.LanguageManager.Instance.GetTextValue(keyTextEndWave);
                }
            }
        }
        else
        {
            text = SmartLocalization.LanguageManager.Instance.GetTextValue(keyOpenWorld);
        }
        audioSourceMassager.Play();
        for (int i = 0; i < text.Length; i++)
        {
            UITextMassager.text += text[i];
            yield return WFS;
        }
        audioSourceMassager.Stop();
        yield return WFSPause;
        audioSourceMassager.Play();
        // Erases from the end and stops with one character left; the line after the loop clears
        // that last character.
        for (int i = text.Length - 1; i > 0; i--)
        {
            UITextMassager.text = text.Remove(i);
            yield return WFS;
        }
        audioSourceMassager.Stop();
        UITextMassager.text = string.Empty;
        if (OpenWorld == false)
        {
            // The boss spawns only after the announcement, and SpawnBoss counts it toward the
            // wave's quota.
            GameObject g = _levelSettings._waveSettings.SpawnBoss();
            Debug.Log("Boss = " + g);
            if (g)
            {
                Enemy.Add(Instantiate(g, randomPos(), transform.rotation));
            }
            UIText.text = _levelSettings.GetNumberWave().ToString();
        }
        if (dialogs != null)
        {
            yield return new WaitWhile(() => dialogs.DialogActive());
        }
        typing = false;
        // Random.Range with int bounds excludes the upper bound, so the enemy clip plays on about
        // one wave in three.
        if (Random.Range(0, 3) == 0)
        {
            audioSourceMassager2.clip = audioClipEnemy;
            audioSourceMassager2.Play();
        }
    }

    /// <summary>
    /// One level's list of waves plus its bonus and garbage timers. NextWave must run before Stop
    /// or SpawnEnemy, because only NextWave assigns _waveSettings.
    /// </summary>
    [System.Serializable]
    class LevelSettings
    {
        [SerializeField]
        [Header("Настройки волн")]
        WaveSettings[] waveSettings;
        /// <summary>
        /// Number of waves started so far, which is also the index of the next wave to start and
        /// the 1-based number of the current wave.
        /// </summary>
        [SerializeField]
        [Header("Номер волны")]
        int numberWave;
        [SerializeField]
        [Header("Количество врагов на карте")]
        int MaxEnemy;
        public WaveSettings _waveSettings
        {
            get;
            private set;
        }
        [SerializeField]
        [Header("Бонусы")]
        GameObject[] Bonuses;
        [SerializeField]
        [Header("Пауза между бонусами")]
        float cooldownBonuses;
        float _cooldownBonuses;
        [SerializeField]
        [Header("Мусор")]
        GameObject[] Garbage;
        [SerializeField]
        [Header("Пауза между Мусором")]
        float cooldownGarbage;
        float _cooldownGarbage;


        /// <summary>
        /// Set as soon as the last wave starts; Update acts on it only after that wave's quota is
        /// spawned and its enemies are gone.
        /// </summary>
        bool finish;
        public int GetNumberWave()
        {
            return numberWave;
        }
        public bool GetNextWave()
        {
            if (numberWave + 1 >= waveSettings.Length)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Once the last wave has been handed out, further calls change nothing.
        /// </summary>
        public void NextWave()
        {
            if (finish == false)
            {
                _waveSettings = waveSettings[numberWave];
                numberWave++;
                if (numberWave >= waveSettings.Length)
                {
                    finish = true;
                }
            }
        }
        public int GetMaxEnemys()
        {
            return MaxEnemy;
        }
        /// <summary>
        /// Frame timer: each call adds deltaTime and, once the total passes cooldownBonuses,
        /// returns a random bonus and restarts. It is meant to be called once per frame.
        /// </summary>
        public GameObject SpawnBonus()
        {
            _cooldownBonuses += Time.deltaTime;
            if (_cooldownBonuses > cooldownBonuses)
            {
                _cooldownBonuses = 0;
                return GetBonus();
            }
            return null;
        }
        public GameObject GetBonus()
        {
            return Bonuses[Random.Range(0, Bonuses.Length)];
        }
        public GameObject GetBonus(int index)
        {
            return Bonuses[index];
        }
        public GameObject SpawnGarbage()
        {
            _cooldownGarbage += Time.deltaTime;
            if (_cooldownGarbage > cooldownGarbage)
            {
                _cooldownGarbage = 0;
                return GetGarbage();
            }
            return null;
        }
        public GameObject GetGarbage()
        {
            return Garbage[Random.Range(0, Garbage.Length)];
        }
        public GameObject GetGarbage(int index)
        {
            return Garbage[index];
        }
        public bool Finish()
        {
            return finish;
        }
        /// <summary>
        /// Reads the current wave, so it relies on NextWave having been called at least once.
        /// </summary>
        public bool Stop()
        {
            return _waveSettings.StopWave();
        }
        public GameObject SpawnEnemy()
        {
            return _waveSettings.SpawnEnemy();
        }
    }
    /// <summary>
    /// One endless wave with bonus, garbage and boss timers; SpawnManager raises Gain after each
    /// boss it spawns.
    /// </summary>
    [System.Serializable]
    class LevelSettingsOpenWorld
    {
        [SerializeField]
        [Header("Настройки волн")]
        public WaveSettings _waveSettings;
        [SerializeField]
        [Header("Пауза между боссами")]
        float cooldownBoss;
        float _cooldownBoss;
        [SerializeField]
        [Header("Бонусы")]
        GameObject[] Bonuses;
        [SerializeField]
        [Header("Пауза между бонусами")]
        float cooldownBonuses;
        float _cooldownBonuses;
        [SerializeField]
        [Header("Мусор")]
        GameObject[] Garbage;
        [SerializeField]
        [Header("Пауза между Мусором")]
        float cooldownGarbage;
        float _cooldownGarbage;
        public float Gain = 1f;
        public GameObject SpawnBonus()
        {
            _cooldownBonuses += Time.deltaTime;
            if (_cooldownBonuses > cooldownBonuses)
            {
                _cooldownBonuses = 0;
                return GetBonus();
            }
            return null;
        }
        public GameObject GetBonus()
        {
            return Bonuses[Random.Range(0, Bonuses.Length)];
        }
        public GameObject GetBonus(int index)
        {
            return Bonuses[index];
        }
        public GameObject SpawnGarbage()
        {
            _cooldownGarbage += Time.deltaTime;
            if (_cooldownGarbage > cooldownGarbage)
            {
                _cooldownGarbage = 0;
                return GetGarbage();
            }
            return null;
        }
        public GameObject GetGarbage()
        {
            return Garbage[Random.Range(0, Garbage.Length)];
        }
        public GameObject GetGarbage(int index)
        {
            return Garbage[index];
        }
        /// <summary>
        /// Returns the wave's boss prefab every cooldownBoss seconds, or null in between or when
        /// the wave has no boss.
        /// </summary>
        public GameObject SpawnBoss()
        {
            _cooldownBoss += Time.deltaTime;
            if (_cooldownBoss > cooldownBoss)
            {
                _cooldownBoss = 0;
                return _waveSettings.SpawnBoss();
            }
            return null;
        }
        public GameObject SpawnEnemy()
        {
            return _waveSettings.SpawnEnemy();
        }
    }
    /// <summary>
    /// One wave's enemy pool, optional boss, quota and spawn interval; numberEnemiesWave counts the
    /// regular enemies and bosses spawned against NumberEnemiesWave.
    /// </summary>
    [System.Serializable]
    class WaveSettings
    {
        [SerializeField]
        [Header("Список врагов в волне")]
        GameObject[] PrefabEnemis;
        public GameObject GetBoss()
        {
            return PrefabBoss;
        }
        [SerializeField]
        [Header("Босс на волне")]
        GameObject PrefabBoss;
        /// <summary>
        /// A set boss uses up one place in the quota. Example: with a quota of 10 and a boss,
        /// NextWave's boss brings the count to 1, so SpawnEnemy adds nine regular enemies before
        /// StopWave turns true.
        /// </summary>
        public GameObject SpawnBoss()
        {
            if (PrefabBoss) numberEnemiesWave++;
            return PrefabBoss;
        }
        public GameObject GetEnemy()
        {
            return PrefabEnemis[Random.Range(0, PrefabEnemis.Length)];
        }
        public GameObject GetEnemy(int index)
        {
            return PrefabEnemis[index];
        }

        public GameObject[] GetEnemies()
        {
            return PrefabEnemis;
        }

        [SerializeField]
        [Header("Количество врагов в волне")]
        int NumberEnemiesWave;
        /// <summary>
        /// Runtime count of spawns in this wave, kept apart from the inspector quota above.
        /// </summary>
        int numberEnemiesWave;
        [SerializeField]
        [Header("Пауза между спавном врагов")]
        float Cooldown;
        float cooldownTime;
        public int GetNumberEnemiesWave()
        {
            return NumberEnemiesWave;
        }
        public int GetSpawnNumberEnemiesWave()
        {
            return numberEnemiesWave;
        }
        public bool StopWave()
        {
            // A quota of 0 means no limit, so StopWave stays false; this lets an open-world wave
            // spawn without end.
            if (NumberEnemiesWave == 0 || NumberEnemiesWave > numberEnemiesWave)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The interval timer advances only while the quota is open. When it expires, the enemy is
        /// counted before a random prefab is returned.
        /// </summary>
        public GameObject SpawnEnemy()
        {
            if (StopWave() == false)
            {
                cooldownTime += Time.deltaTime;
                if (cooldownTime > Cooldown)
                {
                    cooldownTime = 0;

                    numberEnemiesWave++;

                    return GetEnemy();
                }
            }
            return null;
        }
    }
}
