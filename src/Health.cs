/*
 * Tracks a unit's hit points, clamping every write into 0..Maxhealth, adding lost points to a
 * shared damage counter, refreshing the optional text and fill-bar UI, and starting a sprite alpha
 * flash that Update plays. Awake sets the maximum, from the spawner's gain for enemies or from
 * saved player data for the player. LateUpdate runs the death sequence once health reaches zero:
 * it closes the health UI, awards Count as experience and score to non-players, spawns the
 * optional prefab and schedules destruction after time seconds. It then sets death, which makes
 * later health writes do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class Health : MonoBehaviour
{
    [SerializeField]
    private heroes hero;
    [SerializeField, Header("Здоровье:")]
    private SpriteRenderer sprite;
    [SerializeField]
    private GameObject prefab;
    [SerializeField, Header("Очки за смерть:")]
    public int Count;

    [SerializeField, Header("Максимальное здоровье:")]
    private int _maxhealth;
    
    private bool death;

    [SerializeField]
    private GameObject ParentUIHealth;
    [SerializeField, Header("UI")]
    private Text textHealth;
    [SerializeField]
    private Image lineHealth;

    [SerializeField, Header("Пауза перед смертью:")]
    private float time;
    [SerializeField, Header("Здоровье:")]
    private int _health = 1;
    private float alpha = 1.0f;
    private float timeAnimationDamage;
    private bool upalpha;
    private bool damage;

    public int Maxhealth
    {
        get { return _maxhealth; }
        set
        {
            // Zero or negative values are ignored and keep the previous maximum.
            if(value > 0)
            {
                _maxhealth = value;
            }
        }
    }
    public int health
    {
        get { return _health; }
        set
        {
            if (!death)
            {
                // Example: Maxhealth 100, health 30, value -10 clamps to 0, and an enemy adds 30
                // to NumberOfDamage.
                int newHealth = Mathf.Clamp(value, 0, Maxhealth);

                if (hero == heroes.Enemy)
                {
                    if(newHealth < _health)
                    {
                        GameManager.gameManager.data.NumberOfDamage += _health - newHealth;
                    }
                }
                if(hero == heroes.Player)
                {
                    // For the player the difference is added with no sign check, so a heal adds a
                    // negative amount.
                    GameManager.gameManager.data.NumberOfDamage += _health - newHealth;
                }

                _health = newHealth;
                
                // Any accepted write starts the flash, heals and the fill in Awake included.
                damage = true;
                if (textHealth)
                {
                    textHealth.text = _health.ToString();
                }
                if (lineHealth)
                {
                    // The float cast avoids integer division: 30 of 100 gives 0.3 rather than 0.
                    lineHealth.fillAmount = (float)_health / _maxhealth;
                }
            }
        }
    }

    private void Awake()
    {
        if(hero == heroes.Enemy)
        {
            if(SpawnManager.spawnManager)
            {
                // Example: a gain of 1.5 adds 30 to the maximum, and the setter then fills health
                // and the UI.
                Maxhealth += Mathf.RoundToInt(20 * SpawnManager.spawnManager.Gain());
                health = Maxhealth;
            }
        }
        else if (hero == heroes.Player)
        {
            Maxhealth = GameManager.gameManager.data.PlayerHealth;
            // Setting the field first means the setter sees no change, so the player's damage
            // counter gets zero added.
            _health = Maxhealth;
            health = Maxhealth;
        }
    }
    public void SetSpriteRenderer(SpriteRenderer spriteRender)
    {
        sprite = spriteRender;
    }

    public bool Death()
    {
        return death;
    }

    private void Update()
    {
        if(damage && sprite)
        {
            // Alpha moves 4 per second across 0.2..1, about 0.2 s each way; clamping lands it
            // exactly on 0.2 or 1, so the equality checks hold. Since upalpha starts false and
            // alpha at 1, the first flash ends in one frame.
            if (upalpha)
            {
                alpha -= Time.deltaTime * 4;
                alpha = Mathf.Clamp(alpha, 0.2f, 1.0f);
                if (alpha == 0.2f)
                {
                    upalpha = false;
                }
            }
            else
            {
                alpha += Time.deltaTime * 4;
                alpha = Mathf.Clamp(alpha, 0.2f, 1.0f);
                if (alpha == 1f)
                {
                    upalpha = true;
                    damage=false;
                }
            }
            sprite.color = new Color(1.0f, 1.0f, 1.0f, alpha);
        }
    }

    private void LateUpdate()
    {
        if (!death)
        {
            if (health <= 0)
            {
                if (ParentUIHealth)
                {
                    UIManager.uiManager.MenuClose(ParentUIHealth);
                }
                if(hero != heroes.Player)
                {
                    GameManager.gameManager.data.SetPlayerExperience(Count);
                    GameManager.gameManager.data.SetPlayerScore(Count);
                }
                if (prefab)
                {
                    Instantiate(prefab, transform.position, transform.rotation);
                }
                // The object lingers for time seconds; setting death keeps this block from running
                // again meanwhile.
                Destroy(gameObject, time);
                death = true;
            }
        }
    }
}
