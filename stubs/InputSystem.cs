// Stand-in for the Input System package (UnityEngine.InputSystem): named actions whose values the
// host sets, raising started, performed and canceled as value actions do, and the mouse.
using System;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public struct CallbackContext
        {
            public InputAction action { get; internal set; }

            public T ReadValue<T>() where T : struct => action.ReadValue<T>();
        }

        object current;
        int performedFrame = -1;

        public InputAction(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public T ReadValue<T>() where T : struct => current is T value ? value : default;

        /// <summary>
        /// Actuated at least to the default press point of 0.5.
        /// </summary>
        public bool IsPressed() => Magnitude(current) >= 0.5f;

        /// <summary>
        /// Performed during this frame.
        /// </summary>
        public bool triggered => performedFrame == Time.frameCount;

        static float Magnitude(object value)
        {
            switch (value)
            {
                case float f:
                    return Math.Abs(f);
                case Vector2 v:
                    return v.magnitude;
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// Host input for the coming frame: a float or a Vector2; zero releases the action.
        /// </summary>
        public void SetValue(object value)
        {
            bool was = Magnitude(current) > 0, now = Magnitude(value) > 0;
            current = value;
            var context = new CallbackContext { action = this };
            if (!was && now)
            {
                started?.Invoke(context);
            }
            if (now)
            {
                performedFrame = Time.frameCount + 1;
                performed?.Invoke(context);
            }
            if (was && !now)
            {
                canceled?.Invoke(context);
            }
        }
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action)
        {
            InputActionReference reference = CreateInstance<InputActionReference>();
            reference.action = action;
            reference.name = action.name;
            return reference;
        }
    }

    public static class InputActionRebindingExtensions
    {
    }

    /// <summary>
    /// The one mouse; the host moves it and presses its right button.
    /// </summary>
    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();

        public Vector2Control position { get; } = new Vector2Control();
        public Vector2Control delta { get; } = new Vector2Control();
        public ButtonControl rightButton { get; } = new ButtonControl();

        /// <summary>
        /// Host input: the pointer now rests here.
        /// </summary>
        public void Move(Vector2 screenPosition)
        {
            position.Set(screenPosition, int.MaxValue);
        }

        /// <summary>
        /// Host input: movement during the coming frame only.
        /// </summary>
        public void Look(Vector2 movement)
        {
            delta.Set(movement, Time.frameCount + 1);
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl
    {
        internal float value;
        internal int lastFrame = int.MaxValue;

        public float ReadValue() => Time.frameCount <= lastFrame ? value : 0f;
    }

    public class Vector2Control
    {
        public AxisControl x { get; } = new AxisControl();
        public AxisControl y { get; } = new AxisControl();

        public Vector2 ReadValue() => new Vector2(x.ReadValue(), y.ReadValue());

        /// <summary>
        /// Holds the value until the end of the given frame.
        /// </summary>
        internal void Set(Vector2 v, int untilFrame)
        {
            x.value = v.x;
            y.value = v.y;
            x.lastFrame = y.lastFrame = untilFrame;
        }
    }

    public class ButtonControl
    {
        int pressedFrame = -1;

        public bool isPressed { get; private set; }

        public bool wasPressedThisFrame => pressedFrame == Time.frameCount;

        /// <summary>
        /// Host input for the coming frame.
        /// </summary>
        public void Set(bool pressed)
        {
            if (pressed && !isPressed)
            {
                pressedFrame = Time.frameCount + 1;
            }
            isPressed = pressed;
        }
    }
}
