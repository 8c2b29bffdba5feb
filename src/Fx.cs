/*
 * Provides self-removing animation components: each Begin adds one to a GameObject, Update
 * advances it each frame, and on finishing it calls the optional callback and destroys only the
 * component. FxFadeout lowers a CanvasGroup's alpha, FxMoveToPos and FxMoveToTransform move at a
 * speed derived from the distance, and FxScaleCycle grows and shrinks the scale once.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FxFadeout : MonoBehaviour
{
    CanvasGroup canvasGroup;
    System.Action doWhenDone;
    float initialAlpha;

    private void Update()
    {
        // Falls by one per second, so a fade from alpha 1 takes one second; the object must carry
        // a CanvasGroup.
        canvasGroup.alpha -= Time.deltaTime;
        if (canvasGroup.alpha <= 0)
        {
            if (doWhenDone != null)
                doWhenDone();
            Destroy(this);
        }
    }

    private void OnDestroy()
    {
        // Restores the starting alpha when the component goes, so the object shows again after the
        // callback unless that hides it.
        canvasGroup.alpha = initialAlpha;
    }

    public static FxFadeout Begin (GameObject go, System.Action doWhenDone)
    {
        //===============================================================================
        FxFadeout result = go.AddComponent<FxFadeout>();
        result.canvasGroup = result.GetComponent<CanvasGroup>();
        result.doWhenDone = doWhenDone;
        result.initialAlpha = result.canvasGroup.alpha;
        return result;
    }

}

public class FxMoveToPos : MonoBehaviour
{
    float progress = 0; // 0..1
    Vector2 departure;
    Vector2 destination;
    System.Action doWhenDone;
    float speedFactor = 2f;
    protected bool local = false;

    protected virtual void Start()
    {
        // Departure is captured in Start, after Begin has set local and destination.
        departure = curPos;

        float distNorm = Vector2.Distance(departure, destination);
        if (distNorm == 0)
        {
            progress = 1f;
            return;
        }
        // Progress per second is 1000 / distance, giving a steady 1000 units per second, e.g. 500
        // units take half a second; zero distance finishes on the first Update.
        speedFactor = 1000 / distNorm;
    }

    protected virtual Vector3 curPos
    {
        //===============================================================================
        get
        {
            return local ? transform.localPosition : transform.position;
        }
        set
        {
            if (local)
                transform.localPosition = value;
            else
                transform.position = value;
        }
    }

    private void Update()
    {
        //===============================================================================
        progress = Mathf.Min(1f, progress + (Time.deltaTime * speedFactor));
        // Both ends are Vector2, so the resulting z is 0.
        curPos = Vector3.Lerp(departure, destination, progress);
        if (progress == 1)
        {
            if (doWhenDone != null)
                doWhenDone();
            Destroy(this);
        }
    }

    public static FxMoveToPos Begin(GameObject go, Vector2 destination, bool local, System.Action doWhenDone)
    {
        //===============================================================================
        FxMoveToPos result = go.AddComponent<FxMoveToPos>();

        result.destination = destination;
        result.doWhenDone = doWhenDone;
        result.local = local;

        return result;
    }


}

public class FxMoveToTransform : MonoBehaviour
{
    float progress = 0; // 0..1
    Vector2 departure;
    Transform targetTransform;
    System.Action doWhenDone;
    float speedFactor = 2f;
    public bool scaleAsWell = false;
    Vector2 startScale;

    private void Update()
    {
        //===============================================================================
        progress = Mathf.Min(1f, progress + (Time.deltaTime * speedFactor));
        // Follows the target's current position each frame, while the speed was fixed from the
        // distance at Begin.
        transform.position = Vector3.Lerp(departure, targetTransform.position, progress);

        if (scaleAsWell)
            transform.localScale = Vector3.Lerp(startScale, targetTransform.localScale, progress);
            
        if (progress == 1)
        {
            // Ends by logging the final position, and the scale if used, through Draggable, so a
            // replay lands in the same place.
            Draggable d = GetComponent<Draggable>();
            if (d) {
                d.SetWorldPos(transform.position);
                if (scaleAsWell)
                    d.SetLocalScale(transform.localScale);
            }

            if (doWhenDone != null)
                doWhenDone();
            Destroy(this);
        }
    }

    public static FxMoveToTransform Begin(GameObject go, Transform destination, System.Action doWhenDone)
    {
        //===============================================================================
        FxMoveToTransform result = go.AddComponent<FxMoveToTransform>();

        result.targetTransform = destination;
        result.departure = result.transform.position;
        result.doWhenDone = doWhenDone;
        result.startScale = result.transform.localScale;

        float distNorm = Vector2.Distance(result.departure, destination.position);
        if (distNorm == 0)
        {
            result.progress = 1f;
        }
        else
        {
            result.speedFactor = 1000 / Vector2.Distance(result.departure, destination.position);
        }

        return result;
    }
}

public class FxScaleCycle : MonoBehaviour
{
    float progress = 0; // 0..1
    float maxScale;
    Vector3 startScale;
    System.Action doWhenDone;

    private void Update()
    {
        // Grows to maxScale over a quarter second and back over the next.
        progress = Mathf.Min(1f, progress + Time.deltaTime * 2);
        // E.g. maxScale 1.2 at progress 0.25 gives c = 0.5 and 1.1 times the start scale; at
        // progress 1, c is 0 and the start scale returns.
        float c = progress < .5f ? progress * 2 : (1 - progress) * 2;
        transform.localScale = startScale * (1 + (maxScale - 1) * c);
        if (progress == 1)
        {
            if (doWhenDone != null)
                doWhenDone();
            Destroy(this);
        }
    }

    public static FxScaleCycle Begin(GameObject go, float maxScale, System.Action doWhenDone)
    {
        FxScaleCycle result = go.AddComponent<FxScaleCycle>();
        result.maxScale = maxScale;
        result.startScale = go.transform.localScale;
        result.doWhenDone = doWhenDone;
        return result;
    }
}
