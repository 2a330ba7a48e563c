/*
 * Base movement for bodies kept inside a rectangle. Start rescales the half-extents to the screen
 * resolution, and Move applies a pixel-perfect step and then clamps the position to centerMap ±
 * ScaleMap.
 */
using UnityEngine;
using Libraries;

public class Controller : MonoBehaviour
{
    [SerializeField] Rigidbody2D rb2;
    [SerializeField] Vector2 centerMap = Vector2.zero;
    [SerializeField] Vector2 scaleMap;
    Vector2 distanceBuffer;

    protected Vector2 ScaleMap { get { return scaleMap; } }
    protected Vector2 CenterMap { get { return centerMap; } }

    protected virtual void Start()
    {
        // Sizes are authored for 480×270, so at 960×540 both factors are 2 and half-extents of
        // (100, 50) become (200, 100). Overrides must call this base method or the bounds stay
        // unscaled.
        float fx = PixelPerfectCamera.pixelPerfectCamera.GetScreenResolution().x / 480f;
        float fy = PixelPerfectCamera.pixelPerfectCamera.GetScreenResolution().y / 270f;

        scaleMap = new Vector2(scaleMap.x * fx, scaleMap.y * fy);
    }

    protected void Move(Vector2 velocity)
    {
        // distanceBuffer persists between calls and is passed by reference, so
        // PixelPerfectMovement can carry it from one step to the next.
        rb2.position += PixelPerfect.PixelPerfectMovement(velocity, ref distanceBuffer);
        rb2.position = new Vector2(Mathf.Clamp(rb2.position.x, centerMap.x - ScaleMap.x, centerMap.x + ScaleMap.x),
        Mathf.Clamp(rb2.position.y, centerMap.y - ScaleMap.y, centerMap.y + ScaleMap.y));
    }
}
