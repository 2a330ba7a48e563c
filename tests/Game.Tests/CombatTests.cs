using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CombatTests : GameTest
{
    static int Count(string name) { return Object.FindObjectsOfType<Transform>().Count(t => t.name == name); }
    static Player Hero { get { return Player.GetPlayers()[0]; } }

    /// <summary>Dresses the items, loads Level0 and lets its opening dialog pass.</summary>
    static void ToLevel(params string[] dressed) { ToLevel(0, dressed); }
    static void ToLevel(int experience, params string[] dressed)
    {
        StartToMenu();
        Data.SetPlayerExperience(experience);
        foreach (var key in dressed)
        {
            // First throws when no weapon or bonus in the store has the key, so a misspelt item
            // name fails the test during setup.
            var item = Data.GetItemsStoreWeapons().Concat(Data.GetItemsStoreBonuses()).First(i => i.Key == key);
            item.Storage = GameManager.Item.TypePurchase.NotDressed;
            Data.DressedPlayerInventory(item);
        }
        ToScene("Level0");
        Engine.RunSeconds(2);
        Press(KeyCode.Space);
    }

    static Health Target(heroes hero, int health, Vector3 position)
    {
        var go = Scenes.Obj("Target");
        go.transform.position = position;
        go.AddComponent<BoxCollider2D>().size = new Vector2(60, 20);
        var hp = go.AddComponent<Health>();
        Engine.Set(hp, "hero", hero);
        Engine.Set(hp, "_maxhealth", health);
        // Both maximum and current health get the same value, so the target starts full; with 100
        // a hit that leaves 60 counts 40 as damage.
        Engine.Set(hp, "_health", health);
        Engine.Set(hp, "sprite", go.AddComponent<SpriteRenderer>());
        return hp;
    }

    [Fact]
    public void PlayerFliesInMovesFiresAndDies()
    {
        StartToMenu();
        foreach (var key in new[] { "Blaster", "Twin Guns" })
        {
            var item = Data.GetItemsStoreWeapons().First(i => i.Key == key);
            item.Storage = GameManager.Item.TypePurchase.NotDressed;
            Data.DressedPlayerInventory(item);
        }
        GameManager.LoadScane("Level0");
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Level0", 3));
        // Names are sorted, so the order in which the weapons are attached does not matter;
        // Standart is there although only Blaster and Twin Guns were dressed.
        Assert.Equal(new[] { "Blaster(Clone)", "Standart(Clone)", "Twin Guns(Clone)" }, Hero.transform.Cast<Transform>().Select(c => c.name).OrderBy(n => n));
        Engine.RunSeconds(0.5f);
        // The hero flies in from below: between -160 and -120 after half a second, and settled
        // between -90 and -80 after two seconds.
        Assert.InRange(Hero.transform.position.y, -160, -120);
        Engine.RunSeconds(1.5f);
        Assert.InRange(Hero.transform.position.y, -90, -80);
        Input.SetAxis("Horizontal", 1);
        Engine.RunSeconds(0.5f);
        Assert.InRange(Hero.transform.position.x, 10, 40);
        Engine.RunSeconds(6);
        // After 6.5 seconds of full right input the hero is held at x 220 exactly.
        Assert.Equal(220f, Hero.transform.position.x);
        Input.SetAxis("Horizontal", 0);

        var head = (Image)Field(Hero, "head");
        Input.SetButton("Fire2", true);
        Engine.RunSeconds(0.5f);
        // Fire2 alone fires the Blaster (one or two shots in half a second) but no Twin Guns shot,
        // and it shows the Head 2 sprite.
        Assert.Equal((0, "Head 2"), (Count("Twin Guns Shot(Clone)"), head.sprite.name));
        Assert.InRange(Count("Blaster Shot(Clone)"), 1, 2);
        Input.SetButton("Fire2", false);
        Input.SetButton("Fire1", true);
        Engine.RunSeconds(0.5f);
        Assert.InRange(Count("Twin Guns Shot(Clone)"), 2, 3);
        Assert.Equal("Attack 2", head.sprite.name);
        Input.SetButton("Fire1", false);
        Hero.Health().health = 50;
        Engine.RunFrames(1);
        // Dropping to 50 health changes the head sprite to Head 1 within one frame.
        Assert.Equal("Head 1", head.sprite.name);

        var second = Object.Instantiate(Hero.gameObject).transform;
        Input.SetAxis("Horizontal", -1);
        Engine.RunSeconds(0.5f);
        // The copy made by Instantiate ignores the Horizontal axis and stays at 220, while the
        // Horizontal_1 axis moves it left.
        Assert.Equal(220f, second.position.x);
        Input.SetAxis("Horizontal_1", -1);
        Engine.RunSeconds(0.5f);
        Assert.True(second.position.x < 220f);

        // Kept in a local so the checks below stay on this object even if GetPlayers()[0] names
        // another one after the death.
        var player = Hero;
        player.Health().health = 0;
        Engine.RunFrames(2);
        Assert.Equal(1, Data.NumberOfDeaths);
        Assert.False(((Collider2D)Field(player, "collider")).enabled);
        Engine.RunFrames(3);
        // Three frames after death the player is either destroyed, which compares equal to null,
        // or shrinking below scale 1; the death tally stays at 1.
        Assert.True(player == null || player.transform.localScale.x < 1);
        Assert.Equal(1, Data.NumberOfDeaths);
    }

    [Fact]
    public void ProjectilesHitWhatHasHealthAndTimeOut()
    {
        ToLevel("Blaster");
        var target = Target(heroes.Enemy, 100, Hero.transform.position + new Vector3(0, 80));
        target.gameObject.SetActive(true);
        int damage = Data.NumberOfDamage;
        Input.SetButton("Fire2", true);
        Engine.RunSeconds(1);
        Input.SetButton("Fire2", false);
        Assert.InRange(target.health, 40, 70);
        // The damage tally grows by exactly the health lost: a target left at 55 has added 45.
        Assert.Equal(100 - target.health, Data.NumberOfDamage - damage);
        var shot = Object.FindObjectsOfType<Movemet>().FirstOrDefault(m => m.name == "Blaster Shot(Clone)");
        // Any Blaster shot still flying sits on a whole-number y.
        Assert.True(shot == null || shot.transform.position.y % 1 == 0);

        Object.Destroy(target.gameObject);
        Press("Fire2");
        // With the target gone, one press makes exactly one shot, and that shot is gone after 3.1
        // seconds.
        Assert.Equal(1, Count("Blaster Shot(Clone)"));
        Engine.RunSeconds(3.1f);
        Assert.Equal(0, Count("Blaster Shot(Clone)"));
        // Destroying the clones leaves the prefab they were made from in place.
        Assert.True(Scenes.Prefabs["Blaster Shot"] != null);
    }

    [Fact]
    public void EnemiesFlyInAttackAndCountTheirDeathOnce()
    {
        ToLevel();
        Assert.True(Engine.RunUntil(() => SpawnManager.spawnManager.Enemy.Count > 0, 10));
        var enemy = SpawnManager.spawnManager.Enemy[0].GetComponent<Enemy>();
        Assert.Equal(40, enemy.Health().Maxhealth);
        // Waits until the enemy's private start flag clears, after which it hovers with y between
        // 108 and 122.
        Assert.True(Engine.RunUntil(() => !(bool)Field(enemy, "start"), 10));
        Assert.InRange(enemy.transform.position.y, 108, 122);
        Engine.RunSeconds(3);
        Assert.True(Count("EnemyShot(Clone)") > 0);

        enemy.Health().health = 0;
        Engine.RunFrames(3);
        // One kill gives 20 experience and brings the score to 120; two more frames must not count
        // it again.
        Assert.Equal((1, 20, 120), (Data.NumberOfKills, Data.PlayerExperience, Data.PlayerScore));
        Assert.True(enemy.transform.localScale.x < 1);
        Engine.RunSeconds(1);
        Assert.True(enemy == null);
        Assert.Equal(1, Data.NumberOfKills);
    }

    [Fact]
    public void DroneHuntsEnemiesUntilItsBonusEnds()
    {
        ToLevel();
        var prefab = Scenes.Prefabs["Drone Bonus"];
        // The prefab's Duration is set before AddBonusPrefab, so the drone made from it lasts
        // about 10 seconds: 6 seconds of hunting and then 4 more leave it at 0 health.
        Engine.Set(prefab.GetComponent<DronBonus>(), "Duration", 10f);
        Hero.GetComponent<BonusManager>().AddBonusPrefab(prefab);
        var drone = Object.FindAnyObjectByType<Dron>();
        Assert.Equal(-175f, drone.transform.position.y);
        Assert.True(Engine.RunUntil(() => Field(drone, "transformEnemyAttack") != null, 10));
        var enemy = (Transform)Field(drone, "transformEnemyAttack");
        Assert.Same(enemy, Field(drone.GetComponent<LookAt>(), "TransformGoal"));
        var hp = enemy.GetComponent<Health>();
        bool fired = false;
        // The condition always returns false, so RunUntil runs the full 6 seconds; each step pins
        // the enemy at x -120 and refills its health so it survives, and records whether any Shot
        // clone appeared.
        Engine.RunUntil(() =>
        {
            enemy.position = new Vector3(-120, enemy.position.y);
            hp.health = hp.Maxhealth;
            fired |= Count("Shot(Clone)") > 0;
            return false;
        }, 6);
        Assert.True(fired);
        // The drone has followed the pinned enemy to within 5 units of x -120.
        Assert.InRange(drone.transform.position.x, -125, -115);
        Engine.RunSeconds(4);
        Assert.Equal(0, drone.Health().health);
    }

    [Fact]
    public void HealthClampsTalliesFlashesAndRewardsOnce()
    {
        // Starts straight from StartScane without ToLevel, so only the objects built here take
        // part.
        Engine.Start("StartScane");
        Engine.RunFrames(1);
        var enemy = Target(heroes.Enemy, 50, Vector3.zero);
        var text = enemy.gameObject.AddComponent<Text>();
        var ui = Scenes.Menu("HealthBar", enemy.transform);
        ui.SetActive(true);
        Engine.Set(enemy, "textHealth", text);
        Engine.Set(enemy, "ParentUIHealth", ui);
        Engine.Set(enemy, "prefab", Scenes.Prefab("Sparkle"));
        enemy.Count = 30;
        Engine.Set(enemy, "time", 0.5f);
        enemy.gameObject.SetActive(true);
        enemy.health -= 20;
        // 50 minus 20 shows "30" in the health text and adds 20 to the damage tally.
        Assert.Equal(("30", 20), (text.text, Data.NumberOfDamage));
        Engine.RunFrames(1);
        enemy.health += 100;
        // Healing by 100 clamps at the maximum of 50 and adds nothing to the damage tally.
        Assert.Equal((50, 20), (enemy.health, Data.NumberOfDamage));
        Engine.RunFrames(5);
        // A few frames after the hit the sprite's alpha is below 1.
        Assert.True(((SpriteRenderer)Field(enemy, "sprite")).color.a < 1);

        var player = Target(heroes.Player, 100, Vector3.zero);
        player.gameObject.SetActive(true);
        player.health -= 30;
        player.health += 10;
        Assert.Equal((100, 80, 40), (player.Maxhealth, player.health, Data.NumberOfDamage));

        enemy.health -= 999;
        Engine.RunFrames(1);
        // 999 damage clamps health at 0; the kill gives 30 experience and a score of 130, one
        // Sparkle appears, and the health bar stops blocking raycasts.
        Assert.Equal((0, 30, 130, 1), (enemy.health, Data.PlayerExperience, Data.PlayerScore, Count("Sparkle(Clone)")));
        Assert.False(ui.GetComponent<CanvasGroup>().blocksRaycasts);
        enemy.health = 20;
        Engine.RunFrames(3);
        // Writing health after death neither revives the enemy nor rewards again: health is back
        // at 0 and experience stays 30.
        Assert.Equal((0, 30), (enemy.health, Data.PlayerExperience));
        Engine.RunSeconds(0.5f);
        // Half a second later, the value written to its time field, the enemy object is destroyed.
        Assert.True(enemy == null);
        player.health -= 80;
        Engine.RunFrames(1);
        // Damage taken by a player gives no experience.
        Assert.Equal(30, Data.PlayerExperience);
    }

    [Fact]
    public void PickupsHealScoreAndGiveABonus()
    {
        ToLevel();
        Hero.Health().health = 50;
        var at = Hero.transform.position;
        Object.Instantiate(Scenes.Prefabs["Heal"], at, Quaternion.identity);
        Engine.RunFrames(2);
        // The Heal pickup raises health from 50 to 80, is used up in two frames and leaves one
        // Sparkle.
        Assert.Equal((80, 0, 1), (Hero.Health().health, Count("Heal(Clone)"), Count("Sparkle(Clone)")));
        Object.Instantiate(Scenes.Prefabs["Coins"], at, Quaternion.identity);
        Engine.RunFrames(2);
        Assert.InRange(Data.PlayerScore, 105, 114);
        Object.Instantiate(Scenes.Prefabs["Bonus Box"], at, Quaternion.identity);
        Engine.RunFrames(2);
        // The Bonus Box adds exactly one entry to the manager's private bonuses list and is itself
        // removed.
        Assert.Single((System.Collections.Generic.List<Bonus>)Field(Hero.GetComponent<BonusManager>(), "bonuses"));
        Assert.Equal(0, Count("Bonus Box(Clone)"));
    }

    [Fact]
    public void BonusesHoldHealOrRefundAndShowTheirTime()
    {
        ToLevel(1200, "Armor Plating", "Repair Kit");
        // Armor Plating and Repair Kit dressed at 1200 experience start the hero at 140 health
        // with no damage counted.
        Assert.Equal((140, 0), (Hero.Health().health, Data.NumberOfDamage));
        var manager = Hero.GetComponent<BonusManager>();
        var strip = (RectTransform)Field(manager, "uiBonuses");
        // Two bonus icons make the strip 32 wide; each extra icon adds 16, so Armor makes it 48.
        Assert.Equal(32f, strip.sizeDelta.x);
        Hero.Health().health = 133;
        Engine.RunFrames(1);
        // From 133 the hero is back at 136 one frame later.
        Assert.Equal(136, Hero.Health().health);
        Engine.RunSeconds(1.1f);
        // Over a further 1.1 seconds health rises by one to two times the player level.
        Assert.InRange(Hero.Health().health, 136 + Data.PlayerLevel, 136 + 2 * Data.PlayerLevel);
        foreach (int value in new[] { 100, 140, 120 })
        {
            Hero.Health().health = value;
            Engine.RunFrames(1);
        }
        // After being set to 100, 140 and then 120, health ends between 130 and 132.
        Assert.InRange(Hero.Health().health, 130, 132);

        var armor = Scenes.Prefabs["Armor"];
        manager.AddBonusPrefab(armor);
        Assert.Equal(48f, strip.sizeDelta.x);
        var hp = Hero.Health();
        for (int i = 0; i < 3; i++)
        {
            hp.health -= 10;
            Engine.RunFrames(1);
        }
        Engine.RunFrames(2);
        // Three hits of 10 use up the Armor bonus, and its icon leaves the strip, which is 32 wide
        // again.
        Assert.Equal(32f, strip.sizeDelta.x);
        var icons = (Image[])Field(manager, "bonusesImage");
        Assert.Equal("Armor Plating", icons[0].sprite.name);

        manager.AddBonusPrefab(Scenes.Prefabs["Regeneration"]);
        hp.health = 10;
        Engine.RunFrames(1);
        int healed = hp.health;
        Engine.RunSeconds(1);
        Assert.InRange(hp.health - healed, 2, 6);
        // One second into Regeneration health has risen by 2 to 6 and its icon's fill is between
        // 0.7 and 0.85.
        Assert.InRange(icons[2].fillAmount, 0.7f, 0.85f);
        Engine.RunSeconds(5);
        Assert.Equal(32f, strip.sizeDelta.x);

        // Capped at 20 frames so the test ends even if Death never reports true.
        for (int i = 0; i < 20 && !hp.Death(); i++)
        {
            hp.health = 0;
            Engine.RunFrames(1);
        }
        Engine.RunFrames(3);
        // Once the hero dies, every Bonus object is destroyed.
        Assert.Empty(Object.FindObjectsOfType<Bonus>());
    }

    [Fact]
    public void LookAtTurnsToAPlayerAndEventsRelayMessages()
    {
        ToLevel();
        var look = Scenes.Obj("Turret");
        Engine.Set(look.AddComponent<LookAt>(), "goal", heroes.Player);
        Engine.Set(look.GetComponent<LookAt>(), "speed", 5f);
        look.SetActive(true);
        Engine.RunSeconds(2);
        // After two seconds at speed 5 the turret faces between 170 and 190 degrees.
        Assert.InRange(look.transform.eulerAngles.z, 170, 190);

        var contact = Hero.GetComponent<AudioSource>();
        contact.Stop();
        Object.Instantiate(Scenes.Prefabs["Coins"], Hero.transform.position, Quaternion.identity);
        Engine.RunFrames(2);
        Assert.True(contact.isPlaying);
        contact.Stop();
        Hero.GetComponent<Events>().enabled = false;
        Object.Instantiate(Scenes.Prefabs["Coins"], Hero.transform.position, Quaternion.identity);
        Engine.RunFrames(2);
        // With the hero's Events component disabled, collecting coins no longer starts its
        // AudioSource.
        Assert.False(contact.isPlaying);
    }
}
