/*
 * Picks a kill-streak banner sprite when the kill count stands at 5, 10, 15, 20 or 25, and lets
 * the count decay. LateUpdate advances two timers up to their limits. The seriesKills coroutine
 * makes one pass that reads and resets those timers, then waits one second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SeriesKills : MonoBehaviour
{
    [SerializeField, Header("Прошлое колличество убийств")] int numberKills;
    int numberEnemy;
    [SerializeField, Header("Врмея сброса 1 убийства")] float ResetTime = 0.5f;
    /// <summary>
    /// One one-second wait object, reused by every run of the coroutine.
    /// </summary>
    WaitForSeconds wfs = new WaitForSeconds(1f);

    [SerializeField, Header("Пауза между вразами")] float Cooldown;
    float cooldown;
    private float resetTime;

    [SerializeField] Image imageText;
    [SerializeField] Sprite[] spritesText;


    IEnumerator seriesKills()
    {
        // Nothing happens, not even the decay, until the banner cooldown has fully elapsed.
        if (cooldown >= Cooldown)
        {


            switch (numberKills)
            {
                case 5:
                    {
                        // The cases use spritesText indices 0 to 4, so the array needs at least
                        // five entries; any other count leaves the sprite unchanged.
                        imageText.sprite = spritesText[0];
                        cooldown = 0;
                        break;
                    }
                case 10:
                    {
                        imageText.sprite = spritesText[1];
                        cooldown = 0;
                        break;
                    }
                case 15:
                    {
                        imageText.sprite = spritesText[2];
                        cooldown = 0;
                        break;
                    }
                case 20:
                    {
                        imageText.sprite = spritesText[3];
                        cooldown = 0;
                        break;
                    }
                case 25:
                    {
                        imageText.sprite = spritesText[4];
                        cooldown = 0;
                        break;
                    }
            }
            // At most one kill decays per run; with ResetTime 0.5, a count of 12 becomes 11 only
            // once half a second has built up.
            if (numberKills > 0 && resetTime >= ResetTime)
            {
                resetTime = 0;
                numberKills -= 1;
            }
        }
        yield return wfs;
    }

    private void LateUpdate()
    {
        // Each timer stops once it reaches its limit, so a long idle still allows only one decay
        // per run.
        if (resetTime < ResetTime)
            resetTime += Time.deltaTime;
        if (cooldown < Cooldown)
            cooldown += Time.deltaTime;
    }
}
