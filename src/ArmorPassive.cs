/*
 * Passive bonus that refunds a percentage of every health loss, comparing health frame to frame,
 * and removes itself when the player reports death.
 */
using UnityEngine;

public class ArmorPassive : Bonus
{
    [SerializeField, Range(1, 100), Header("% cyb;tybz ehjyf")] int PassiveArmor = 50;
    [SerializeField] Health health;
    int startHealth;
    Player _player;
    
    public override void StartBonus(Player player)
    {
        _player = player;
        health = _player.GetComponent<Health>();
        startHealth = health.health;
    }

    public override void UpdateBonus()
    {
        // Loss is measured against last frame's health, so several hits in one frame are refunded
        // together. Any gain simply resets the baseline.
        float loss = startHealth - health.health;
        if (loss > 0)
        {
            // The refund is truncated. A baseline of 100, health of 80 and PassiveArmor of 50 give
            // (int)(20 × 50 / 100) = 10, so health becomes 90, while a loss of 1 at 50% refunds
            // nothing.
            health.health += (int)(loss * PassiveArmor / 100);
            // After a loss the baseline moves to the health after the refund.
            startHealth = health.health;
        }
        else startHealth = health.health;
        if (_player.Death())
        {
            Destroy(gameObject);
            return;
        }
    }
}
