/*
 * Wraps a Slider with logging, an animated GoTo and pointer tracking. GoTo disables interaction,
 * and Update moves the value toward the goal at goToSpeed per second, calling the done action on
 * arrival. Restore sets the value, re-enables interaction and installs the change listener, which
 * logs after each move of more than a tenth of the range and notifies the listener. Pointer events
 * and playback use the same log.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HappySlider : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public float goToSpeed = 2; // val per sec

	[System.Serializable]
	public class LogEvent : LogEventBase
	{
		public string src;
		public float value;

		public LogEvent(string eventName, HappySlider slider) : base(eventName)
		{
			src = slider.name;
			value = slider.value;
		}
	}

	public Slider slider;

	public interface Listener
	{
		void OnSliderChange();
	}

	public Listener listener;
	float prevLoggedNormPos;

	public CanvasGroup canvasGroup;
	System.Action doWhenGoToDone;
	float goToVal;

	LogManager _logManager;
	LogManager logManager => _logManager = _logManager ? _logManager : GetComponentInParent<LogManager>();
	
	public System.Action<bool> onPointer;
	public bool pointerDown;

	public bool isHorizontal => slider.direction == Slider.Direction.LeftToRight ||
													slider.direction == Slider.Direction.RightToLeft;

	public float value
	{
		set => slider.value = value;
		get => slider.value;
	}

	public void InitComponents(Listener listener, float val, float minVal, float maxVal)
	{
		this.listener = listener;

		slider = GetComponentInChildren<Slider>(true);
		slider.minValue = minVal;
		slider.maxValue = maxVal;

		slider.value = val;

		canvasGroup = Utils.GetOrAddComponent<CanvasGroup>(gameObject);
	}
	
	public void GoTo(float val, System.Action doWhenDone)
	{
		goToVal = val;
		doWhenGoToDone = doWhenDone;
		slider.interactable = false;
	}

	public void SetEnabled(bool e)
	{
		slider.interactable = e;
		canvasGroup.alpha = e ? 1f : 0.5f;
	}

	void Update()
	{
		if(doWhenGoToDone != null)
		{
			// Exact equality is reached because the last step is clamped to goToVal by Min or Max.
			if (value == goToVal)
			{
				doWhenGoToDone();
				doWhenGoToDone = null;
			}
			else
			{
				var step = goToSpeed * Time.deltaTime;
				if (value < goToVal)
					value = Mathf.Min(value + step, goToVal);
				else
					value = Mathf.Max(value - step, goToVal);
			}
		}
	}

	/// <summary>
	/// Maps to 0..1; e.g. range 0..10 and value 2.5 give 0.25.
	/// </summary>
	float GetNormPos(float val) 
		=> (val - slider.minValue) / (slider.maxValue - slider.minValue);

	public void Restore(float value)
	{
		// Clearing first keeps the assignment below from reaching old listeners, and the new
		// listener is added after the value is set, so Restore logs only its own restore event.
		slider.onValueChanged.RemoveAllListeners();
		this.value = value;
		slider.interactable = true;
		doWhenGoToDone = null;

		logManager.AddEvent(new LogEvent("restore", this));

		prevLoggedNormPos = GetNormPos(value);

		slider.onValueChanged.AddListener((float val) =>
		{
			if (!slider.interactable) // ignore initial creation
				return;

			var normPos = GetNormPos(val);

			// Example: range 0..10 and last logged 2.0 (0.2); moving to 3.5 (0.35) logs and makes
			// 0.35 the new reference, while 2.9 does not log.
			if (slider.interactable &&
				Mathf.Abs(prevLoggedNormPos - normPos) > .1f)  // log without update spam
			{
				logManager.AddEvent(new LogEvent("slide", this));
				prevLoggedNormPos = normPos;
			}

			if (listener != null)
				listener.OnSliderChange();

		});
	}

	void OnPointerUpOrDown(bool down)
	{
		// Interactable is also false while GoTo is animating, so pointer events are ignored then
		// too.
		if (!slider.interactable)  // ignore during Restore()
			return;
		logManager.AddEvent(new LogEvent(down ? "pointerDown" : "pointerUp", this));

		pointerDown = down;

		if(onPointer != null)
			onPointer(down);
	}


	public void OnPointerDown(PointerEventData eventData)
	{
		OnPointerUpOrDown(true);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		OnPointerUpOrDown(false);
	}

	/// <summary>
	/// Replays any event of this slider, whatever its event name.
	/// </summary>
	public bool HandlePlaybackEvent(LogEventBase logEvent)
	{
		if (logEvent is not LogEvent evt || evt.src != name)
			return false;

		// Assigning the value fires onValueChanged, so while interactable the replay also reaches
		// the listener and may log a slide.
		value = evt.value;
		return true;
	}
}
