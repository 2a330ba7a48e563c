/*
 * Sets the object active to active when its season matches the game's current season, and to the
 * opposite otherwise.
 */
using UnityEngine;

public class SeasonAtive : MonoBehaviour
{
    [SerializeField]
    private Season season;

    [SerializeField]
    private bool active = true;

    void Start()
    {
        gameObject.SetActive(season == GameManager.gameManager.season ? active : !active);
    }
}
