/*
 * Keeps a CanvasScaler's width-or-height matching in step with the size of the RectTransform on
 * the same object. Start caches the RectTransform and runs Adjust. Update reruns Adjust whenever
 * the rect size differs from the last size stored in the static screenSize.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class ScreenSizeManager : MonoBehaviour
{
    public static readonly Vector2 referenceResolution = new Vector2(1920f, 1080f);
    private static ScreenSizeManager _instance; 
    /// <summary>
    /// Finds the scene's instance on first access and caches it.
    /// </summary>
    private static ScreenSizeManager instance { get { return _instance == null ? _instance = FindObjectOfType<ScreenSizeManager>() : _instance; } }
  
    public static Vector2 screenSize;
 
    private RectTransform rt;
    private Vector2 prevScreenSize;
    public static bool isAtReferenceResolution => instance.GetComponent<RectTransform>().rect.size == referenceResolution;


    void Start()
    {
        rt = GetComponent<RectTransform>();
        Adjust();
    }

    public void Adjust()
    {
        if (!Application.isPlaying) { Debug.LogError("Only adjust when playing"); return; }
        screenSize = rt.rect.size;
        CanvasScaler canvasScaler = GetComponent<CanvasScaler>();
        canvasScaler.referenceResolution = referenceResolution;
        float v1 = referenceResolution.x / referenceResolution.y;
        float v2 = screenSize.x / screenSize.y;
        canvasScaler.matchWidthOrHeight = 0;
        // For example, a 2560x1080 rect gives 2.37, which is more than 1.78, so matching switches
        // to height (1). Narrower aspects keep width (0).
        if (v2 > v1)
        {
            canvasScaler.matchWidthOrHeight = 1;
        }
    }

    void Update()
    {
        if (rt.rect.size != screenSize) Adjust();
    }
}
