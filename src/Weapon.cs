using UnityEngine;

/// <summary>
/// Fires its projectile from its own position and rotation while its hero attacks, at most once per
/// cooldown. Index 0 listens to the primary attack (Fire1), 1 to the secondary one (Fire2).
/// </summary>
public class Weapon : MonoBehaviour
{
    [SerializeField]
    private Heroes hero;
    [SerializeField, Header("0 - Fire1, 1 - Fire2")]
    private int index;
    [SerializeField]
    private GameObject projectile;
    [SerializeField, Header("Пауза между выстрелами")]
    private float cooldown;

    private float nextShot;

    private void Awake()
    {
        // A weapon placed in an enemy or drone prefab attaches itself to its hero.
        if (hero)
        {
            Attached(hero, index);
        }
    }

    public void Attached(Heroes _hero, int _index)
    {
        Detach();
        hero = _hero;
        index = _index;
        if (index == 0)
        {
            hero.attackWeapon += Attack;
        }
        else
        {
            hero.attackWeaponR += Attack;
        }
    }

    private void Detach()
    {
        if (hero)
        {
            hero.attackWeapon -= Attack;
            hero.attackWeaponR -= Attack;
        }
    }

    private void Attack(bool attack)
    {
        if (attack && Time.time >= nextShot)
        {
            nextShot = Time.time + cooldown;
            Instantiate(projectile, transform.position, transform.rotation);
        }
    }

    private void OnDestroy()
    {
        Detach();
    }
}
