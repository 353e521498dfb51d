// Part of the Unity engine stand-in: UI components (UnityEngine.UI), Canvas, CanvasGroup, EventSystems.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour { }

    public class PointerEventData
    {
        public float clickTime { get; set; }
        public PointerEventData(EventSystem eventSystem) { }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        // Nothing is drawn, so there is nothing to fade.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite spriteValue;
        Sprite overrideSpriteValue;
        public Sprite sprite { get => spriteValue; set => spriteValue = value; }
        public Sprite overrideSprite
        {
            get => overrideSpriteValue != null ? overrideSpriteValue : spriteValue;
            set => overrideSpriteValue = value;
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string textValue = "";
        public virtual string text { get => textValue; set => textValue = value ?? ""; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool interactableValue = true;
        public bool interactable { get => interactableValue; set => interactableValue = value; }
        /// <summary>
        /// Unity's IsInteractable also turns false when a parent CanvasGroup blocks interaction;
        /// here only the component's own flag counts.
        /// </summary>
        public virtual bool IsInteractable() => interactableValue;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent onClickValue = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => onClickValue; set => onClickValue = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // eventData is ignored; Unity's Button reacts only to the left mouse button.
            if (IsActive() && IsInteractable()) onClickValue.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool isOnValue = true;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        public bool isOn
        {
            get => isOnValue;
            set
            {
                if (isOnValue == value) return;
                isOnValue = value;
                if (value && group != null) group.TurnOthersOff(this);
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable() && !(isOn && group != null && !group.allowSwitchOff)) isOn = !isOn;
        }
    }

    // Toggles that share a group: one on turns the others off.
    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        internal void TurnOthersOff(Toggle on)
        {
            foreach (Toggle t in Runtime.ActiveComponents<Toggle>().ToList())
                if (t != on && t.group == this) t.isOn = false;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float valueValue;
        public SliderEvent onValueChanged = new SliderEvent();
        public float value
        {
            get => valueValue;
            set
            {
                // Always clamped to 0..1, as this stub has no minValue, maxValue or wholeNumbers,
                // which Unity's Slider applies.
                float v = Mathf.Clamp01(value);
                if (valueValue == v) return;
                valueValue = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public float horizontalNormalizedPosition;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing = Vector2.zero;
    }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight;
    }
}
