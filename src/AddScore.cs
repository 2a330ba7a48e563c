/*
 * Score pickup. On contact with a Player-tagged collider it spawns an effect, passes a random
 * amount to the game data's SetPlayerScore and removes itself.
 */
using UnityEngine;

public class AddScore : MonoBehaviour
{
    [SerializeField] GameObject PrefabEffect;
    [SerializeField, Range(0, 100)] int ScoreMin;
    [SerializeField, Range(0, 100)] int ScoreMax;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            Instantiate(PrefabEffect, transform.position, transform.rotation);
            // The int overload of Random.Range excludes its upper bound, so with 5 and 10 the
            // amount is 5 to 9.
            GameManager.gameManager.data.SetPlayerScore(Random.Range(ScoreMin, ScoreMax));
            Destroy(gameObject);
        }
    }
}
