// Stand-in for the engine's UI (Unity's UnityEngine.UI, UnityEngine.EventSystems,
// UnityEngine.Events and TMPro namespaces): plain components that keep the state the project sets.
// Layout is the renderer's part and is not done here.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners added at run time are not copied with their object.</summary>
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners() => listeners.Clear();

        /// <summary>A listener's exception is logged and the others still run.</summary>
        protected void InvokeAll(Action<Delegate> call)
        {
            foreach (var l in listeners.ToArray()) EngineHost.Safe(() => call(l));
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction a) => listeners.Add(a);

        public void Invoke() => InvokeAll(l => ((UnityAction)l)());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> a) => listeners.Add(a);

        public void Invoke(T0 arg) => InvokeAll(l => ((UnityAction<T0>)l)(arg));
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position, delta;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic { }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Only interactable is checked here; Unity's Button also requires the button to be
            // active and enabled before onClick fires.
            if (interactable) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField] bool m_IsOn;

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Unity also requires the toggle to be active and enabled before a click flips it,
            // which is not checked here.
            if (interactable) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        public Direction direction;

        [SerializeField] float m_MinValue, m_MaxValue = 1, m_Value;

        public float minValue { get => m_MinValue; set { m_MinValue = value; this.value = m_Value; } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; this.value = m_Value; } }

        /// <summary>Clamped to the range; a change is reported to the listeners.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                var v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>Vertical only: the content moves by its velocity, slowing down, and stops at either end.</summary>
    public class ScrollRect : UIBehaviour
    {
        const float decelerationRate = .135f;

        public RectTransform content, viewport;
        /// <summary>
        /// normalizedPosition is a plain field here, and changing it moves no content; in Unity it
        /// is read from the content's position and sets it.
        /// </summary>
        public Vector2 velocity, normalizedPosition;

        void LateUpdate()
        {
            float range = content.rect.height - viewport.rect.height;
            if (velocity == Vector2.zero || range <= 0) return;
            // A positive velocity moves the content up, towards its bottom end (y 0).
            float y = normalizedPosition.y - velocity.y * Time.deltaTime / range;
            velocity *= Mathf.Pow(decelerationRate, Time.deltaTime);
            if (y <= 0 || y >= 1 || Mathf.Abs(velocity.y) < 1) velocity = Vector2.zero;
            normalizedPosition = new Vector2(normalizedPosition.x, Mathf.Clamp01(y));
        }
    }

    public class LayoutGroup : UIBehaviour { }

    public class HorizontalLayoutGroup : LayoutGroup { }

    public class VerticalLayoutGroup : LayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100), spacing;
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution;
        public float matchWidthOrHeight;
    }

    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}

namespace TMPro
{
    using UnityEngine.UI;

    public class TMP_Text : Graphic
    {
        [SerializeField] string m_text = "";

        public string text { get => m_text; set => m_text = value ?? ""; }

        public bool autoSizeTextContainer;

        public void SetText(string sourceText) => text = sourceText;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [SerializeField] string m_Text = "";

        /// <summary>
        /// Setting text raises no event here; TMP_InputField's setter also fires onValueChanged.
        /// </summary>
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }
}
