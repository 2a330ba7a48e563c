/*
 * Bonus pickup. When the Player-tagged collider has a BonusManager, it spawns an effect and
 * instantiates one randomly chosen bonus prefab as a child of the player. It then hands that bonus
 * to the manager and destroys itself.
 */
using UnityEngine;

public class BonusObject : MonoBehaviour
{
    [SerializeField] GameObject PrefabEffect;
    [SerializeField] GameObject[] PrefabBonus;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player" && collision.transform.GetComponent<BonusManager>())
        {
            Instantiate(PrefabEffect, transform.position, transform.rotation);
            // With an empty array only the effect plays, and the pickup still disappears.
            if (PrefabBonus.Length > 0)
            {
                collision.transform.GetComponent<BonusManager>().AddBonus(Instantiate(PrefabBonus[Random.Range(0, PrefabBonus.Length)], collision.transform));
            }
            Destroy(gameObject);
        }
    }
}
