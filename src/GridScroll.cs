/*
 * Scrolls grid content vertically by whole rows with up and down buttons: each click moves a
 * target position by one row, clamped to 0..maxPos, and Update glides the content toward it at
 * speed times speedFactor. Clicks made while still moving double speedFactor. Each click is
 * logged, and HandlePlaybackEvent replays a logged click by jumping straight to its target.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridScroll : MonoBehaviour
{
	public Button btnUp;
	public Button btnDn;
	public RectTransform content;

	public float scrollStep = 100;
	public float targetPos;
	public float speedFactor = 1;
	public float speed = 200; // per sec

	public RectTransform container;
	public Rect vpRect;
	public float maxPos = 700;


	LogManager _logManager;
	LogManager logManager => _logManager = _logManager ? _logManager : GetComponentInParent<LogManager>();

	public float curPos
	{
		get => content.localPosition.y;
		set => content.localPosition = new Vector3(0, value, 0);
	}

	protected virtual void Start()
	{
		btnUp.onClick.AddListener(() => Scroll(true));
		btnDn.onClick.AddListener(() => Scroll(false));
		targetPos = 0;
	}

	public void InitComponents()
	{
		btnUp = Utils.GetChildComponentByName<Button>(this, "ButtonUp", false);
		btnDn = Utils.GetChildComponentByName<Button>(this, "ButtonDown", false);
		content = Utils.GetChildComponentByName<RectTransform>(this, "Content", false);
		var vp = Utils.GetChildComponentByName<RectTransform>(this, "Viewport", false);
		
		var grid = content.GetComponentInChildren<GridLayoutGroup>();
		container = grid.GetComponent<RectTransform>();
		scrollStep = grid.cellSize.y + grid.spacing.y;

		// Rows needed to reveal the overflow, rounded up; e.g. content 500, viewport 300 and step
		// 90 give ceil(2.22) = 3 rows and maxPos 270.
		var rows = (int) Mathf.Ceil((content.rect.height - vp.rect.height) / scrollStep);
		maxPos = scrollStep * rows;
		speed = 200;
		speedFactor = 1;
	}

	protected void Scroll(bool up)
	{
		// Example: a second click mid-scroll makes speedFactor 2 and a third makes it 4; a click
		// at rest resets it to 1.
		if (curPos != targetPos)  // in the middle of scrolling: scroll faster
			speedFactor *= 2;
		else
			speedFactor = 1;

		if (up)
			targetPos = Mathf.Max(targetPos - scrollStep, 0);
		else
			targetPos = Mathf.Min(targetPos + scrollStep, maxPos);
		
		logManager.AddEvent(new LogEvent("setTargetPos", this));
	}

	protected void Update()
	{
		if (curPos != targetPos)
		{
			var step = Time.deltaTime * speed * speedFactor;
			if (curPos < targetPos)
				curPos = Mathf.Min(curPos + step, targetPos);
			else
				curPos = Mathf.Max(curPos - step, targetPos);
		}

		// Each button hides at its end of the range.
		btnUp.gameObject.SetActive(curPos > 0);
		btnDn.gameObject.SetActive(curPos < maxPos);
	}

	public void SetPosImmediatly(float pos)
	{
		curPos = pos;
		targetPos = pos;
	}

	public class LogEvent : LogEventBase
	{
		public float targetScrollPos, scrollPos;
		public string src;

		public LogEvent(string evtName, GridScroll scroll) : base(evtName)
		{
			src = scroll.name;
			scrollPos = scroll.curPos;
			targetScrollPos = scroll.targetPos;
		}
	}

	public bool HandlePlaybackEvent(LogEventBase logEvent)
	{
		// Accepts only events from a scroll with the same GameObject name and the setTargetPos
		// name; the replay skips the glide.
		if (logEvent is LogEvent evt && evt.src == name && evt.eventName == "setTargetPos")
		{
			SetPosImmediatly(evt.targetScrollPos);
			return true;
		}
		else
			return false;
	}
}
