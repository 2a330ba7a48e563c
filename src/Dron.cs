/*
 * Drone ally that wanders between random points until SpawnManager supplies an enemy, then follows
 * that enemy along x with a lead. Update runs a cooldown-and-burst attack cycle, and FixedUpdate
 * moves it in pixel-perfect steps. Once health reaches zero it shrinks and tilts instead.
 */
using UnityEngine;

public class Dron : Heroes
{
    [Header("Игрок")]
    public Heroes hero;
    Transform _playerTransform;
    [SerializeField, Header("Слой")] LayerMask layerMask;
    [SerializeField] Transform transformEnemyAttack;
    [SerializeField] Vector3 oldEnemyPos;
    [SerializeField] float CooldownMovement;
    float CooldownMovementTime;
    [SerializeField, Header("Следит ли он за врагами?")] LookAt lookAt;
    [SerializeField, Header("Задержка")] float CooldownAttack;
    [SerializeField, Header("Продолжительность")] float DurationAttack;
    float CooldownAttackTime;
    float DurationAttackTime;
    
    [SerializeField, Header("Тег")]
    private string nameTag = "Enemy";

    /// <summary>
    /// Picks a wander target with x within ±scaleMap.x and y between 0 and scaleMap.y, offset by
    /// scaleMapCentre, and restarts the movement cooldown.
    /// </summary>
    void SetPoint()
    {
        point = new Vector2(Random.Range(-scaleMap.x, scaleMap.x), Random.Range(scaleMap.y, 0)) + scaleMapCentre;
        CooldownMovementTime = 0;
    }
    void Awake()
    {
        transform = gameObject.transform;
        Vector2Int v2i = PixelPerfectCamera.pixelPerfectCamera.GetScreenResolution();
        // Half-extents are the resolution divided by scaleMapK, less margins, so at 480×270 with
        // scaleMapK (2, 2) they are (220, 95).
        scaleMap = new Vector2(v2i.x / scaleMapK.x - 20f, v2i.y / scaleMapK.y - 40f);
        SetPoint();
    }
    /// <summary>
    /// Stores the hero the drone belongs to and that hero's transform.
    /// </summary>
    public void Attached(Heroes _hero)
    {
        hero = _hero;
        _playerTransform = hero.GetTransform();
    }

    void Update()
    {
        // attack is cleared each frame and set again only inside the burst window.
        attack = false;
        if (health.health > 0f)
        {

            // The cooldown timer climbs past CooldownAttack, then attack stays on for
            // DurationAttack seconds before both timers reset. With 2 and 1 that is about 2 s idle
            // and 1 s firing.
            if (CooldownAttackTime > CooldownAttack)
            {
                if (DurationAttackTime < DurationAttack)
                {
                    attack = true;
                    DurationAttackTime += Time.deltaTime;
                }
                else
                {
                    CooldownAttackTime = 0;
                    DurationAttackTime = 0;
                }
            }
            else
            {
                CooldownAttackTime += Time.deltaTime;
            }

            AttackPlay();
        }
    }

    void FixedUpdate()
    {
        // velocity is cleared every step, so a dead drone carries no leftover movement.
        velocity = Vector2.zero;
        
        if (health.health > 0)
        {
            //Поведение полета дрона
            if (!transformEnemyAttack)
            {
                // This runs whenever no target is held, including after the target has been
                // destroyed, since a destroyed Transform tests as missing.
                CooldownMovementTime += Time.deltaTime;

                // A new point is chosen only after CooldownMovement seconds and once the drone is
                // within 10 units of the current point.
                if (CooldownMovementTime > CooldownMovement && Vector2.Distance(transform.position, point) < 10)
                {
                    SetPoint();
                }
                // SmoothDamp returns the next position with a 1 s smoothing time capped at speed.
                // Subtracting the current position turns it into a displacement.
                velocity = Vector2.SmoothDamp(transform.position, point, ref curVelocityMov, 1, speed, Time.fixedDeltaTime) - (Vector2)transform.position;
                // The enemy SpawnManager returns stays the target until it is gone, and the LookAt
                // component is pointed at it.
                GameObject randomEnemy = SpawnManager.spawnManager.GetRandomEnemy();
                if (randomEnemy != null)
                {
                    transformEnemyAttack = randomEnemy.transform;
                    lookAt.SetTransformGoal(transformEnemyAttack);
                }
            }
            //Поведение атаки дрона
            else
            {
                // Leads the target by the x offset between its position and oldEnemyPos, its
                // position at the previous step.
                float disVelX = transformEnemyAttack.position.x - oldEnemyPos.x;

                float y;
                // Outside the band from -scaleMap.y to 0 the drone heads for y 0. Inside the band
                // it keeps its height and moves only along x.
                if ((transform.position.y < -scaleMap.y || transform.position.y > 0f))
                {
                    y = 0;
                }
                else
                {
                    y = transform.position.y;
                }
                velocity = Vector2.SmoothDamp(transform.position, new Vector2(transformEnemyAttack.position.x + disVelX, y), ref curVelocityMov, 1, speed, Time.fixedDeltaTime) - (Vector2)transform.position;
            }
            // The displacement is scaled by speed and passed with distanceBuffer to
            // PixelPerfectMovement before it is added to the position.
            transform.position += (Vector3)Libraries.PixelPerfect.PixelPerfectMovement(velocity * speed, ref distanceBuffer);
            // Recording the target's position after moving gives the next step the offset it uses
            // for the lead.
            if (transformEnemyAttack) oldEnemyPos = transformEnemyAttack.position;
        }
        else
        {
            // death is set only once, on the first dead step.
            if (!death)
            {
                
                death = true;
            }
            // Each step closes a fraction of the gap, so the scale shrinks toward zero and the
            // angles drift toward (45, -45, 0) without exactly reaching them.
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Time.fixedDeltaTime);
            transform.eulerAngles = Vector3.Lerp(transform.eulerAngles, new Vector3(45, -45, 0), Time.fixedDeltaTime / 3f);
        }
    }
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        // Editor-only yellow line to the target, or toward a point along forward when there is no
        // target.
        Gizmos.DrawLine(transform.position, transformEnemyAttack != null ? transformEnemyAttack.position : transform.forward * 200f);
    }
}
