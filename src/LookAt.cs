/*
 * Turns the object about Z to face a target transform. When no target is assigned, Start picks a
 * random player or a random enemy. FixedUpdate eases the rotation toward the target angle each
 * physics step. A positive time stops turning after about time plus one seconds, because the
 * counter starts at -1, and a time of 0 keeps it turning.
 */
using UnityEngine;

public class LookAt : MonoBehaviour
{
    [SerializeField]
    private heroes goal;
    [SerializeField]
    private bool Acceleration;
    [SerializeField, Range(1.0f, 10.0f)]
    private float speed;
    [SerializeField, Range(0.0f, 100.0f)]
    private float time;
    [SerializeField]
    private Transform TransformGoal;

    /// <summary>
    /// Hides the inherited transform member and is filled in Start.
    /// </summary>
    private Transform transform;
    private float _time = -1f;

    private void Start()
    {
        transform = gameObject.transform;
        if (!TransformGoal)
        {
            switch (goal)
            {
                case heroes.Player:
                    {
                        Player player = Player.GetRandomPlayer();
                        if (player)
                        {
                            TransformGoal = player.transform;
                        }
                    }
                    break;
                case heroes.Enemy:
                    {
                        if (SpawnManager.spawnManager)
                        {
                        GameObject enemy = SpawnManager.spawnManager.GetRandomEnemy();
                        if (enemy)
                            {
                                TransformGoal = enemy.transform;
                            }
                        }
                    }
                    break;
            }
        }
    }
    public void SetTransformGoal(Transform transformGoal)
    {
        TransformGoal = transformGoal;
    }

    private void FixedUpdate()
    {
        if (time >= _time)
        {
            if (time > 0)
            {
                // Inside FixedUpdate, Time.deltaTime returns the fixed step.
                _time += Time.deltaTime;
            }

            if (TransformGoal)
            {
                if (Acceleration)
                {
                    // Doubling on every step grows speed quickly, 1024 times after ten steps.
                    // Quaternion.Lerp clamps its factor to 1, so the turn then snaps to the
                    // target.
                    speed *= 2;
                }
                Vector2 direction = TransformGoal.position - transform.position;
                // Atan2 measures from +X and the -90 aligns the local up axis instead: a target
                // straight to the right gives -90.
                float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.AngleAxis(angle, Vector3.forward), Time.fixedDeltaTime * speed);
            }
        }
    }
}
