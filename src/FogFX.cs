/*
 * Sizes a render texture to the screen and makes a post-processing camera render into it. It
 * scales a mesh to match the screen and tints the mesh's material each frame from a gradient,
 * based on the time of day.
 */
using UnityEngine;

public class FogFX : MonoBehaviour
{
    [SerializeField]
    private Camera postfxCam;

    [SerializeField]
    private Camera gameCamera;

    [SerializeField]
    private RenderTexture renderTex;

    [SerializeField]
    private Shader fxShader;

    [SerializeField]
    private MeshRenderer rend;

    [SerializeField]
    private Gradient gradient;

    const int minutesInDay = 60 * 24;


    public void Init()
    {
        rend.sortingLayerName = "PostFX";
        rend.material.shader = fxShader;
        Init(Screen.width, Screen.height);
    }

    public void Init(int screenWidth, int screenHeight)
    {
        // A created RenderTexture cannot change size, so it is released before width or height is
        // set.
        if (renderTex.width != screenWidth || renderTex.height != screenHeight) {
            renderTex.Release();
        }

        if (renderTex.width != screenWidth) {
            renderTex.width = screenWidth;
        }

        if (renderTex.height != screenHeight) {
            renderTex.height = screenHeight;
        }

        // A 1920 by 1080 screen gives a scale of 19.2 by 10.8.
        rend.transform.localScale = new Vector3(screenWidth * 0.01f, screenHeight * 0.01f, 1f);
        postfxCam.targetTexture = null;
        postfxCam.targetTexture = renderTex;
    }

    void Start () {
        Init();
    }

    void Update()
    {
        // A time of 2160 gives 2160 % 1440 = 720, so the gradient is sampled at 0.5.
        rend.material.SetColor("_MainColor", gradient.Evaluate((float)(TimeManager.getTimeSinceBeginning() % minutesInDay) / minutesInDay));
    }

}
