/*
 * Holds the player's active bonuses. On Awake it spawns the bonuses saved as active in game data.
 * It starts each added bonus with the player and updates every live bonus each frame. It mirrors
 * their icons and remaining time into UI images, and the row's width is 16 units per bonus.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BonusManager : MonoBehaviour
{
    [SerializeField] RectTransform uiBonuses;
    [SerializeField] Player player;
    [SerializeField] List<Bonus> bonuses;
    [SerializeField] Image[] bonusesImage;

    public void Awake()
    {
        // Each saved item's prefab is spawned as a child of this object and passed to
        // AddBonus(GameObject), so the player field must already be assigned.
        var bon = GameManager.gameManager.data.GetItemsActiveBonuses();
        foreach (var item in bon)
        {
            AddBonus(Instantiate(item.Prefab, transform.position, transform.localRotation, transform));
            Debug.Log("Spawn bonus Player : " + item.Name);
        }
    }

    public void AddBonus(Bonus bonus)
    {
        bonuses.Add(bonus);
        bonus.StartBonus(player);
        // Two bonuses give a width of 32.
        uiBonuses.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bonuses.Count * 16);
    }
    public void AddBonus(GameObject bonus)
    {
        Bonus bon = bonus.GetComponent<Bonus>();
        bonuses.Add(bon);
        bon.StartBonus(player);
        uiBonuses.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bonuses.Count * 16);
    }
    public void AddBonusPrefab(GameObject bonus)
    {
        // Unlike the other overloads, this one instantiates the prefab itself, at the player's
        // position and without a parent.
        var go = Instantiate(bonus, player.transform.position, Quaternion.identity);
        Bonus bon = go.GetComponent<Bonus>();
        bonuses.Add(bon);
        bon.StartBonus(player);
        uiBonuses.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bonuses.Count * 16);
    }

    void Update()
    {
        for (int i = 0; i < bonuses.Count; i++)
        {
            // A bonus that destroyed itself compares equal to null once Unity completes the
            // destroy, and is dropped here. The i-- stops the element that shifts into slot i from
            // being skipped.
            if (bonuses[i] == null)
            {
                bonuses.RemoveAt(i--);
                uiBonuses.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bonuses.Count * 16);
            }
            else
            {
                bonuses[i].UpdateBonus();
                // Images are matched by list position, so icons shift left when a bonus is
                // removed. Bonuses beyond the image count still update but show no icon.
                if (i < bonusesImage.Length)
                {
                    bonusesImage[i].sprite = bonuses[i].GetIcon();
                    // The fill shows time remaining, so a K() of 0.25 leaves the image
                    // three-quarters full.
                    bonusesImage[i].fillAmount = 1f - bonuses[i].K();
                }
            }
        }
    }
}
