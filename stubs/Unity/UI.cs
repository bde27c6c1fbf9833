// Stand-in for UnityEngine.UI (with Canvas and CanvasGroup): the widgets keep their state and raise
// their events as Unity's do. There is no renderer and no layout pass: layout elements, shadows and
// outlines keep their settings, and rebuilding a layout changes nothing. A host clicks a Button or a
// Toggle through OnPointerClick, sets a Slider's value or an InputField's text, as a person would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual Material material { get => m_Material; set => m_Material = value; }
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }

        public void SetNativeSize()
        {
            // The sprite's pixel size is taken as it is. Unity scales it by the sprite's pixels
            // per unit against the canvas's reference pixels per unit, so the two agree only when
            // those are equal.
            if (m_Sprite != null) rectTransform.sizeDelta = m_Sprite.rect.size;
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }

        /// <summary>Interactable, and no CanvasGroup above it forbids interaction.</summary>
        public virtual bool IsInteractable()
            => m_Interactable && GetComponentsInParent<CanvasGroup>(true).All(g => g.interactable);

        private void Awake()
        {
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        /// <summary>A click does something only on an active, interactable button, as in Unity.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // eventData is ignored, so a click with any pointer button fires onClick. Unity acts
            // only on the left button.
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group?.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null && isActiveAndEnabled) m_Group.RegisterToggle(this);
            }
        }

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        private void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            if (!value && m_Group != null && isActiveAndEnabled && !m_Group.allowSwitchOff && m_Group.ActiveToggles().All(t => t == this)) return;
            m_IsOn = value;
            if (value && m_Group != null && isActiveAndEnabled) m_Group.NotifyToggleOn(this, notify);
            if (notify) onValueChanged.Invoke(value);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // As with Button, the pointer button is not checked here, while Unity toggles only on
            // a left click.
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        private void OnEnable() => m_Group?.RegisterToggle(this);

        private void OnDisable() => m_Group?.UnregisterToggle(this);
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        private readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!toggles.Contains(toggle)) toggles.Add(toggle);
        }

        internal void UnregisterToggle(Toggle toggle) => toggles.Remove(toggle);

        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (var other in toggles.ToArray())
            {
                if (other == toggle) continue;
                if (sendCallback) other.isOn = false;
                else other.SetIsOnWithoutNotify(false);
            }
        }

        public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t.isOn);
    }
}

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        /// <summary>Setting a bound clamps the value again, and says so if that changes it.</summary>
        public float minValue
        {
            get => m_MinValue;
            set { m_MinValue = value; Set(m_Value, true); }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set { m_MaxValue = value; Set(m_Value, true); }
        }

        /// <summary>Clamped to minValue..maxValue; a change raises onValueChanged.</summary>
        public float value
        {
            get => Mathf.Clamp(m_Value, m_MinValue, m_MaxValue);
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool notify)
        {
            float clamped = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == clamped) return;
            m_Value = clamped;
            if (notify) m_OnValueChanged.Invoke(clamped);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;

        public RectTransform content { get => m_Content; set => m_Content = value; }
    }

    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = "";

        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_PreferredWidth = -1f;

        public bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
        public float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
    }

    /// <summary>There is no layout pass: rebuilding changes nothing.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public abstract class BaseMeshEffect : UIBehaviour { }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);

        public Color effectColor { get => m_EffectColor; set => m_EffectColor = value; }
        public Vector2 effectDistance { get => m_EffectDistance; set => m_EffectDistance = value; }
    }

    public class Outline : Shadow { }
}
