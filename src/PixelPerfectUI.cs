/*
 * Keeps a canvas scaler's reference resolution equal to the pixel-perfect camera's screen
 * resolution. It sets this on enable and again whenever the game data raises its resolution-change
 * event.
 */
using UnityEngine;
using UnityEngine.UI;

public class PixelPerfectUI : MonoBehaviour
{
    [SerializeField] private CanvasScaler canvasScaler;
    [SerializeField] private Canvas canvas;

    void OnEnable()
    {
        if (!canvasScaler)
            canvasScaler = GetComponent<CanvasScaler>();
        if (!canvas)
            canvas = GetComponent<Canvas>();
        if (!canvas.worldCamera)
            canvas.worldCamera = PixelPerfectCamera.pixelPerfectCamera.GetCamera();
        if (GameManager.gameManager)
        {
            GameManager.gameManager.data.newScreenResolution += NewResolution;
        }

        // Applied once here because the subscription only catches later changes.
        NewResolution();
    }
    private void NewResolution()
    {
        if (PixelPerfectCamera.pixelPerfectCamera)
            canvasScaler.referenceResolution = PixelPerfectCamera.pixelPerfectCamera.GetScreenResolution();
    }
    private void OnDisable()
    {
        if (GameManager.gameManager)
        {
            // Unsubscribes so a disabled canvas no longer reacts to resolution changes.
            GameManager.gameManager.data.newScreenResolution -= NewResolution;
        }
    }
}
