/*
 * Timed bonus that heals in steps. An accumulator grows by Force per second, and each time it
 * passes 1 the player gains health equal to the player level read at start.
 */
using UnityEngine;

public class Regeneration : Bonus
{
    [SerializeField, Range(0, 100)] float Force;
    float _force;
    [SerializeField] Health health;
    int playerLevel;

    public override void StartBonus(Player player)
    {
        health = player.GetComponent<Health>();
        playerLevel = GameManager.gameManager.data.PlayerLevel;
    }
    public override void UpdateBonus()
    {
        _force += Force * Time.deltaTime;
        // Force 2 and level 3 give two ticks a second, about 6 health per second.
        if (_force > 1)
        {
            _force--;
            health.health += playerLevel;
        }
        _duration += Time.deltaTime;
        if (destroy())
        {
            Destroy(gameObject);
        }
    }
}
