// Stand-in for Unity's Input, KeyCode, Touch and TouchPhase (UnityEngine): this machine has no
// keyboard, mouse or touch screen attached to the game, so nothing is ever pressed.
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
        public static int touchCount { get { return 0; } }

        public static Vector3 mousePosition { get { return Vector3.zero; } }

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
            return false;
        }

        public static Touch GetTouch(int index)
        {
            // No touch is ever active; callers check touchCount first.
            return default(Touch);
        }
    }
}
