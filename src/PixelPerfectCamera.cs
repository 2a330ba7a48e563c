/*
 * Keeps one camera instance, sets its orthographic size from an integer zoom of a 480-unit-wide
 * virtual screen, and renders each frame through a point-filtered buffer of that resolution for a
 * blocky look. SetSize runs in Awake and again whenever game data reports a new screen resolution.
 * When game data enables the VHS effect, a looping movie texture plays and OnRenderImage adds a
 * shader pass with drifting scanline offsets. The material is created on first use and destroyed
 * in OnDisable.
 */
using UnityEngine;

public class PixelPerfectCamera : MonoBehaviour
{
    private static PixelPerfectCamera _pixelPerfectCamera;
    public static PixelPerfectCamera pixelPerfectCamera
    {
        get { return _pixelPerfectCamera; }
    }

    public const int horizontalUnits = 480;

    [SerializeField]
    protected Camera Camera;
    
    [SerializeField]
    protected Vector2Int screenResolution;


    public bool EnabedVHSEffect;
    private Material m_Material;

    [SerializeField]
    private Shader ShaderVHSEffect;

    [SerializeField]
    private MovieTexture VHS;

    private float yScanline;
    private float xScanline;

    protected Material material
    {
        get
        {
            // DontSave keeps the material out of scene saving, so OnDisable destroys it
            // explicitly.
            if (m_Material == null)
            {
                m_Material = new Material(ShaderVHSEffect);
                m_Material.SetTexture("_VHSTex", VHS);
                m_Material.hideFlags = HideFlags.DontSave;
            }
            return m_Material;
        }
    }

    public Camera GetCamera()
    {
        return Camera;
    }

    public Vector2Int GetScreenResolution()
    {
        return screenResolution;
    }

    private void Awake()
    {
        if (!pixelPerfectCamera)
        {
            _pixelPerfectCamera = this;
        }
        else
        {
            // Destroy is deferred, so the rest of Awake still runs for a duplicate.
            Destroy(this);
        }

        if (!Camera)
        {
            Camera = GetComponent<Camera>();
        }
        if (GameManager.gameManager)
        {
            GameManager.gameManager.data.newScreenResolution += SetSize;
        }
        SetSize();

        if (GameManager.gameManager != null && GameManager.gameManager.data != null)
            EnabedVHSEffect = GameManager.gameManager.data.EnabledGlitchg;

        if (EnabedVHSEffect)
        {
            VHS.loop = true;
            VHS.Play();
        }

        if (!SystemInfo.supportsImageEffects)
        {
            enabled = false;
            return;
        }
    }

    public void SetSize()
    {
        // Integer zoom: a 1920 by 1080 screen gives zoom 4 and orthographic size 135. A screen
        // under 480 wide gets zoom 1.
        int Zoom = Mathf.Max(1, Screen.width / horizontalUnits);

        // Rounding to a multiple of 1 returns Zoom unchanged, and the division is integer
        // division.
        Camera.orthographicSize = Screen.height / (Libraries.PixelPerfect.GetNearestMultiple(Zoom, 1) * 2);
        screenResolution.x = horizontalUnits;
        float aspect = (float)Camera.pixelHeight / Camera.pixelWidth;

        // A 16:9 camera gives 480 times 0.5625, which is 270; an odd result such as 271 is raised
        // to 272.
        int height = Mathf.RoundToInt(screenResolution.x * aspect);
        screenResolution.y = (height % 2 == 0) ? height : height + 1;
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        source.filterMode = FilterMode.Point;
        RenderTexture buffer0 = RenderTexture.GetTemporary(screenResolution.x, screenResolution.y, -1);
        buffer0.filterMode = FilterMode.Point;
        // Downscaling into the small point-filtered buffer and scaling back up produces the large
        // pixels.
        Graphics.Blit(source, buffer0);
        Graphics.Blit(buffer0, destination);

        if (EnabedVHSEffect)
        {
            // yScanline creeps up 0.01 per second and jumps to a random value at 1. xScanline
            // falls 0.1 per second and is re-randomized at zero, or by a 5 percent chance each
            // frame.
            yScanline += Time.deltaTime * 0.01f;
            xScanline -= Time.deltaTime * 0.1f;
            if (yScanline >= 1.0f)
            {
                yScanline = Random.value;
            }
            if (xScanline <= 0.0f || Random.value < 0.05f)
            {
                xScanline = Random.value;
            }

            material.SetFloat("_yScanline", yScanline);
            material.SetFloat("_xScanline", xScanline);
            // The shader pass writes destination again from the same buffer.
            Graphics.Blit(buffer0, destination, material);
        }
        RenderTexture.ReleaseTemporary(buffer0);
    }

    private void OnDisable()
    {
        if (m_Material)
        {
            DestroyImmediate(m_Material);
        }
        
        if (GameManager.gameManager)
        {
            GameManager.gameManager.data.newScreenResolution -= SetSize;
        }
    }
}
