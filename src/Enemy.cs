/*
 * Drives an enemy that first flies to a random spot on the top edge of a box around
 * scaleMapCentre, then wanders between random points in that box while switching an attack flag on
 * a timer. On zero health it counts one kill and then either shrinks and tilts in place or flies
 * toward the top of the screen. Update handles attack timing and FixedUpdate handles movement;
 * both wait until FixedUpdate clears start, which happens once the entry point is reached.
 */
using UnityEngine;

public class Enemy : Heroes
{
    [SerializeField] float CooldownMovement;
    float CooldownMovementTime;

    [Header("Задержка"), SerializeField] float CooldownAttack;
    [Header("Продолжительность"), SerializeField] float DurationAttack;
    float CooldownAttackTime, DurationAttackTime;

    [Header("Улетает после смерти??"), SerializeField]
    bool FlyDeath;

    [Header("Включить начальную анимацию вылета?"), SerializeField]
    bool start = true;

    void SetPoint() 
    {
        // X covers the full box width but Y only runs from 0 up, so wander targets fall in the
        // upper half of the box; resetting the timer starts a new wait.
        point = new Vector2(Random.Range(-scaleMap.x, scaleMap.x), Random.Range(0, scaleMap.y)) + scaleMapCentre;

        CooldownMovementTime = 0;
    }

    private void Awake()
    {
        transform = gameObject.transform;

        var resolution = PixelPerfectCamera.pixelPerfectCamera.GetScreenResolution();
        // Half-extents of the box, e.g. a 320x180 resolution with scaleMapK (2,2) gives 140x70.
        scaleMap = new Vector2(resolution.x / scaleMapK.x - 20, resolution.y / scaleMapK.y - 20);

        if (start)
        {
            point = new Vector2(Random.Range(-scaleMap.x, scaleMap.x), scaleMap.y) + scaleMapCentre;
        }
        else
        {
            SetPoint();
        }
    }

    void Update()
    {
        if (!start)
        {
            // Cleared every frame so the flag is true only inside the attack window.
            attack = false;
            if (health.health > 0)
            {
                // With CooldownAttack 2 and DurationAttack 0.5, about 2 s pass idle, then attack
                // stays true for about 0.5 s, then both timers reset and the cycle repeats.
                if (CooldownAttackTime > CooldownAttack)
                {
                    if (DurationAttackTime < DurationAttack)
                    {
                        attack = true;
                        DurationAttackTime += Time.deltaTime;
                    }
                    else CooldownAttackTime = DurationAttackTime = 0;
                }
                else CooldownAttackTime += Time.deltaTime;

                AttackPlay();
            }
        }
    }

    private void FixedUpdate()
    {
        if (!start)
        {
            velocity = Vector3.zero;

            if (health.health > 0)
            {
                CooldownMovementTime += Time.deltaTime;

                // A new target is picked only after the cooldown and once within 10 units of the
                // current one.
                if (CooldownMovementTime > CooldownMovement && Vector2.Distance(transform.position, point) < 10)
                    SetPoint();

                // SmoothDamp returns the next position, so subtracting the current one gives this
                // step's offset.
                velocity = Vector2.SmoothDamp(transform.position, point, ref curVelocityMov, 1, speed, Time.fixedDeltaTime) - (Vector2)transform.position;
                transform.position += (Vector3)Libraries.PixelPerfect.PixelPerfectMovement(velocity * speed, ref distanceBuffer);
            }
            else
            {
                // The death flag makes the kill count and target change happen once.
                if(!death)
                {
                    GameManager.gameManager.data.AddNumberOfKills();
                    death = true;

                    if (FlyDeath)
                    {
                        point = new Vector2(0, PixelPerfectCamera.pixelPerfectCamera.GetScreenResolution().y);
                    }
                }

                if (!FlyDeath)
                {
                    transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Time.fixedDeltaTime);
                    transform.eulerAngles = Vector3.Lerp(transform.eulerAngles, new Vector3(45, -45, 0), Time.fixedDeltaTime / 3);
                }
                else
                {
                    velocity = Vector2.SmoothDamp(transform.position, point, ref curVelocityMov, 1, speed * 4, Time.fixedDeltaTime) - (Vector2)transform.position;
                    transform.position -= (Vector3)Libraries.PixelPerfect.PixelPerfectMovement(velocity * speed, ref distanceBuffer);
                }
            }
        }
        else
        {
            velocity = Vector2.SmoothDamp(transform.position, point, ref curVelocityMov, 1, speed * 4, Time.fixedDeltaTime) - (Vector2)transform.position;
            transform.position += (Vector3)Libraries.PixelPerfect.PixelPerfectMovement(velocity * speed, ref distanceBuffer);

            // Within 5 units the entry ends and the current position becomes the target.
            if (Vector2.Distance(transform.position, point) < 5)
            {
                point = transform.position;
                start = false;
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // DrawWireCube takes full size, hence doubling the half-extents.
        Gizmos.DrawWireCube(scaleMapCentre, scaleMap * 2);
    }
}
