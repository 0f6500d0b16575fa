// Stand-in for UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems: UI values, and an
// EventSystem that routes the UI actions of Rewired players, as the Rewired input module does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction l in listeners.ToList()) l(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg) { foreach (UnityAction<T0> l in listeners.ToList()) l(arg); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        internal virtual bool Step(float direction) { return false; }
    }

    public class Button : Selectable, ISubmitHandler
    {
        [NonSerialized] public UnityEvent onClick = new UnityEvent();
        /// <summary>
        /// In this stub, submit fires onClick even when interactable is false or the object is
        /// inactive. Unity's Button ignores the press in that case.
        /// </summary>
        public void OnSubmit(BaseEventData eventData) { onClick.Invoke(); }
    }

    public class Toggle : Selectable, ISubmitHandler
    {
        [SerializeField] bool m_IsOn;
        [NonSerialized] public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
        /// <summary>
        /// In this stub, submit flips isOn even on a non-interactable toggle. Unity's Toggle
        /// ignores it there.
        /// </summary>
        public void OnSubmit(BaseEventData eventData) { isOn = !isOn; }
    }

    public class Slider : Selectable
    {
        public float minValue, maxValue = 1f;
        public bool wholeNumbers;
        [SerializeField] float m_Value;
        [NonSerialized] public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(wholeNumbers ? (float)Math.Round(value) : value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
        internal override bool Step(float direction)
        {
            // In this stub, a Slider always takes a horizontal move as a value step. Unity's
            // Slider steps only when no selectable lies in that direction, and otherwise moves the
            // selection.
            value += Math.Sign(direction) * (wholeNumbers ? 1f : (maxValue - minValue) * 0.1f);
            return true;
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options = new List<OptionData>();
        public Text captionText;
        [SerializeField] int m_Value;
        [NonSerialized] public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        public int value
        {
            get { return m_Value; }
            set
            {
                int v = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
                if (captionText != null && options.Count > 0) captionText.text = options[v].text;
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    using UnityEngine.UI;

    public class BaseEventData { }
    public class PointerEventData : BaseEventData { }
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public string horizontalAxis = "UIHorizontal", verticalAxis = "UIVertical", submitButton = "UISubmit", cancelButton = "UICancel";
        [NonSerialized] GameObject selected;
        [NonSerialized] readonly Dictionary<int, Vector2> lastAxes = new Dictionary<int, Vector2>();

        public GameObject currentSelectedGameObject => selected != null ? selected : null;

        void OnEnable() { current = this; }

        public void SetSelectedGameObject(GameObject selection)
        {
            if (selection == selected) return;
            GameObject old = selected;
            selected = selection;
            if (old != null) Execute<IDeselectHandler>(old, h => h.OnDeselect(new BaseEventData()));
            if (selection != null) Execute<ISelectHandler>(selection, h => h.OnSelect(new BaseEventData()));
        }

        static void Execute<T>(GameObject target, Action<T> call)
        {
            foreach (T handler in target.GetComponents<T>())
                if (!(handler is Behaviour b) || b.isActiveAndEnabled) call(handler);
        }

        void Update()
        {
            foreach (Rewired.Player player in Rewired.ReInput.players.Players)
            {
                if (!player.controllers.maps.IsCategoryEnabled("UI")) continue;
                var axes = new Vector2(player.GetAxisRaw(horizontalAxis), player.GetAxisRaw(verticalAxis));
                // In this stub, a held axis navigates only once, on the frame it leaves zero.
                // Unity's input modules repeat the move while the axis stays held.
                lastAxes.TryGetValue(player.id, out Vector2 last);
                lastAxes[player.id] = axes;
                GameObject target = currentSelectedGameObject;
                if (target == null || !target.activeInHierarchy) continue;
                if (player.GetButtonDown(submitButton)) Execute<ISubmitHandler>(target, h => h.OnSubmit(new BaseEventData()));
                else if (player.GetButtonDown(cancelButton)) Execute<ICancelHandler>(target, h => h.OnCancel(new BaseEventData()));
                else if (axes.x != 0 && last.x == 0) Navigate(target, new Vector2(Math.Sign(axes.x), 0));
                else if (axes.y != 0 && last.y == 0) Navigate(target, new Vector2(0, Math.Sign(axes.y)));
            }
        }

        void Navigate(GameObject from, Vector2 direction)
        {
            Selectable own = from.GetComponent<Selectable>();
            if (direction.x != 0 && own != null && own.Step(direction.x)) return;
            Vector2 origin = from.transform.position;
            Selectable best = null;
            float bestScore = 0f;
            foreach (Selectable s in FindObjectsOfType<Selectable>())
            {
                if (s.gameObject == from || !s.interactable || !s.isActiveAndEnabled) continue;
                Vector2 offset = (Vector2)s.transform.position - origin;
                float dot = Vector2.Dot(direction, offset.normalized);
                if (dot <= 0.0001f) continue;
                float score = dot / (offset.magnitude * offset.magnitude);
                if (score > bestScore) { bestScore = score; best = s; }
            }
            if (best != null) SetSelectedGameObject(best.gameObject);
        }
    }
}
