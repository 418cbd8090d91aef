// Stand-in for the Unity engine (UnityEngine.UI, and the canvas types of UnityEngine): graphics and
// selectables that keep their state and raise their events as the engine's do. Nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        /// <summary>
        /// Empty in this stub, unlike Unity, which rebuilds the layout and geometry of every
        /// canvas.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// A screen point in the rectangle's own plane, from its pivot; the canvas is taken to be an
        /// overlay, so screen and canvas coincide.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and the result is always true in this stub, unlike Unity,
            // which returns false when the point cannot be projected onto the rectangle's plane.
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture
        {
            get => m_Texture;
            set => m_Texture = value;
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public string text
        {
            get => m_Text;
            set => m_Text = value;
        }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        /// <summary>
        /// The graphic set for it, else the first on its object (as the editor assigns it).
        /// </summary>
        public Graphic targetGraphic
        {
            get => m_TargetGraphic != null ? m_TargetGraphic : GetComponent<Graphic>();
            set => m_TargetGraphic = value;
        }

        public Image image
        {
            get => targetGraphic as Image;
            set => m_TargetGraphic = value;
        }

        public bool IsInteractable() => m_Interactable && isActiveAndEnabled;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        /// <summary>
        /// Any pointer button raises onClick in this stub, unlike Unity, which ignores clicks other
        /// than the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable())
            {
                m_OnClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] bool m_IsOn = true;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        /// <summary>
        /// Any pointer button flips the toggle in this stub, unlike Unity, which reacts only to the
        /// left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] float m_Value;

        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue
        {
            get => m_MinValue;
            set
            {
                m_MinValue = value;
                Set(m_Value, true);
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                m_MaxValue = value;
                Set(m_Value, true);
            }
        }

        public bool wholeNumbers
        {
            get => m_WholeNumbers;
            // Turning whole numbers on leaves the current value unrounded in this stub, unlike
            // Unity, which runs the value through Set again.
            set => m_WholeNumbers = value;
        }

        public float value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers)
            {
                v = Mathf.RoundToInt(v);
            }
            if (v == m_Value)
            {
                return;
            }
            m_Value = v;
            if (sendCallback)
            {
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        [SerializeField] float m_Vertical = 1f;
        [SerializeField] float m_Horizontal;

        public float verticalNormalizedPosition
        {
            get => m_Vertical;
            set => m_Vertical = value;
        }

        public Vector2 normalizedPosition
        {
            get => new Vector2(m_Horizontal, m_Vertical);
            set
            {
                m_Horizontal = value.x;
                m_Vertical = value.y;
            }
        }

        public void StopMovement()
        {
        }
    }

    public class AspectRatioFitter : MonoBehaviour
    {
        [SerializeField] float m_AspectRatio = 1f;

        public float aspectRatio
        {
            get => m_AspectRatio;
            set => m_AspectRatio = value;
        }
    }
}
