/*
 * Shows one pointer arrow, found under the top canvas, at a given position and rotation, then
 * pulses its scale each frame: it grows from 1 to maxScale over the first half of duration and
 * settles to finalScale over the second half. Show resets the timer and scale that Update reads.
 */
using UnityEngine;

public class Arrow : MonoBehaviour
{
	public float duration = 1;
	public float maxScale = 1.5f;
	public float finalScale = 1f;

	public RectTransform testRt;

	public enum Direction { Down, Right }


	static Vector3 GetEuler(Direction dir) => 
		dir == Direction.Right ? new Vector3(0, 0, 90) : Vector3.zero;


	static Arrow _instance;
	/// <summary>
	/// Cached after the first lookup, which includes inactive children because Start deactivates
	/// the arrow.
	/// </summary>
	public static Arrow instance => _instance ? _instance : (_instance = TopCanvas.instance.GetComponentInChildren<Arrow>(true));

	float startTime;
	bool hideWhenDone = false;
	RectTransform rt;

	void Start()
	{
		gameObject.SetActive(false);
		rt = GetComponent<RectTransform>();
	}

	public static void Show(Vector3 pos, Direction dir, bool hideWhenDone)
	{
		instance.transform.position = pos;
		instance.transform.eulerAngles = GetEuler(dir);
		instance.transform.localScale = Vector3.one;

		instance.startTime = Time.time;
		instance.hideWhenDone = hideWhenDone;

		instance.gameObject.SetActive(true);
	}

	public static void Hide()
	{
		instance.gameObject.SetActive(false);
	}

	void Update()
	{
		var t = Time.time - startTime;

		var c = t / duration;

		// Past duration the scale stays where the last frame left it, and the arrow hides only if
		// Show asked for it.
		if (c > 1)
		{
			if (hideWhenDone)
				Hide();
		}
		else
		{
			var w = .5f;
			if(c < w)
			{
				var x = c / w;
				rt.localScale = Vector3.one * (1 + (maxScale - 1) * x);
			}
			else
			{
				// Example: duration 1, maxScale 1.5, finalScale 1, t 0.75 gives c 0.75, y 0.5 and
				// scale 1.25.
				var y = 1 - ((c - w) / (1 - w));
				rt.localScale = Vector3.one * (finalScale + (maxScale - finalScale) * y);
			}
		}
	}
}
