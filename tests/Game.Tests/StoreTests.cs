/*
 * Exercises the menu store through UIMenu's public buttons and reads its private widgets through
 * Field. It covers the per-tab lists shown five at a time, the item detail panel, buying,
 * dressing, replacing and removing items, and the weapon previews. Act clicks an item, checks that
 * the detail panel opens with the expected button label, presses the shared buy/remove button,
 * runs 30 frames and expects the panel to have closed. Data setters give the player enough score
 * or experience before purchases that would otherwise be refused.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoreTests : GameTest
{
    UIMenu menu;
    /// <summary>
    /// Reads a private field of the UIMenu currently in the scene and casts it to T.
    /// </summary>
    static T Get<T>(string field) { return (T)Field(Find<UIMenu>(), field); }
    static List<WeaponStoreUI> Slots { get { return Get<List<WeaponStoreUI>>("waeponUIInventory"); } }
    /// <summary>
    /// Only active slots count, so this is the current page's item keys in slot order.
    /// </summary>
    static string[] Shown { get { return Slots.Where(s => s.gameObject.activeSelf).Select(s => s.item.Key).ToArray(); } }
    /// <summary>
    /// First throws if no active slot on the current page has that key.
    /// </summary>
    static WeaponStoreUI Slot(string key) { return Slots.First(s => s.gameObject.activeSelf && s.item.Key == key); }
    static string Icon(string slot) { return ((Image)Field(Get<WeaponStorePlayerUI>(slot), "Icon")).sprite.name; }

    void Act(System.Action click, string expectedButton)
    {
        click();
        Assert.True(Get<GameObject>("ItemMenu").activeSelf);
        Assert.Equal(expectedButton, Get<Text>("ItemButton").text);
        menu.BuyRemoveDressedItemButton();
        // The 30 frames give the panel time to close before the check.
        Engine.RunFrames(30);
        Assert.False(Get<GameObject>("ItemMenu").activeSelf);
    }

    [Fact]
    public void BuyDressReplaceAndRemoveThroughTheMenu()
    {
        StartToMenu();
        menu = Find<UIMenu>();
        Assert.Equal(new[] { "Blaster", "Twin Guns", "Rockets", "Laser", "Cannons" }, Shown);
        Slot("Blaster").ClickButton();
        // Blaster costs 50 and the player starts with 100, so buying it leaves 50 and dresses it
        // in the central mount at once.
        Assert.Equal("Price:\n<color=white>50$</color>", Get<Text>("ItemPrice").text);
        Assert.Equal("Blaster", Get<Image>("ItemIcon").sprite.name);
        Assert.Equal(("Blaster", "A steady gun for the central mount."), (Get<Text>("ItemName").text, Get<Text>("ItemDiscrirtion").text));
        menu.BuyRemoveDressedItemButton();
        Assert.True(Get<GameObject>("Buy").activeSelf);
        Assert.Equal(("Blaster", 50), (Data.GetItemsDressedCentral().Key, Data.PlayerScore));
        Assert.Equal("Blaster", Icon("ItemsDressedCentral"));
        // The bought item leaves the list, and Mines moves up from the second page into the fifth
        // slot.
        Assert.Equal(new[] { "Twin Guns", "Rockets", "Laser", "Cannons", "Mines" }, Shown);
        var previews = Get<RectTransform>("PlayerWeaponsUI");
        // Previews appear one frame later; the Blaster preview and the default "Standart" preview
        // both sit at the container's position.
        Engine.RunFrames(1);
        Assert.Equal(new[] { "Blaster UI(Clone)", "Standart UI(Clone)" }, previews.Cast<Transform>().Select(c => c.name).OrderBy(n => n));
        Assert.All(previews.Cast<Transform>(), c => Assert.Equal(previews.position, c.position));

        // With this experience and score the Laser becomes buyable, unlike at the start of the
        // other test.
        Data.SetPlayerExperience(1200);
        Data.SetPlayerScore(300);
        Act(Slot("Laser").ClickButton, "Buy");
        Assert.Equal("Laser", Data.GetItemsDressedCentral().Key);
        // Buying Laser takes the central mount, and Blaster returns to the list in Laser's former
        // third place.
        Assert.Equal(new[] { "Twin Guns", "Rockets", "Blaster", "Cannons", "Mines" }, Shown);
        // Clicking an owned item offers Replace, which puts Blaster back in the central mount and
        // returns Laser to the list.
        Act(Slot("Blaster").ClickButton, "Replace");
        Assert.Equal("The central weapon", Get<Text>("ItemPrice").text);
        Assert.True(Get<GameObject>("Dressed").activeSelf);
        Assert.Equal(new[] { "Twin Guns", "Rockets", "Laser", "Cannons", "Mines" }, Shown);

        Act(Get<WeaponStorePlayerUI>("ItemsDressedCentral").ClickButton, "Remove");
        // Removing empties the central mount, shows the "Empty" icon and puts Blaster first in the
        // list; a frame later only the Standart preview remains.
        Assert.Null(Data.GetItemsDressedCentral());
        Assert.Equal("Empty", Icon("ItemsDressedCentral"));
        Assert.Equal("Blaster", Shown[0]);
        Engine.RunFrames(1);
        Assert.Equal(new[] { "Standart UI(Clone)" }, previews.Cast<Transform>().Select(c => c.name));

        // On tab 2, buying Red Baron stores it as NotDressed, and Remove leaves Standart as the
        // dressed skin.
        menu.StorePanelButton(2);
        Data.SetPlayerScore(100);
        Act(Slot("Red Baron").ClickButton, "Buy");
        Assert.Equal(GameManager.Item.TypePurchase.NotDressed, Data.GetItemsStoreSkins()[0].Storage);
        Act(Slot("Red Baron").ClickButton, "Remove");
        Assert.Equal("Standart", Data.GetItemsDressedSkin().Key);

        // Clicking the empty lateral slot opens no item panel.
        Get<WeaponStorePlayerUI>("ItemsDressedLateral").ClickButton();
        Assert.False(Get<GameObject>("ItemMenu").activeSelf);
    }

    [Fact]
    public void TooPoorOrTooLowALevelBuysNothing()
    {
        StartToMenu();
        menu = Find<UIMenu>();
        // Straight after start the Laser cannot be bought, and the NoMoney notice is shown.
        Act(Slot("Laser").ClickButton, "Buy");
        Assert.True(Get<GameObject>("NoMoney").activeSelf);
        Data.SetPlayerScore(100);
        // Rockets is refused here: it stays NotPurchased while the score reads 200.
        Act(Slot("Rockets").ClickButton, "Buy");
        Assert.Equal((200, GameManager.Item.TypePurchase.NotPurchased), (Data.PlayerScore, Slot("Rockets").item.Storage));
        // On tab 1, buying Scavenger adds it to the active bonuses, and Remove clears them again.
        menu.StorePanelButton(1);
        Act(Slot("Scavenger").ClickButton, "Buy");
        Assert.Equal(new[] { "Scavenger" }, Data.GetItemsActiveBonuses().Select(i => i.Key));
        Act(Slot("Scavenger").ClickButton, "Remove");
        Assert.Empty(Data.GetItemsActiveBonuses());
    }

    [Fact]
    public void PagesOfFivePerTab()
    {
        StartToMenu();
        menu = Find<UIMenu>();
        // The weapons tab holds six items, so its second page shows only Mines. Pressing Next on
        // the last page stays there, and two Backs return to the full first page.
        menu.StoreNextButton();
        Assert.Equal(new[] { "Mines" }, Shown);
        menu.StoreNextButton();
        Assert.Equal(new[] { "Mines" }, Shown);
        menu.StoreBackButton();
        menu.StoreBackButton();
        Assert.Equal(5, Shown.Length);
        menu.StorePanelButton(1);
        Assert.Equal(new[] { "Armor Plating", "Repair Kit", "Scavenger" }, Shown);
        // Only the image of the selected tab's button (tab 1) is enabled.
        Assert.Equal(new[] { false, true, false }, Get<Image[]>("ButtonsPanelsImage").Select(i => i.enabled));
    }
}
