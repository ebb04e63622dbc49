/*
 * Runs the startup splash: Awake widens the camera and canvas for screens narrower than 9:16,
 * hides the logo images and starts a coroutine that fades them in, runs the DataManager splash
 * step, holds for a minimum time, waits for the purchaser to report ready or time out, fades the
 * logo out and loads scene 1.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ELBELIA;

public class SplashScreenController : MonoBehaviour
{
    [SerializeField]
    private Camera mCamera;

    [SerializeField]
    private Image[] contentElements;

    [SerializeField]
    private float initPurchaserTimeout = 8.0f;
    
    [SerializeField]
    private float logoMinTime = 2.0f;

    void Awake()
    {
        float aspect = mCamera.aspect;
        float optimumAspect = 9.0f / 16.0f;

        // Example: aspect 0.5 with orthographicSize 5 gives 5 × 0.5625 / 0.5 = 5.625, keeping the
        // 9:16 width visible; the canvas reference height becomes its width divided by 0.5.
        if (aspect < optimumAspect)
        {
            float currSize = mCamera.orthographicSize * optimumAspect;
            float newSize = currSize / aspect;
            mCamera.orthographicSize = newSize;

            var canvasScaler = GetComponent<CanvasScaler>();
            canvasScaler.referenceResolution = new Vector2(canvasScaler.referenceResolution.x, canvasScaler.referenceResolution.x / aspect);
        }

        UpdateLogoOpacity(0);

        DataManager.Instance.InitDataOnStart();

        StartCoroutine(SplashScreenRoutine());
    }

    void UpdateLogoOpacity(float logoOpacity)
    {
        Color col = Color.white;
        col.a = logoOpacity;
        foreach (Image content in contentElements)
        {
            content.color = col;
        }
    }

    IEnumerator SplashScreenRoutine()
    {
        Log.Red("SplashScreenController: SplashScreenRoutine start");
        const float dt = 0.03f;

        yield return null;

        float logoAnimationTimer = 0;
        const float animationTime = 0.3f;
        // With 0.03 s steps the 0.3 s fade takes about ten steps; the clamp makes the last one
        // land on full opacity.
        while (logoAnimationTimer < animationTime)
        {
            yield return new WaitForSeconds(dt);

            logoAnimationTimer += dt;

            if (logoAnimationTimer > animationTime)
            {
                logoAnimationTimer = animationTime;
            }

            UpdateLogoOpacity(logoAnimationTimer / animationTime);
        }

        float timestamp = Time.realtimeSinceStartup;

        DataManager.Instance.InitDataOnSplash();

        float deltaTime = Time.realtimeSinceStartup - timestamp;

        // The logo stays up at least logoMinTime; after this deltaTime counts that full time, so
        // with the defaults the purchaser wait has 8 − 2 = 6 s left.
        if (deltaTime < logoMinTime)
        {
            yield return new WaitForSeconds(logoMinTime - deltaTime);
            deltaTime = logoMinTime;
        }

        initPurchaserTimeout -= deltaTime;
        
        // Reading Instance creates the purchaser if none exists; IsReady also turns true when
        // initialization failed.
        while (!Purchaser.Instance.IsReady() && initPurchaserTimeout > 0)
        {
            initPurchaserTimeout -= 0.1f;
            yield return new WaitForSeconds(0.1f);
        }

        while (logoAnimationTimer > 0)
        {
            yield return new WaitForSeconds(dt);

            logoAnimationTimer -= dt;

            if (logoAnimationTimer < 0)
            {
                logoAnimationTimer = 0;
            }

            UpdateLogoOpacity(logoAnimationTimer / animationTime);
        }

        // LoadScene finishes on the next frame, so InitDataAfterSplash runs while this scene is
        // still loaded.
        SceneManager.LoadScene(1);

        DataManager.Instance.InitDataAfterSplash();

        Log.Red("SplashScreenController: SplashScreenRoutine end");
    }

}
