/*
 * Base class for characters that holds shared references and movement, map-bound and buffer
 * fields, and exposes two attack events. AttackPlay raises attackWeapon with the attack flag and
 * attackWeaponR with attackR, each one only when it has subscribers.
 */
using UnityEngine;

public class Heroes : MonoBehaviour
{
    [SerializeField]
    protected Collider2D collider;
    [SerializeField]
    protected Transform transform;
    [SerializeField]
    protected Health health;

    [SerializeField]
    protected float speed;
    [SerializeField]
    protected Vector2 velocity;

    protected bool attack;
    protected bool attackR;
    public delegate void Attack(bool attack);
    public event Attack attackWeapon;
    public event Attack attackWeaponR;
    protected bool death;
    [SerializeField]
    protected Vector2 scaleMap;
    [SerializeField]
    protected Vector2 scaleMapK = new Vector2(2, 2);
    [SerializeField]
    protected Vector2 scaleMapCentre;

    protected Vector2 point;
    protected Vector2 curVelocityMov;
    protected Vector2 distanceBuffer;

    public Transform GetTransform()
    {
        return transform;
    }

    /// <summary>
    /// Subclasses set attack and attackR before calling; the null checks skip events with no
    /// handlers, since invoking a null delegate throws.
    /// </summary>
    protected void AttackPlay()
    {
        if (attackWeapon != null)
        {
            attackWeapon(attack);
        }
        if (attackWeaponR != null)
        {
            attackWeaponR(attackR);
        }
    }

    public bool Death()
    {
        return death;
    }

    public Health Health()
    {
        return health;
    }
}
