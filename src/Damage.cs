/*
 * On trigger contact it subtracts damage from any collider's Health, with no tag check. When
 * destroy is set, it spawns the optional prefab and removes itself.
 */
using UnityEngine;

public class Damage : MonoBehaviour
{
    [SerializeField] int damage;
    [SerializeField] bool destroy;
    [SerializeField] GameObject prefab;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.transform.GetComponent<Health>())
        {
            collision.transform.GetComponent<Health>().health -= damage;
            // Without destroy the object stays and hurts each further Health holder it touches,
            // once per trigger entry.
            if (destroy)
            {
                if (prefab)
                {
                    Instantiate(prefab, transform.position, transform.rotation);
                }
                Destroy(gameObject);
            }
        }
    }
}
