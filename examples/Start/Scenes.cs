// The host's part of Unity: the game's scenes as their scene files would hold them. Each builder
// creates the scene's objects inactive, sets their serialized fields as the Inspector does, then
// activates them, so Awake sees the scene's values. Art is blank placeholders.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>Registers the scenes in build order.</summary>
    public static void Register()
    {
        Engine.AddScene("StartScane", StartScane);
        Engine.AddScene("MainMenu", MainMenu);
    }

    public static Sprite Placeholder(string name)
    {
        var sprite = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>An inactive object, optionally under a parent; Activate wakes it.</summary>
    public static GameObject Obj(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>An active child, for the parts of a root that is activated at the end.</summary>
    public static GameObject Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    public static T Ui<T>(string name, Transform parent) where T : Component
    {
        var go = Child(name, parent);
        go.AddComponent<RectTransform>();
        return go.AddComponent<T>();
    }

    public static GameObject Menu(string name, Transform parent)
    {
        var go = Child(name, parent);
        go.AddComponent<RectTransform>();
        go.AddComponent<CanvasGroup>().alpha = 0;
        go.SetActive(false);
        return go;
    }

    public static GameManager.Item Item(string key, GameManager.Item.TypeItem type, int price, int level, GameObject prefab)
    {
        var item = new GameManager.Item();
        var ui = Engine.Prefab(key + " UI");
        ui.AddComponent<RectTransform>();
        ui.AddComponent<Image>().sprite = Placeholder(key);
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
    public static GameObject Projectile(string name, int damage, float speed)
    {
        var p = Engine.Prefab(name);
        Engine.Set(p.AddComponent<Movemet>(), "velocity", new Vector2(0, speed));
        Engine.Set(p.GetComponent<Movemet>(), "movUp", true);
        Engine.Set(p.AddComponent<Damage>(), "damage", damage);
        Engine.Set(p.GetComponent<Damage>(), "destroy", true);
        Engine.Set(p.AddComponent<DestroyTimer>(), "Timer", 3f);
        p.AddComponent<BoxCollider2D>().isTrigger = true;
        return p;
    }

    public static GameObject WeaponPrefab(string name, GameObject projectile, float cooldown)
    {
        var w = Engine.Prefab(name);
        Engine.Set(w.AddComponent<Weapon>(), "projectile", projectile);
        Engine.Set(w.GetComponent<Weapon>(), "cooldown", cooldown);
        return w;
    }

    public static GameObject Skin(string name)
    {
        var s = Engine.Prefab(name);
        s.AddComponent<SpriteRenderer>().sprite = Placeholder(name);
        return s;
    }

    public static GameObject BonusPrefab<T>(string name, float duration) where T : Bonus
    {
        var b = Engine.Prefab(name);
        Engine.Set(b.AddComponent<T>(), "Duration", duration);
        Engine.Set(b.GetComponent<T>(), "Icon", Placeholder(name));
        return b;
    }

    /// <summary>The game's catalogue: weapons of each slot, bonuses and skins.</summary>
    public static void Catalogue(GameManager gm)
    {
        var shot = Projectile("Shot", 10, 300);
        var weapons = new List<GameManager.Item>
        {
            Item("Blaster", GameManager.Item.TypeItem.Central, 50, 0, WeaponPrefab("Blaster", shot, 0.3f)),
            Item("Twin Guns", GameManager.Item.TypeItem.Lateral, 80, 0, WeaponPrefab("Twin Guns", shot, 0.2f)),
            Item("Rockets", GameManager.Item.TypeItem.Extreme, 150, 1, WeaponPrefab("Rockets", shot, 1f)),
            Item("Laser", GameManager.Item.TypeItem.Central, 300, 2, WeaponPrefab("Laser", shot, 0.1f)),
            Item("Cannons", GameManager.Item.TypeItem.Lateral, 200, 1, WeaponPrefab("Cannons", shot, 0.5f)),
            Item("Mines", GameManager.Item.TypeItem.Extreme, 120, 0, WeaponPrefab("Mines", shot, 1.5f)),
        };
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
        skins[0].Storage = GameManager.Item.TypePurchase.Dressed;
        Engine.Set(gm, "_itemsWeapons", weapons);
        Engine.Set(gm, "_itemsBonuses", bonuses);
        Engine.Set(gm, "_itemsSkins", skins);
    }

    /// <summary>The first scene: the game manager with its catalogue, a camera, the UI manager.</summary>
    public static void StartScane()
    {
        var gm = Obj("GameManager");
        Catalogue(gm.AddComponent<GameManager>());
        gm.SetActive(true);
        Camera();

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
        var go = Obj("Main Camera");
        go.AddComponent<Camera>();
        var ppc = go.AddComponent<PixelPerfectCamera>();
        Engine.Set(ppc, "ShaderVHSEffect", Shader.Find("Hidden/VHS") ?? Shader.Add("Hidden/VHS"));
        Engine.Set(ppc, "VHS", new MovieTexture { name = "VHS" });
        go.SetActive(true);
        return ppc;
    }

    /// <summary>The main menu: player panel, settings, chapter map, store and leaderboard.</summary>
    public static void MainMenu()
    {
        Camera();
        var es = Obj("EventSystem");
        var eventSystem = es.AddComponent<EventSystem>();
        es.SetActive(true);

        var canvas = Obj("Canvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();
        canvas.AddComponent<PixelPerfectUI>();
        var t = canvas.transform;
        var menu = canvas.AddComponent<UIMenu>();
        var play = Child("Play", t);
        Engine.Set(menu, "eventSystem", eventSystem);
        Engine.Set(menu, "StartCurrentSelectedGameObject", play);

        Engine.Set(menu, "EnablePlayer", true);
        Engine.Set(menu, "NamePlayer", Ui<Text>("NamePlayer", t));
        Engine.Set(menu, "IconPlayer", Ui<Image>("IconPlayer", t));
        Engine.Set(menu, "CountPlayer", Ui<Text>("CountPlayer", t));
        Engine.Set(menu, "LevelPlayer", Ui<Text>("LevelPlayer", t));
        Engine.Set(menu, "ExpPlayer", Ui<Image>("ExpPlayer", t));

        Engine.Set(menu, "EnableSettings", true);
        Engine.Set(menu, "ScreenResolutionsUI", Ui<Dropdown>("Resolution", t));
        Engine.Set(menu, "LanguageUI", Ui<Dropdown>("Language", t));
        ((Dropdown)Engine.Get(menu, "LanguageUI")).AddOptions(new List<string> { "English", "Русский", "Español" });
        Engine.Set(menu, "FullScreenUI", Ui<Toggle>("FullScreen", t));
        Engine.Set(menu, "GlitchUI", Ui<Toggle>("Glitch", t));
        Engine.Set(menu, "SoundUI", Ui<Slider>("Sound", t));
        var intensity = Ui<Slider>("Intensity", t);
        intensity.maxValue = 9;
        intensity.wholeNumbers = true;
        Engine.Set(menu, "IntensityUI", intensity);

        Engine.Set(menu, "EnableLevels", true);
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

        Store(menu, t);
        Leaderboard(t);
        canvas.SetActive(true);
    }

    static void Store(UIMenu menu, Transform t)
    {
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
        tabs[1].enabled = tabs[2].enabled = false;
        Engine.Set(menu, "ButtonsPanelsImage", tabs);

        var click = Child("Click", t).AddComponent<AudioSource>();
        click.clip = AudioClip.Create("Click", 4410, 1, 44100, false);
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
        foreach (var name in new[] { "ItemsDressedCentral", "ItemsDressedLateral", "ItemsDressedExtreme" })
        {
            var slot = Ui<WeaponStorePlayerUI>(name, t);
            Engine.Set(slot, "Icon", slot.gameObject.AddComponent<Image>());
            Engine.Set(slot, "IconNull", Placeholder("Empty"));
            Engine.Set(slot, "_uiMenu", menu);
            Engine.Set(slot, "_audioSource", click);
            Engine.Set(menu, name, slot);
        }
        Engine.Set(menu, "PlayerWeaponsUI", Ui<RectTransform>("PlayerWeaponsUI", t));
    }

    static void Leaderboard(Transform t)
    {
        var panel = Child("Leaderboard", t);
        panel.SetActive(false);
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
