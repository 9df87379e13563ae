// Stand-in for Unity's Input: no device; the host scripts key presses and clicks (PressKey, Click), each seen for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3,
        Canceled = 4,
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Host requests wait here and become the state of the next frame when it begins (EngineHost.FrameStep).
        static readonly object gate = new object();
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static readonly Queue<KeyValuePair<int, Vector3>> pendingMouse = new Queue<KeyValuePair<int, Vector3>>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static readonly List<Touch> touches = new List<Touch>();
        static bool mouseHeld, mouseDown, mouseUp;
        static int mouseButton;
        static Vector3 lastMousePos;

        static Input()
        {
            EngineHost.FrameStep += BeginFrame;
        }

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount { get { return touches.Count; } }

        public static Touch GetTouch(int index) { return touches[index]; }

        public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        public static bool GetMouseButton(int button) { return button == mouseButton && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == mouseButton && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == mouseButton && mouseUp; }

        // "Mouse X"/"Mouse Y": the pointer's movement this frame, 0.1 per pixel as in Unity; other axes have no device.
        public static float GetAxis(string axisName)
        {
            if (axisName == "Mouse X") return (mousePosition.x - lastMousePos.x) * 0.1f;
            if (axisName == "Mouse Y") return (mousePosition.y - lastMousePos.y) * 0.1f;
            return 0f;
        }

        // Host hook: the key is down (GetKeyDown, GetKey) for exactly the next frame and up (GetKeyUp) the frame after.
        public static void PressKey(KeyCode key)
        {
            lock (gate) pendingKeys.Add(key);
        }

        // Host hook: a click at a screen point: the mouse button (0 left, 1 right; a left click is also touch 0) goes down
        // next frame, up the frame after (queued as button + 1 for down, its negative for up).
        public static void Click(Vector3 screenPos, int button = 0)
        {
            lock (gate)
            {
                pendingMouse.Enqueue(new KeyValuePair<int, Vector3>(button + 1, screenPos));
                pendingMouse.Enqueue(new KeyValuePair<int, Vector3>(-button - 1, screenPos));
            }
        }

        static void BeginFrame()
        {
            lock (gate)
            {
                keysUp.Clear();
                keysUp.UnionWith(keysDown);
                keysUp.ExceptWith(pendingKeys);
                keysDown.Clear();
                keysDown.UnionWith(pendingKeys);
                pendingKeys.Clear();

                lastMousePos = mousePosition;
                mouseDown = mouseUp = false;
                touches.Clear();
                if (pendingMouse.Count > 0)
                {
                    var step = pendingMouse.Dequeue();
                    mousePosition = step.Value;
                    mouseButton = System.Math.Abs(step.Key) - 1;
                    mouseDown = step.Key > 0;
                    mouseUp = !mouseDown;
                    mouseHeld = mouseDown;
                    if (mouseButton == 0) touches.Add(new Touch { position = step.Value, phase = mouseDown ? TouchPhase.Began : TouchPhase.Ended });
                }
            }
        }
    }
}
