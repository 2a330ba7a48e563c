/*
 * Passive bonus that gives one score point each time its fractional accumulator passes 1, and
 * removes itself once the player reports death.
 */
using UnityEngine;

public class AddScorePassive : Bonus
{
    [SerializeField, Range(0, 1f)] float ScoreInSec = 0.2f;
    float _ScoreInSec;
    Player _player;

    public override void StartBonus(Player player)
    {
        this._player = player;
    }
    public override void UpdateBonus()
    {
        // At the default 0.2 per second the accumulator passes 1 after about five seconds.
        // _duration is never advanced, so K() stays at zero.
        _ScoreInSec += ScoreInSec * Time.deltaTime;
        if (_ScoreInSec > 1)
        {
            _ScoreInSec--;
            GameManager.gameManager.data.SetPlayerScore(1);
        }

        if (_player.Death())
        {
            Destroy(gameObject);
            return;
        }


    }
}
