// The host's part of Unity: the game's scenes as their scene files would hold them. Each builder
// creates the scene's objects inactive, sets their serialized fields as the Inspector does, then
// activates them, so Awake sees the scene's values. Art is blank placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Builds every scene of the game in code and registers each builder by name with Engine, along
/// with the layer pairs that never collide. Shared helpers make blank assets, hidden panels and
/// prefabs, and set scripts' private fields by name through Engine.Set; Nested and ArrayOf build
/// the scripts' private serializable classes for those fields. Prefab records every prefab in
/// Prefabs by name, so later steps such as Catalogue can look them up. StartScane sets up the
/// GameManager with the item catalogue and a chapter list whose level counts and scene names match
/// the Level and Screensaver builders registered here. MainMenu, Screensaver and Level each build a
/// camera and a canvas first, then their scripts, and activate their roots last.
/// </summary>
public static class Scenes
{
    /// <summary>Registers the scenes in build order.</summary>
    public static void Register()
    {
        // Each entry pairs a scene name with its builder, and the lambdas carry the arguments:
        // Level0, Level1 and Level2 get 5, 10 and 15 levels, the counts StartScane gives the three
        // chapters, and OpenWorld gets a single level in open-world mode.
        Engine.AddScene("StartScane", StartScane);
        Engine.AddScene("MainMenu", MainMenu);
        // Each screensaver is tied to the level scene it leads to, e.g. Screensaver0 to Level0,
        // the same pairs as in StartScane's chapter list.
        Engine.AddScene("Screensaver0", () => Screensaver("Level0"));
        Engine.AddScene("Level0", () => Level(5, false));
        Engine.AddScene("Level1", () => Level(10, false));
        Engine.AddScene("Level2", () => Level(15, false));
        Engine.AddScene("OpenWorld", () => Level(1, true));
        Engine.AddScene("Screensaver1", () => Screensaver("Level1"));
        Engine.AddScene("Screensaver2", () => Screensaver("Level2"));
        // The project's physics settings: shots pass through their own side and the pickups.
        foreach (var pair in new[] { new[] { Player, PlayerShot }, new[] { Enemy, EnemyShot }, new[] { PlayerShot, EnemyShot },
                                     new[] { PlayerShot, PlayerShot }, new[] { EnemyShot, EnemyShot }, new[] { Pickup, PlayerShot },
                                     new[] { Pickup, EnemyShot }, new[] { Pickup, Enemy } })
            Physics2D.IgnoreLayerCollision(pair[0], pair[1]);
    }

    /// <summary>The prefabs that the scenes made, by name, as an asset database would hold them.</summary>
    public static Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// A second prefab with the same name replaces the first in Prefabs, so a lookup gives the
    /// newest one; this happens with Sparkle, which PickupPrefab makes once per pickup.
    /// </summary>
    public static GameObject Prefab(string name)
    {
        return Prefabs[name] = Engine.Prefab(name);
    }

    /// <summary>
    /// These layer numbers are used by the physics pairs in Register and by the objects the
    /// builders put on those layers; Unity layers must lie in 0 to 31.
    /// </summary>
    public const int Player = 8, PlayerShot = 9, Enemy = 10, EnemyShot = 11, Pickup = 12;

    /// <summary>An object of one of a script's private [Serializable] classes, with its fields set.</summary>
    public static object Nested(Type owner, string type, params object[] fields)
    {
        // Non-public nested types are searched too, and the true argument allows a non-public
        // constructor. If the type name is not found, GetNestedType gives null and CreateInstance
        // then throws.
        var o = Activator.CreateInstance(owner.GetNestedType(type, BindingFlags.NonPublic | BindingFlags.Public), true);
        // The fields arrive as name, value pairs, e.g. "NumberWave", 0, "message", array. An odd
        // count throws at the last name, when fields[i + 1] is read.
        for (int i = 0; i < fields.Length; i += 2) Engine.Set(o, (string)fields[i], fields[i + 1]);
        return o;
    }

    public static Array ArrayOf(Type owner, string type, params object[] items)
    {
        // The array's element type is the nested class rather than object, so it matches the
        // script's field. SetValue throws for an item of another type.
        var a = Array.CreateInstance(owner.GetNestedType(type, BindingFlags.NonPublic | BindingFlags.Public), items.Length);
        for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
        return a;
    }

    public static AudioSource Audio(string name, Transform parent, float seconds)
    {
        // The source sits on its own child of the parent and gets a blank clip of the given length
        // with the same name.
        var source = Child(name, parent).AddComponent<AudioSource>();
        source.clip = Clip(name, seconds);
        return source;
    }

