/*
 * Health pickup. When a collider tagged Player that carries a Health component enters its trigger,
 * it spawns an effect, adds health to that Health and destroys itself.
 */
using UnityEngine;

public class AddHealth : MonoBehaviour
{
    [SerializeField] GameObject PrefabEffect;
    [SerializeField] int health;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player" && collision.transform.GetComponent<Health>())
        {
            Instantiate(PrefabEffect, transform.position, transform.rotation);
            collision.transform.GetComponent<Health>().health += health;
            Destroy(gameObject);
        }
    }
}
