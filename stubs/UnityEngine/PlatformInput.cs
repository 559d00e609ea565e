// Stand-in for Unity's Input, KeyCode, Touch and TouchPhase (UnityEngine): this machine has no
// keyboard, mouse or touch screen attached to the game. The host may tap a screen point (Tap):
// the press is down during the next frame only, as the mouse's first button and as the first
// touch (phase Began); the mouse stays where the last tap was.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        D = 100,
        E = 101,
        L = 108,
        R = 114,
        LeftShift = 304,
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static Vector3 s_Position;
        private static int s_TapFrame = -1;

        /// <summary>The host's tap at a screen point, down during the next frame.</summary>
        public static void Tap(Vector3 screenPosition)
        {
            s_Position = new Vector3(screenPosition.x, screenPosition.y, 0f);
            s_TapFrame = Time.frameCount + 1;
        }

        internal static void Reset()
        {
            s_TapFrame = -1;
        }

        private static bool Tapping
        {
            get { return Time.frameCount == s_TapFrame; }
        }

        public static int touchCount { get { return Tapping ? 1 : 0; } }

        public static Vector3 mousePosition { get { return s_Position; } }

        public static bool GetKey(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && Tapping;
        }

        public static Touch GetTouch(int index)
        {
            Touch touch = new Touch();
            if (index == 0 && Tapping)
            {
                touch.position = new Vector2(s_Position.x, s_Position.y);
                touch.phase = TouchPhase.Began;
            }
            return touch;
        }
    }
}
