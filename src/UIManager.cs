/*
 * Keeps one UI manager alive across scenes that owns the cursor, menu fading, a debug stats panel
 * and an on-screen log console. Awake sets the static instance, destroys any later copy and
 * registers the scene and resolution handlers. Update fades menus, toggles the stats panel on
 * Ctrl+Alt+Shift+F1, runs console commands on F2 and tracks mouse idleness. MenuOpen and MenuClose
 * move canvas groups between the active slot and the closing list that Update fades out.
 * LateUpdate records the mouse position and sets cursor visibility and lock from CursorVisible and
 * joystick use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Set only by the first instance to wake; later instances destroy themselves.
    /// </summary>
    public static UIManager uiManager { get; private set; }
    public bool CursorVisible;
    const float TimePauseMouse = 3f;
    Vector3 lastMousePos;
    private float _timePauseMouse;

    /// <summary>
    /// True until the mouse has stayed still for three seconds; Update counts the idle time and any
    /// movement resets it.
    /// </summary>
    public bool ActiveMouse()
    {
        return _timePauseMouse < TimePauseMouse;
    }

    [SerializeField] GameObject CursorUI;
    [SerializeField] RectTransform CursorUIRectTransform;
    Vector2 CursorUIBuffer;
    Vector3 mousePos;
    [Header("StatsUI")]
    [SerializeField] GameObject stateUI;
    [SerializeField] Text statsText;
    [SerializeField] Text LogText;
    [SerializeField, Header("Журнал Сообщений")] List<string> Log = new List<string>();
    [SerializeField, Header("Активное меню")] CanvasGroup ActiveMenu;
    [SerializeField] InputField InputFieldConsole;
    [SerializeField, Header("Список закрывающихся меню")] List<CanvasGroup> CloseMenu = new List<CanvasGroup>();
    /// <summary>
    /// One half-second wait reused by every pass of the stats loop.
    /// </summary>
    WaitForSeconds wfs = new WaitForSeconds(0.5f);
    IEnumerator stats()
    {
        while (Application.isPlaying)
        {
            yield return wfs;
            // The stats text is rebuilt every half second, but only while the panel is shown.
            if (stateUI.activeSelf)
            {
                string DictionaryAudioClips = string.Empty;
                foreach (KeyValuePair<AudioClip, int> pair in AudioManager.audioManager.GetDictionaryAudioClips())
                {
                    DictionaryAudioClips += string.Format("{0} :: {1}\n", pair.Key.name, pair.Value);
                }
                // The second value is an instant frame rate from the last unscaled frame time; for
                // example, 0.02 seconds gives 50.
                statsText.text = string.Format("{0}\n{1}\nDictionaryAudioClips.Count: {2}\n{3}\nCursorLockMode = {4}",
                              Screen.currentResolution.ToString(), Mathf.Round(1 / Time.unscaledDeltaTime),
                              AudioManager.audioManager.GetDictionaryAudioClips().Count, DictionaryAudioClips,
                              Cursor.lockState);
                statsText.text += string.Format("\nCursorV: {0}, JoystickV({1}): {2}:\n",
                                                CursorVisible, Input.GetJoystickNames().Length, GameManager.ActiveJoystick());
                statsText.text += string.Format("\n\nItemsCentral: {0}\nItemsExtreme:{1}\n ItemsLateral: {2}\n",
                                                    GameManager.gameManager.data.GetItemsDressedCentral(),
                                                    GameManager.gameManager.data.GetItemsDressedExtreme(),
                                                    GameManager.gameManager.data.GetItemsDressedLateral());
            }
        }
    }

    private void OnEnable()
    {
        // CursorUI must be assigned in the inspector before this runs.
        CursorUIRectTransform = CursorUI.GetComponent<RectTransform>();

        // Every log message in the game reaches the console; OnDisable removes the handler.
        Application.logMessageReceived += UpdatingConsole;
    }

    private void UpdatingConsole(string logString, string stackTrace, LogType type)
    {
        string color;
        switch (type)
        {
            case LogType.Error:
                color = "<color=red>";
                break;
            case LogType.Warning:
                color = "<color=yellow>";
                break;
            default:
                color = "<color=white>";
                break;
        }
        // Trims before adding, so the list tops out at 21 entries: at 21 the oldest goes, then the
        // new line makes 21 again.
        if (Log.Count > 20)
            Log.RemoveAt(0);
        Log.Add(color + logString + "</color>");

        // The whole console text is rebuilt from the list on every message.
        string logs = string.Empty;
        for (int i = 0; i < Log.Count; i++)
        {
            logs = logs + Log[i] + "\n";
        }
        LogText.text = logs;
    }

    void Awake()
    {
        // The first instance wins; a duplicate is destroyed before it registers any handler or
        // starts the stats loop.
        if (!uiManager)
            uiManager = this;
        else
        {
            Destroy(gameObject);
            return;
        }

        Cursor.lockState = CursorLockMode.Confined;//Ограничиваем курсор окном игры.

        SceneManager.sceneLoaded += OnSceneLoaded; //Регистрация обработчика-делегата

        // GameManager.gameManager must already exist here, because its data is used directly.
        GameManager.gameManager.data.newScreenResolution += SetCursorRatio;

        DontDestroyOnLoad(gameObject);

        StartCoroutine(stats());
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {//Вызов при загрузке сцены
        // Only the scene named MainMenu shows the cursor; LateUpdate acts on this flag each frame.
        if (scene.name == "MainMenu")
            CursorVisible = true;
        else
            CursorVisible = false;
    }
    void Update()
    {



        // Closing menus fade at two alpha units per second of real time, so half a second even
        // while paused; RemoveAt without stepping i back skips the following entry until the next
        // frame.
        for (int i = 0; i < CloseMenu.Count; i++)
        {
            if (CloseMenu[i])
            {
                float alpha = CloseMenu[i].alpha;
                alpha -= Time.unscaledDeltaTime * 2f;
                if (alpha <= 0)
                {
                    CloseMenu[i].alpha = 0;
                    CloseMenu[i].gameObject.SetActive(false);
                    CloseMenu.RemoveAt(i);
                }
                else { CloseMenu[i].alpha = alpha; }
            }
            else
                CloseMenu.RemoveAt(i);
        }
        // The active menu fades in at the same two units per second as closing menus fade out.
        if (ActiveMenu && ActiveMenu.alpha < 1)
            ActiveMenu.alpha += Time.unscaledDeltaTime * 2f;
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.F1))
        {
            if (!stateUI.activeSelf)
                MenuOpen(stateUI);
            else
                MenuClose(stateUI);
        }

        // F2 is checked with GetKey, but the field is cleared after a command runs, so holding F2
        // runs each command only once.
        if (stateUI.activeSelf && Input.GetKey(KeyCode.F2))
        {
            if (InputFieldConsole.text != string.Empty)
            {
                // The first word is the command and the rest are its arguments; "give 5 coins"
                // yields command give with arguments 5 and coins. The result is logged as a
                // warning, so it shows in yellow.
                string[] code = InputFieldConsole.text.Split(' ');
                string[] arguments = new string[code.Length - 1];
                for (int i = 0; i < arguments.Length; i++)
                    arguments[i] = code[i + 1];
                UpdatingConsole(GameManager.gameManager.ConsoleCode(code[0], arguments), string.Empty, LogType.Warning);

                InputFieldConsole.text = string.Empty;
            }
        }

        // lastMousePos is taken in LateUpdate, so this compares against the position from the
        // previous frame.
        if (lastMousePos == Input.mousePosition)
        {
            if (_timePauseMouse < TimePauseMouse)
                _timePauseMouse += Time.deltaTime;
        }
        else
            _timePauseMouse = 0;

    }
    void LateUpdate()
    {
        lastMousePos = Input.mousePosition;

        if (CursorVisible)
        {
            if (!GameManager.ActiveJoystick())
            {
                // With the mouse in use the cursor is shown and kept inside the window; with a
                // joystick it is hidden and locked.
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
                Cursor.lockState = CursorLockMode.Confined;
            }
            else
            {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            }
        }
        else
        {
            // Outside the main menu the cursor is locked and hidden no matter which input is
            // active.
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }

    Vector2 cursorRatio;


    private void SetCursorRatio()
    {
        // Ratio of the monitor resolution to the camera's pixel resolution, recomputed on each
        // resolution change.
        cursorRatio = new Vector2(Screen.currentResolution.width / PixelPerfectCamera.pixelPerfectCamera.GetScreenResolution().x,
                          Screen.currentResolution.height / PixelPerfectCamera.pixelPerfectCamera.GetScreenResolution().y);
    }

    public void ScaneButton(string nameScane)
    {
        GameManager.LoadScane(nameScane);
    }
    public void ExitButton()
    {
        GameManager.Quit();
    }

    public void MenuOpen(GameObject obj)
    {
        obj.SetActive(true);
        // The menu becomes active and leaves the closing list, so a menu reopened during its
        // fade-out fades back in from its current alpha.
        ActiveMenu = obj.GetComponent<CanvasGroup>();
        CloseMenu.Remove(ActiveMenu);
        ActiveMenu.blocksRaycasts = true;
    }

    public void MenuClose(GameObject obj)
    {
        CanvasGroup canvasObj = obj.GetComponent<CanvasGroup>();
        // The active slot is cleared only if this menu holds it, so closing some other menu does
        // not stop the active one fading in.
        if(ActiveMenu == canvasObj)
            ActiveMenu = null;
        canvasObj.blocksRaycasts = false;
        // Update fades the menu out from here and deactivates it once its alpha reaches zero.
        CloseMenu.Add(canvasObj);
    }
    private void OnDisable()
    {
        Application.logMessageReceived -= UpdatingConsole;
    }

}
