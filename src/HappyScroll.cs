/*
 * Wraps a ScrollRect with up and down buttons that fling the content by setting its velocity, and
 * shows the buttons and optional fade overlays only when more content lies in that direction.
 * Clear and Add manage the content's children.
 */
using UnityEngine;
using UnityEngine.UI;

public class HappyScroll : MonoBehaviour
{
	public ScrollRect scroll;
	public Button btnUp;
	public Button btnDn;
	public float buttonScrollForce = 1;

	public Transform fadeTop, fadeBottom;

	void Start()
	{
		InitComponents();
	}

	public void GoHome()
	{
		scroll.velocity = Vector2.zero;
		scroll.normalizedPosition = Vector2.zero;
	}

	public void InitComponents()
	{
		scroll = GetComponent<ScrollRect>();
		fadeTop = Utils.GetChildComponentByName<Transform>(this, "FadeTop", false);
		fadeBottom = Utils.GetChildComponentByName<Transform>(this, "FadeBottom", false);
		btnUp = Utils.GetChildComponentByName<Button>(this, "ButtonUp", false);
		btnDn = Utils.GetChildComponentByName<Button>(this, "ButtonDown", false);

		buttonScrollForce = 500;

		// Up sets a negative velocity and Down a positive one; InitComponents overrides any
		// serialized force with 500.
		Utils.SetButtonClickAction(btnUp, () => scroll.velocity = new Vector2(0, -buttonScrollForce));
		Utils.SetButtonClickAction(btnDn, () => scroll.velocity = new Vector2(0, buttonScrollForce));
	}

	void Update()
	{
		var fit = scroll.content.rect.height < scroll.viewport.rect.height;

		// The small margins keep float drift at the ends from leaving a button visible; a
		// normalized y of 1 is the top of a ScrollRect.
		btnDn.gameObject.SetActive(!fit && scroll.normalizedPosition.y > .001);
		btnUp.gameObject.SetActive(!fit && scroll.normalizedPosition.y < .999);

		// Fades mirror the buttons and are driven only when both exist.
		if (fadeTop && fadeBottom)
		{
			fadeTop.gameObject.SetActive(btnUp.gameObject.activeSelf);
			fadeBottom.gameObject.SetActive(btnDn.gameObject.activeSelf);
		}
	}

	public void Clear()
	{
		Utils.RemoveAllChildren(scroll.content);
	}

	public void Add(GameObject go)
	{
		go.transform.SetParent(scroll.content);
	}
}
