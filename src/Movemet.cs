/*
 * Moves the object each frame by a pixel-snapped step and spins it about Z at a random rate. Start
 * truncates the position to whole units and picks a spin speed between rotation.x and rotation.y
 * degrees per second.
 */
using UnityEngine;

public class Movemet : MonoBehaviour
{
    [SerializeField]
    private Vector2 velocity = Vector3.up;
    [SerializeField, Header("Min, Max")]
    private Vector2 rotation = Vector2.zero;
    [SerializeField]
    public bool Active = true;
    [SerializeField]
    private bool movUp;


    private Vector3 rot;
    private Vector2 distBuffer;

    private void Start()
    {
        transform.position = new Vector3((int)transform.position.x, (int)transform.position.y, (int)transform.position.z);
        rot = new Vector3(0, 0, Random.Range(rotation.x, rotation.y));
    }


    private void Update()
    {
        if (Active)
        {
            // With movUp, only velocity.y is used, along local up; otherwise velocity is a
            // world-space step.
            Vector2 step = movUp ? (Vector2)transform.up * velocity.y * Time.deltaTime : velocity * Time.deltaTime;

            // Fractions build up in distBuffer until a whole unit is released.
            transform.position += (Vector3)Libraries.PixelPerfect.PixelPerfectMovement(step, ref distBuffer);
            transform.eulerAngles += rot * Time.deltaTime;
        }
    }
}
