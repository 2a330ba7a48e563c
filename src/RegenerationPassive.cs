/*
 * Same stepped healing without a time limit. It keeps running until the player reports death, and
 * the level is read only once, at start.
 */
using UnityEngine;

public class RegenerationPassive : Bonus
{
    [SerializeField, Range(0, 100)] float Force;
    float _force;
    [SerializeField] Health health;
    Player _player;
    int playerLevel;
    
    public override void StartBonus(Player player)
    {
        _player = player;
        health = player.GetComponent<Health>();
        playerLevel = GameManager.gameManager.data.PlayerLevel;
    }
    public override void UpdateBonus()
    {
        // _duration is never advanced here, so K() stays at zero and the bonus's UI fill stays
        // full.
        _force += Force * Time.deltaTime;
        if (_force > 1)
        {
            _force--;
            health.health += playerLevel;
        }
        if (_player.Death())
        {
            Destroy(gameObject);
        }
    }
}