    public static AudioClip Clip(string name, float seconds)
    {
        // The clip is mono, 44100 samples a second and not streamed. The sample count is
        // truncated: 0.1 seconds gives 4410 samples and 4 seconds gives 176400.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    public static Sprite Placeholder(string name)
    {
        // Every call makes a new 16 by 16 texture with the pivot at the centre, so two
        // placeholders with one name, as Item makes, are distinct sprites.
        var sprite = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>An inactive object, optionally under a parent; Activate wakes it.</summary>
    public static GameObject Obj(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        // The object is deactivated before any component is added, so no Awake runs until it is
        // activated. This also happens before parenting, so the object never counts as active.
        go.SetActive(false);
        // Passing false keeps the local position, rotation and scale as they are, instead of
        // preserving the world ones.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>An active child, for the parts of a root that is activated at the end.</summary>
    public static GameObject Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        // The child stays active itself but is inactive in the hierarchy while its root is, so its
        // scripts wake only with the root.
        go.transform.SetParent(parent, false);
        return go;
    }

    public static T Ui<T>(string name, Transform parent) where T : Component
    {
        var go = Child(name, parent);
        // The RectTransform goes on before T, so T is added to an object that already has a UI
        // transform.
        go.AddComponent<RectTransform>();
        return go.AddComponent<T>();
    }

    public static GameObject Menu(string name, Transform parent)
    {
        var go = Child(name, parent);
        go.AddComponent<RectTransform>();
        // Alpha 0 and an inactive object keep the panel hidden even after its root is activated,
        // until something turns it on.
        go.AddComponent<CanvasGroup>().alpha = 0;
        go.SetActive(false);
        return go;
    }

    public static GameManager.Item Item(string key, GameManager.Item.TypeItem type, int price, int level, GameObject prefab)
    {
        var item = new GameManager.Item();
        // The item's UI prefab is registered as the key plus " UI", e.g. "Blaster UI", and shows a
        // placeholder named after the key.
        var ui = Prefab(key + " UI");
        ui.AddComponent<RectTransform>();
        ui.AddComponent<Image>().sprite = Placeholder(key);
        // The name and description are the key with a suffix, e.g. "Blaster Name" and "Blaster
        // Discription". Storage is not set here; Catalogue sets it for the first skin only.
        Engine.Set(item, "_Name", key + " Name");
        Engine.Set(item, "_Discription", key + " Discription");
        Engine.Set(item, "_key", key);
        Engine.Set(item, "_Prefab", prefab);
        Engine.Set(item, "_Sprite", Placeholder(key));
        Engine.Set(item, "_Price", price);
        Engine.Set(item, "_Level", level);
        Engine.Set(item, "_Type", type);
        Engine.Set(item, "_UI", ui);
        return item;
    }

    /// <summary>A projectile: moves up its own axis, hurts what it meets, times out.</summary>
    public static GameObject Projectile(string name, int damage, float speed, int layer = PlayerShot)
    {
        var p = Prefab(name);
        // Shots default to the PlayerShot layer, and Level passes EnemyShot for enemy projectiles,
        // so Register's pairs stop each side's shots from hitting its own side.
        p.layer = layer;
        Engine.Set(p.AddComponent<Movemet>(), "velocity", new Vector2(0, speed));
        Engine.Set(p.GetComponent<Movemet>(), "movUp", true);
        Engine.Set(p.AddComponent<Damage>(), "damage", damage);
        Engine.Set(p.GetComponent<Damage>(), "destroy", true);
        // Each projectile makes its own Spark effect prefab lasting 0.2 seconds, which replaces
        // the previous Spark in Prefabs.
        Engine.Set(p.GetComponent<Damage>(), "prefab", Effect("Spark", 0.2f));
        Engine.Set(p.AddComponent<DestroyTimer>(), "Timer", 3f);
        // The collider is a trigger, so hits arrive as trigger events rather than physical
        // contacts.
        p.AddComponent<BoxCollider2D>().isTrigger = true;
        return p;
    }

    /// <summary>An effect that removes itself after its time.</summary>
    public static GameObject Effect(string name, float seconds)
    {
        var e = Prefab(name);
        Engine.Set(e.AddComponent<DestroyTimer>(), "Timer", seconds);
        return e;
    }

    public static GameObject WeaponPrefab(string name, float cooldown)
    {
        var w = Prefab(name);
        // Each weapon fires its own projectile prefab named after it, e.g. "Laser Shot", all with
        // damage 10 and speed 300. Only the cooldown differs, from 0.1 for Laser to 1.5 for Mines.
        Engine.Set(w.AddComponent<Weapon>(), "projectile", Projectile(name + " Shot", 10, 300));
        Engine.Set(w.GetComponent<Weapon>(), "cooldown", cooldown);
        return w;
    }

    public static GameObject Skin(string name)
    {
        var s = Prefab(name);
        s.AddComponent<SpriteRenderer>().sprite = Placeholder(name);
        return s;
    }

    public static GameObject BonusPrefab<T>(string name, float duration) where T : Bonus
    {
        var b = Prefab(name);
        Engine.Set(b.AddComponent<T>(), "Duration", duration);
        Engine.Set(b.GetComponent<T>(), "Icon", Placeholder(name));
        return b;
    }

    /// <summary>The game's catalogue: weapons of each slot, bonuses and skins.</summary>
    public static void Catalogue(GameManager gm)
    {
        // There are two weapons for each slot type: Central, Lateral and Extreme. Each entry gives
        // the price and then the level, e.g. Laser costs 300 at level 2.
        var weapons = new List<GameManager.Item>
        {
            Item("Blaster", GameManager.Item.TypeItem.Central, 50, 0, WeaponPrefab("Blaster", 0.3f)),
            Item("Twin Guns", GameManager.Item.TypeItem.Lateral, 80, 0, WeaponPrefab("Twin Guns", 0.2f)),
            Item("Rockets", GameManager.Item.TypeItem.Extreme, 150, 1, WeaponPrefab("Rockets", 1f)),
            Item("Laser", GameManager.Item.TypeItem.Central, 300, 2, WeaponPrefab("Laser", 0.1f)),
            Item("Cannons", GameManager.Item.TypeItem.Lateral, 200, 1, WeaponPrefab("Cannons", 0.5f)),
            Item("Mines", GameManager.Item.TypeItem.Extreme, 120, 0, WeaponPrefab("Mines", 1.5f)),
        };
        // The passive bonuses all have a duration of 100. Repair Kit's force is set below, once
        // its prefab has been registered.
        var bonuses = new List<GameManager.Item>
        {
            Item("Armor Plating", GameManager.Item.TypeItem.Passive, 60, 0, BonusPrefab<ArmorPassive>("Armor Plating", 100)),
            Item("Repair Kit", GameManager.Item.TypeItem.Passive, 90, 1, BonusPrefab<RegenerationPassive>("Repair Kit", 100)),
            Item("Scavenger", GameManager.Item.TypeItem.Passive, 70, 0, BonusPrefab<AddScorePassive>("Scavenger", 100)),
        };
        var skins = new List<GameManager.Item>
        {
            Item("Standart", GameManager.Item.TypeItem.Skin, 0, 0, Skin("Standart")),
            Item("Red Baron", GameManager.Item.TypeItem.Skin, 100, 0, Skin("Red Baron")),
        };
        // The free Standart skin starts dressed; it is the only item whose Storage is set here.
        skins[0].Storage = GameManager.Item.TypePurchase.Dressed;
        // The Repair Kit prefab is fetched from Prefabs by name. This works only because
        // BonusPrefab registered it while the bonus list above was built.
        Engine.Set(Prefabs["Repair Kit"].GetComponent<RegenerationPassive>(), "Force", 1f);
        // The lists go into the GameManager's private fields while its object is still inactive,
        // so its Awake sees the full catalogue.
        Engine.Set(gm, "_itemsWeapons", weapons);
        Engine.Set(gm, "_itemsBonuses", bonuses);
        Engine.Set(gm, "_itemsSkins", skins);
    }

    /// <summary>The first scene: the game manager with its catalogue, a camera, the UI manager.</summary>
    public static void StartScane()
    {
        // The GameManager object stays inactive until its catalogue, avatar and chapters are in
        // place.
        var gm = Obj("GameManager");
        Catalogue(gm.AddComponent<GameManager>());
        gm.GetComponent<GameManager>().IconPlayer = Placeholder("Avatar");
        // Each chapter gives its number of levels, its level scene and its screensaver, and these
        // agree with Register: chapter two is 10 levels in Level1, which is built by Level(10,
        // false).
        Engine.Set(gm.GetComponent<GameManager>(), "_chapters", new[] { new GameManager.Chapter(5, "Level0", "Screensaver0"),
            new GameManager.Chapter(10, "Level1", "Screensaver1"), new GameManager.Chapter(15, "Level2", "Screensaver2") });
        // It is activated before the camera and the UI manager are built, so its Awake runs first.
        gm.SetActive(true);
        Camera();

        // The cursor and the hidden Stats panel with its text fields are built under the inactive
        // root. The root is activated only after the UIManager's fields point at them.
        var ui = Obj("UIManager");
        var cursor = Ui<Image>("Cursor", ui.transform);
        var stats = Menu("Stats", ui.transform);
        var manager = ui.AddComponent<UIManager>();
        Engine.Set(manager, "CursorUI", cursor.gameObject);
        Engine.Set(manager, "stateUI", stats);
        Engine.Set(manager, "statsText", Ui<Text>("StatsText", stats.transform));
        Engine.Set(manager, "LogText", Ui<Text>("LogText", stats.transform));
        Engine.Set(manager, "InputFieldConsole", Ui<InputField>("Console", stats.transform));
        ui.SetActive(true);
    }

    public static PixelPerfectCamera Camera()
    {
        // Every scene builder calls this, so each scene has its own Main Camera with a
        // PixelPerfectCamera.
        var go = Obj("Main Camera");
        go.AddComponent<Camera>();
        var ppc = go.AddComponent<PixelPerfectCamera>();
        // Shader.Find comes first, so Shader.Add runs only when no Hidden/VHS shader is found.
        Engine.Set(ppc, "ShaderVHSEffect", Shader.Find("Hidden/VHS") ?? Shader.Add("Hidden/VHS"));
        Engine.Set(ppc, "VHS", new MovieTexture { name = "VHS" });
        go.SetActive(true);
        return ppc;
    }

    /// <summary>The main menu: player panel, settings, chapter map, store and leaderboard.</summary>
    public static void MainMenu()
    {
        Camera();
        var canvas = Canvas();
        var t = canvas.transform;
        var menu = Menu(canvas);
        // The Enable flags switch on the main menu's sections: player panel, settings, chapter map
        // and, in Store, the inventory. The shared fields come from Menu(canvas).
        Engine.Set(menu, "EnablePlayer", true);
        Engine.Set(menu, "NamePlayer", Ui<Text>("NamePlayer", t));
        Engine.Set(menu, "IconPlayer", Ui<Image>("IconPlayer", t));
        Engine.Set(menu, "LevelPlayer", Ui<Text>("LevelPlayer", t));
        Engine.Set(menu, "ExpPlayer", Ui<Image>("ExpPlayer", t));

        Engine.Set(menu, "EnableSettings", true);
        Engine.Set(menu, "ScreenResolutionsUI", Ui<Dropdown>("Resolution", t));
        // The language options are added through Engine.Get after the dropdown is stored, so the
        // Dropdown the menu holds is the one that gets filled.
        Engine.Set(menu, "LanguageUI", Ui<Dropdown>("Language", t));
        ((Dropdown)Engine.Get(menu, "LanguageUI")).AddOptions(new List<string> { "English", "Русский", "Español" });

        Engine.Set(menu, "EnableLevels", true);
        // There are three chapter images and three line points, one per chapter in StartScane.
        // Every chapter starts with the ChapterLocked sprite and every point starts hidden.
        var chapters = new Image[3];
        var points = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            chapters[i] = Ui<Image>("Chapter " + (i + 1), t);
            chapters[i].sprite = Placeholder("ChapterLocked");
            points[i] = Child("LinePoint " + (i + 1), t);
            points[i].SetActive(false);
        }
        Engine.Set(menu, "Chapters", chapters);
        Engine.Set(menu, "LinePoints", points);
        Engine.Set(menu, "ChapterTrue", Placeholder("ChapterTrue"));
        Engine.Set(menu, "LevelLine", Ui<Image>("LevelLine", t));
        Engine.Set(menu, "LevelText", Ui<Text>("LevelText", t));
        Engine.Set(menu, "ChapterNameLanguage", Ui<Text>("ChapterName", t));
        Engine.Set(menu, "ChapterDiscrirtionLanguage", Ui<Text>("ChapterDiscription", t));
        Engine.Set(menu, "PassedPatch", "Path");
        // PassedPatch and the PathWord key are both "Path". PathWord's languageText event is wired
        // to the menu's LanguagePassedPatch, so every string it raises reaches the menu.
        var path = Ui<Language>("PathWord", t);
        path.Key = "Path";
        ((UnityEvent<string>)Engine.Get(path, "languageText")).AddListener(menu.LanguagePassedPatch);

        var music = Child("Music", t);
        // The speakers play on a Radio source with a blank 4 second clip. They take three menu
        // themes of 4, 5 and 6 seconds, with RandomClip off.
        Engine.Set(music.AddComponent<AudioSpeakers>(), "audioSource", Audio("Radio", music.transform, 4));
        Engine.Set(music.GetComponent<AudioSpeakers>(), "audioClips", new[] { Clip("Menu Theme 1", 4), Clip("Menu Theme 2", 5), Clip("Menu Theme 3", 6) });
        Engine.Set(music.GetComponent<AudioSpeakers>(), "RandomClip", false);
        Engine.Set(Child("Snow", t).AddComponent<SeasonAtive>(), "season", Season.Winter);

        // Store and Leaderboard are built under the still inactive canvas, so every script on it
        // wakes together when the canvas is activated below.
        Store(menu, t);
        Leaderboard(t);
        canvas.SetActive(true);
    }

    /// <summary>An inactive canvas with the event system beside it.</summary>
    public static GameObject Canvas()
    {
        var es = Obj("EventSystem");
        // The EventSystem is activated at once so that Menu(canvas) can find it, because
        // FindAnyObjectByType skips inactive objects by default.
        es.AddComponent<EventSystem>();
        es.SetActive(true);
        var canvas = Obj("Canvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();
        // The canvas is returned inactive; the caller activates it after all its children are set.
        canvas.AddComponent<PixelPerfectUI>();
        return canvas;
    }

    /// <summary>The menu script with what every scene's menu holds: score and the settings controls.</summary>
    public static UIMenu Menu(GameObject canvas)
    {
        var t = canvas.transform;
        var menu = canvas.AddComponent<UIMenu>();
        Engine.Set(menu, "eventSystem", UnityEngine.Object.FindAnyObjectByType<EventSystem>());
        // Play is a bare child object; the menu receives it as the first selected object.
        Engine.Set(menu, "StartCurrentSelectedGameObject", Child("Play", t));
        Engine.Set(menu, "CountPlayer", Ui<Text>("CountPlayer", t));
        Engine.Set(menu, "FullScreenUI", Ui<Toggle>("FullScreen", t));
        Engine.Set(menu, "GlitchUI", Ui<Toggle>("Glitch", t));
        Engine.Set(menu, "SoundUI", Ui<Slider>("Sound", t));
        var intensity = Ui<Slider>("Intensity", t);
        // Intensity runs in whole steps from the default minimum of 0 up to 9.
        intensity.maxValue = 9;
        intensity.wholeNumbers = true;
        Engine.Set(menu, "IntensityUI", intensity);
        return menu;
    }

    /// <summary>A chapter's screensaver: its video, then the chapter's level scene.</summary>
    public static void Screensaver(string level)
    {
        Camera();
        var canvas = Canvas();
        // The manager lives on a child of the canvas, so it wakes only when the canvas is
        // activated at the end.
        var go = Child("Screensaver", canvas.transform);
        var manager = go.AddComponent<ScreensaverManager>();
        Engine.Set(manager, "image", Ui<RawImage>("Video", canvas.transform));
        Engine.Set(manager, "videoCilp", new VideoClip { name = "Intro", length = 3 });
        Engine.Set(manager, "videoPlayer", go.AddComponent<VideoPlayer>());
        Engine.Set(manager, "audioSource", Audio("Sound", go.transform, 3));
        // Next is a new event whose listener calls ScaneButton with the captured level name, e.g.
        // "Level0" for Screensaver0. The clip and the sound both last 3 seconds.
        var next = new UnityEvent();
        next.AddListener(() => manager.ScaneButton(level));
        Engine.Set(manager, "Next", next);
        canvas.SetActive(true);
    }

    public static GameObject Enemies(string name, int health, int count, GameObject shot, GameObject explosion)
    {
        var e = Prefab(name);
        // The tag is Enemy and the layer is 10. By Register's pairs, enemies pass through enemy
        // shots and pickups but are hit by player shots.
        e.tag = "Enemy";
        e.layer = Enemy;
        e.transform.localScale = new Vector3(1, 1, 1);
        // The collider is 16 by 16, the size of the placeholder sprites.
        e.AddComponent<BoxCollider2D>().size = new Vector2(16, 16);
        var hp = e.AddComponent<Health>();
        Engine.Set(hp, "hero", heroes.Enemy);
        // Maximum and current health start equal, so enemies spawn at full health. Count is 20 for
        // the plain enemy and 150 for the boss.
        Engine.Set(hp, "_maxhealth", health);
        Engine.Set(hp, "_health", health);
        hp.Count = count;
        Engine.Set(hp, "time", 0.5f);
        Engine.Set(hp, "prefab", explosion);
        // The SpriteRenderer is added here and handed to Health in the same step.
        Engine.Set(hp, "sprite", e.AddComponent<SpriteRenderer>());
        var enemy = e.AddComponent<Enemy>();
        Engine.Set(enemy, "collider", e.GetComponent<BoxCollider2D>());
        Engine.Set(enemy, "health", hp);
        Engine.Set(enemy, "speed", 6f);
        Engine.Set(enemy, "CooldownMovement", 2f);
        Engine.Set(enemy, "CooldownAttack", 1f);
        Engine.Set(enemy, "DurationAttack", 0.5f);
        var gun = Child("Gun", e.transform);
        // The gun is turned 180 degrees about z, so its local up points down the screen, toward
        // the player placed below at y -200.
        gun.transform.localRotation = Quaternion.Euler(0, 0, 180);
        Engine.Set(gun.AddComponent<Weapon>(), "hero", enemy);
        Engine.Set(gun.GetComponent<Weapon>(), "projectile", shot);
        Engine.Set(gun.GetComponent<Weapon>(), "cooldown", 0.4f);
        return e;
    }

    public static GameObject PickupPrefab<T>(string name) where T : Component
    {
        var p = Prefab(name);
        // On layer 12, shots and enemies pass through the pickup while the player does not.
        p.layer = Pickup;
        p.AddComponent<BoxCollider2D>().isTrigger = true;
        // Every call makes a new Sparkle prefab for its effect, replacing the previous entry in
        // Prefabs.
        Engine.Set(p.AddComponent<T>(), "PrefabEffect", Prefab("Sparkle"));
        Engine.Set(p.AddComponent<Movemet>(), "velocity", new Vector2(0, -40));
        Engine.Set(p.AddComponent<DestroyTimer>(), "Timer", 8f);
        return p;
    }

    /// <summary>
    /// A level scene: the chapter's levels of waves (or the open world), the player with bonuses,
    /// dialogs, and the menus for pause and the result.
    /// </summary>
    public static void Level(int levels, bool openWorld)
    {
        Camera();
        var canvas = Canvas();
        var t = canvas.transform;
        var menu = Menu(canvas);
        foreach (var name in new[] { "PauseMenuObj", "FinishMenuObj", "FinishGameMenuObj" })
        {
            Engine.Set(menu, name, Menu(name, t));
            // The pause and finish panels each get a button named with a Button suffix, e.g.
            // PauseMenuObjButton; FinishGameMenuObj gets none.
            if (name != "FinishGameMenuObj") Engine.Set(menu, name + "Button", Child(name + "Button", t));
        }
        var help = Ui<HelpController>("Help", t);
        // HelpObject is an Image on the Help object itself, and the three prompts are placeholders
        // named after their fields.
        Engine.Set(help, "HelpObject", help.gameObject.AddComponent<Image>());
        foreach (var name in new[] { "HelpPrefabMouse", "HelpPrefabJoystick", "HelpPrefabKeyboard" }) Engine.Set(help, name, Placeholder(name));

        var dialogs = Ui<Dialogs>("Dialogs", t);
        var panel = Ui<Text>("DialogText", t);
        // There is one dialog panel, whose Panel, PanelText and Text all belong to the DialogText
        // object. The icon and the two animators are separate UI objects.
        Engine.Set(dialogs, "panels", ArrayOf(typeof(Dialogs), "DialogPanel", Nested(typeof(Dialogs), "DialogPanel",
            "Panel", panel.gameObject, "Icon", Ui<Image>("DialogIcon", t), "PanelText", panel.transform, "Text", panel,
            "Animator", Ui<Animator>("DialogAnimator", t), "AnimatorIcon", Ui<Animator>("IconAnimator", t))));
        // The only dialog starts at wave 0 with a single message, key "Chapter 1 Discription",
        // trigger Talk.
        var start = Nested(typeof(Dialogs), "Dialog", "NumberWave", 0, "message", ArrayOf(typeof(Dialogs), "Message",
            Nested(typeof(Dialogs), "Message", "Keys", new[] { "Chapter 1 Discription" }, "TriggerName", "Talk")));
        // The nesting is an ArrayDialog array holding one ArrayDialog, whose dialogs array holds
        // that one Dialog. Every level scene gets this same set, whatever its chapter.
        Engine.Set(dialogs, "LevelsDialogs", ArrayOf(typeof(Dialogs), "ArrayDialog",
            Nested(typeof(Dialogs), "ArrayDialog", "dialogs", ArrayOf(typeof(Dialogs), "Dialog", start))));
        Engine.Set(dialogs, "audioSource", Audio("Typing", t, 0.1f));

        // Player shots deal 10 at speed 300; enemy shots deal 5 at speed 150 on the EnemyShot
        // layer.
        var shot = Projectile("Shot", 10, 300);
        var enemyShot = Projectile("EnemyShot", 5, 150, EnemyShot);
        var explosion = Effect("Explosion", 1f);
        // The explosion carries its own sound, a 1 second clip, with AudioEvent's MaxCount at 2.
        Engine.Set(explosion.AddComponent<AudioEvent>(), "audioSource", explosion.AddComponent<AudioSource>());
        explosion.GetComponent<AudioSource>().clip = Clip("Explosion", 1f);
        Engine.Set(explosion.GetComponent<AudioEvent>(), "MaxCount", 2);
        // Both enemies share the enemy shot and the explosion; the plain one has 20 health and the
        // boss 200.
        var enemy = Enemies("Enemy", 20, 20, enemyShot, explosion);
        var boss = Enemies("Boss", 200, 150, enemyShot, explosion);
        Engine.Set(boss.GetComponent<Enemy>(), "FlyDeath", true);
        var heal = PickupPrefab<AddHealth>("Heal");
        Engine.Set(heal.GetComponent<AddHealth>(), "health", 30);
        var score = PickupPrefab<AddScore>("Coins");
        Engine.Set(score.GetComponent<AddScore>(), "ScoreMin", 5);
        Engine.Set(score.GetComponent<AddScore>(), "ScoreMax", 15);
        // The drone's gun fires the player's shot, which is on the PlayerShot layer, so its shots
        // pass through the player.
        var drone = Prefab("Drone");
        var droneHealth = drone.AddComponent<Health>();
        Engine.Set(droneHealth, "_maxhealth", 50);
        Engine.Set(droneHealth, "_health", 50);
        var dron = drone.AddComponent<Dron>();
        var look = drone.AddComponent<LookAt>();
        // LookAt aims at heroes.Enemy with speed 5.
        Engine.Set(look, "goal", heroes.Enemy);
        Engine.Set(look, "speed", 5f);
        Engine.Set(dron, "health", droneHealth);
        Engine.Set(dron, "speed", 6f);
        Engine.Set(dron, "lookAt", look);
        Engine.Set(dron, "CooldownAttack", 1f);
        Engine.Set(dron, "DurationAttack", 1f);
        var droneGun = Child("Gun", drone.transform);
        Engine.Set(droneGun.AddComponent<Weapon>(), "hero", dron);
        Engine.Set(droneGun.GetComponent<Weapon>(), "projectile", shot);
        Engine.Set(droneGun.GetComponent<Weapon>(), "cooldown", 0.3f);
        // The bonus box holds three timed bonuses: Armor for 10 with 3 charges, Regeneration for 5
        // with force 2, and Drone Bonus for 15. PrefabDron is given the Dron component, not the
        // drone object.
        var box = PickupPrefab<BonusObject>("Bonus Box");
        var armor = BonusPrefab<Armor>("Armor", 10);
        Engine.Set(armor.GetComponent<Armor>(), "Charges", 3f);
        var regeneration = BonusPrefab<Regeneration>("Regeneration", 5);
        Engine.Set(regeneration.GetComponent<Regeneration>(), "Force", 2f);
        var droneBonus = BonusPrefab<DronBonus>("Drone Bonus", 15);
        Engine.Set(droneBonus.GetComponent<DronBonus>(), "PrefabDron", dron);
        Engine.Set(box.GetComponent<BonusObject>(), "PrefabBonus", new[] { armor, regeneration, droneBonus });
        var debris = Prefab("Debris");
        debris.AddComponent<BoxCollider2D>().isTrigger = true;
        // Debris deals 15, falls with velocity (0, -60), gets a rotation range of -90 to 90, and
        // is removed after 8 seconds.
        Engine.Set(debris.AddComponent<Damage>(), "damage", 15);
        Engine.Set(debris.AddComponent<Movemet>(), "velocity", new Vector2(0, -60));
        Engine.Set(debris.GetComponent<Movemet>(), "rotation", new Vector2(-90, 90));
        Engine.Set(debris.AddComponent<DestroyTimer>(), "Timer", 8f);
        // The same three pickups serve every level and the open world.
        var pickups = new[] { heal, score, box };

        var spawn = Obj("SpawnManager");
        // The spawner sits at y 150, above the player's start at y -200, with spawnMapX at 200.
        spawn.transform.position = new Vector3(0, 150);
        var manager = spawn.AddComponent<SpawnManager>();
        Engine.Set(manager, "uIMenu", menu);
        Engine.Set(manager, "dialogs", dialogs);
        Engine.Set(manager, "spawnMapX", 200f);
        foreach (var name in new[] { "UITextMassager", "UIText", "UIStats", "UIFinishText", "UIExpText" }) Engine.Set(manager, name, Ui<Text>(name, t));
        foreach (var name in new[] { "UIFinishImage", "UIExp", "UIExpLast" }) Engine.Set(manager, name, Ui<Image>(name, t));
        Engine.Set(manager, "Defeat", Placeholder("Defeat"));
        Engine.Set(manager, "Victory", Placeholder("Victory"));
        Engine.Set(manager, "audioSourceMassager", Audio("Typing", spawn.transform, 0.1f));
        Engine.Set(manager, "audioSourceMassager2", Audio("Speaker", spawn.transform, 2));
        foreach (var name in new[] { "audioClipEnemy", "audioClipVictory", "audioClipDefeat" }) Engine.Set(manager, name, Clip(name, 2));
        Engine.Set(manager, "Cooldown", 3f);
        Engine.Set(manager, "ResetTime", 1.5f);
        Engine.Set(manager, "imageText", Ui<Image>("Series", t));
        // There are five placeholder badges for the series image, Series 1 to Series 5.
        var badges = new Sprite[5];
        for (int i = 0; i < 5; i++) badges[i] = Placeholder("Series " + (i + 1));
        Engine.Set(manager, "spritesText", badges);
        Engine.Set(manager, "imageAnimator", Ui<Animator>("SeriesAnimator", t));
        Engine.Set(manager, "OpenWorld", openWorld);
        // There is one LevelSettings per level: Level(5, false) makes 5, and OpenWorld's Level(1,
        // true) makes 1.
        var settings = new object[levels];
        for (int i = 0; i < levels; i++)
        {
            // Every third level has one wave more; the last wave is the boss, except in the second
            // level, whose last wave is a plain one.
            var waves = new object[2 + i / 3];
            // Traced for Level0: i = 0 to 2 give 2 waves and i = 3 and 4 give 3. Level 0 is 3
            // enemies, then a boss wave of 1. Level 1 is 3 and then 4 plain enemies. Level 3 is 3,
            // then 4, then the boss.
            for (int w = 0; w < waves.Length; w++)
                waves[w] = w < waves.Length - 1 || i == 1
                    ? Nested(typeof(SpawnManager), "WaveSettings", "PrefabEnemis", new[] { enemy }, "NumberEnemiesWave", 3 + w, "Cooldown", 1f)
                    : Nested(typeof(SpawnManager), "WaveSettings", "PrefabEnemis", new[] { enemy }, "PrefabBoss", boss, "NumberEnemiesWave", 1, "Cooldown", 1f);
            // Each level allows MaxEnemy 3 and takes the shared pickups on cooldown 6 and debris
            // on cooldown 9. The object array becomes a typed LevelSettings array below.
            settings[i] = Nested(typeof(SpawnManager), "LevelSettings", "waveSettings", ArrayOf(typeof(SpawnManager), "WaveSettings", waves),
                "MaxEnemy", 3, "Bonuses", pickups, "cooldownBonuses", 6f, "Garbage", new[] { debris }, "cooldownGarbage", 9f);
        }
        Engine.Set(manager, "levelSettings", ArrayOf(typeof(SpawnManager), "LevelSettings", settings));
        // The open world uses one wave setting with the enemy and the boss at cooldown 1.5, leaves
        // NumberEnemiesWave unset, and has a boss cooldown of 30. Its bonus and debris values
        // match the levels.
        Engine.Set(manager, "levelOpenWorldSetting", Nested(typeof(SpawnManager), "LevelSettingsOpenWorld",
            "_waveSettings", Nested(typeof(SpawnManager), "WaveSettings", "PrefabEnemis", new[] { enemy }, "PrefabBoss", boss, "Cooldown", 1.5f),
            "cooldownBoss", 30f, "Bonuses", pickups, "cooldownBonuses", 6f, "Garbage", new[] { debris }, "cooldownGarbage", 9f));
        // StartLevel and NextLevel both pass their two ints to dialogs.ActiveDialog.
        foreach (var e in new[] { "StartLevel", "NextLevel" })
            ((UnityEvent<int, int>)Engine.Get(manager, e)).AddListener(dialogs.ActiveDialog);

        var player = Obj("Player");
        player.tag = "Player";
        player.layer = Player;
        // The player has tag Player and layer 8, and starts at y -200, below the spawner.
        player.transform.position = new Vector3(0, -200);
        player.AddComponent<BoxCollider2D>().size = new Vector2(16, 16);
        var hp = player.AddComponent<Health>();
        Engine.Set(hp, "hero", heroes.Player);
        // The player has 100 health, full at start, and its health text and bar live on the
        // canvas.
        Engine.Set(hp, "_maxhealth", 100);
        Engine.Set(hp, "_health", 100);
        Engine.Set(hp, "time", 2f);
        Engine.Set(hp, "textHealth", Ui<Text>("PlayerHealth", t));
        Engine.Set(hp, "lineHealth", Ui<Image>("PlayerHealthLine", t));
        var hero = player.AddComponent<Player>();
        Engine.Set(hero, "collider", player.GetComponent<BoxCollider2D>());
        Engine.Set(hero, "health", hp);
        Engine.Set(hero, "speed", 10f);
        Engine.Set(hero, "head", Ui<Image>("Head", t));
        // There are three head sprites for the normal state and three for attacking.
        Engine.Set(hero, "spritesHead", new[] { Placeholder("Head 0"), Placeholder("Head 1"), Placeholder("Head 2") });
        Engine.Set(hero, "spritesHeadAttack", new[] { Placeholder("Attack 0"), Placeholder("Attack 1"), Placeholder("Attack 2") });
        var contact = player.AddComponent<AudioSource>();
        // The contact sound plays for every trigger that enters the player, whatever it is,
        // through the Events component's OnTriggerEnter event.
        contact.clip = Clip("Contact", 0.3f);
        ((UnityEvent<Collider2D>)Engine.Get(player.AddComponent<Events>(), "OnTriggerEnter")).AddListener(c => contact.Play());
        var bonuses = player.AddComponent<BonusManager>();
        Engine.Set(bonuses, "uiBonuses", Ui<RectTransform>("Bonuses", t));
        Engine.Set(bonuses, "player", hero);
        // There are four image slots for bonus icons, next to the Bonuses area.
        Engine.Set(bonuses, "bonusesImage", new[] { Ui<Image>("Bonus 1", t), Ui<Image>("Bonus 2", t), Ui<Image>("Bonus 3", t), Ui<Image>("Bonus 4", t) });

        var background = Obj("Background");
        var layers = new object[3];
        // The layers get Distance 2, 4 and 6 from 2 times (i + 1), all with Scale 270.
        for (int i = 0; i < layers.Length; i++)
            layers[i] = Nested(typeof(Platformer.Parallax), "Layer", "tile", Child("Layer " + i, background.transform).transform, "Distance", 2f * (i + 1), "Scale", 270f);
        Engine.Set(background.AddComponent<Platformer.Parallax>(), "_layers", ArrayOf(typeof(Platformer.Parallax), "Layer", layers));
        Engine.Set(background.GetComponent<Platformer.Parallax>(), "speed", 10f);

        // The roots wake in this order, so the canvas with the menu and dialogs, then the
        // background and the player, are awake before the SpawnManager, which holds the menu and
        // dialogs.
        canvas.SetActive(true);
        background.SetActive(true);
        player.SetActive(true);
        spawn.SetActive(true);
    }

    static void Store(UIMenu menu, Transform t)
    {
        // The four store panels start hidden, each with a button named after it, except ItemMenu,
        // whose button is stored as ItemMenuButtonBuy.
        Engine.Set(menu, "EnableInventory", true);
        foreach (var name in new[] { "NoMoney", "Buy", "Dressed", "ItemMenu" })
        {
            Engine.Set(menu, name, Menu(name, t));
            Engine.Set(menu, name == "ItemMenu" ? "ItemMenuButtonBuy" : name + "Button", Child(name + "Button", t));
        }
        Engine.Set(menu, "ItemIcon", Ui<Image>("ItemIcon", t));
        Engine.Set(menu, "ItemName", Ui<Text>("ItemName", t));
        Engine.Set(menu, "ItemDiscrirtion", Ui<Text>("ItemDiscrirtion", t));
        Engine.Set(menu, "ItemPrice", Ui<Text>("ItemPrice", t));
        Engine.Set(menu, "ItemButton", Ui<Text>("ItemButton", t));
        Engine.Set(menu, "storeBackButton", Child("StoreBack", t));
        Engine.Set(menu, "storeNextButton", Child("StoreNext", t));
        var tabs = new[] { Ui<Image>("Weapons", t), Ui<Image>("Bonuses", t), Ui<Image>("Skins", t) };
        // Only the Weapons tab image starts enabled.
        tabs[1].enabled = tabs[2].enabled = false;
        Engine.Set(menu, "ButtonsPanelsImage", tabs);

        // One click sound, a 0.1 second clip, is shared by every slot.
        var click = Child("Click", t).AddComponent<AudioSource>();
        click.clip = Clip("Click", 0.1f);
        var slots = new List<WeaponStoreUI>();
        for (int i = 0; i < 5; i++)
        {
            var slot = Ui<WeaponStoreUI>("Slot " + i, t);
            Engine.Set(slot, "Icon", slot.gameObject.AddComponent<Image>());
            Engine.Set(slot, "_uiMenu", menu);
            Engine.Set(slot, "_audioSource", click);
            slots.Add(slot);
        }
        Engine.Set(menu, "waeponUIInventory", slots);
        // There is one worn-weapon slot for each weapon type in the catalogue: Central, Lateral
        // and Extreme. IconNull is the Empty placeholder.
        foreach (var name in new[] { "ItemsDressedCentral", "ItemsDressedLateral", "ItemsDressedExtreme" })
        {
            var slot = Ui<WeaponStorePlayerUI>(name, t);
            Engine.Set(slot, "Icon", slot.gameObject.AddComponent<Image>());
            Engine.Set(slot, "IconNull", Placeholder("Empty"));
            Engine.Set(slot, "_uiMenu", menu);
            Engine.Set(slot, "_audioSource", click);
            Engine.Set(menu, name, slot);
        }
        var hangar = Ui<RectTransform>("Hangar", t);
        // Hangar sits at (120, -30) from its anchors, with PlayerWeaponsUI inside it.
        hangar.anchoredPosition = new Vector2(120, -30);
        Engine.Set(menu, "PlayerWeaponsUI", Ui<RectTransform>("PlayerWeaponsUI", hangar));
    }

    static void Leaderboard(Transform t)
    {
        var panel = Child("Leaderboard", t);
        // The panel stays inactive while its parts are made and is activated again at the end. It
        // still waits for the canvas, which MainMenu activates.
        panel.SetActive(false);
        // The row is a template: it is set up, turned off so it is not shown itself, and given to
        // the leaderboard as waeponUIInventoryPrefab.
        var row = Ui<LeaderboardUI>("Row", panel.transform);
        row.Icon = row.gameObject.AddComponent<Image>();
        Engine.Set(row, "Name", Ui<Text>("Name", row.transform));
        Engine.Set(row, "Index", Ui<Text>("Index", row.transform));
        Engine.Set(row, "Score", Ui<Text>("Score", row.transform));
        Engine.Set(row, "_rectTransform", row.transform);
        row.gameObject.SetActive(false);
        var board = panel.AddComponent<Leaderboard>();
        Engine.Set(board, "waeponUIInventoryPrefab", row);
        Engine.Set(board, "RectTransformInventoryContent", Ui<RectTransform>("Content", panel.transform));
        panel.SetActive(true);
    }
}
