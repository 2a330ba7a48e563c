/*
 * Timed armor bonus. It snapshots the player's health at start and, whenever health falls below
 * that snapshot, restores it and spends a charge. It ends when charges run out or Duration passes.
 */
using UnityEngine;

public class Armor : Bonus
{
    [SerializeField, Range(0, 100)] float Charges;
    [SerializeField] Health health;
    int startHealth;

    public override void StartBonus(Player player)
    {
        health = player.GetComponent<Health>();
        startHealth = health.health;
    }
    public override void UpdateBonus()
    {
        // The baseline never rises, so healing above it is kept. One charge undoes any single
        // drop, however large, so 3 charges absorb three hits.
        if (health.health < startHealth)
        {
            Charges -= 1;
            health.health = startHealth;
        }
        if (Charges <= 0f || destroy())
        {
            Destroy(gameObject);
        }
        _duration += Time.deltaTime;
    }
}
