// Stand-in for Unity's immediate-mode GUI, Gizmos, TextEditor clipboard and Profiler: nothing is drawn or sampled.
namespace UnityEngine
{
    public static class GUI
    {
        public static void Box(Rect position, string text) { }

        // True when a click is released inside the button (GUI space: y grows downwards).
        public static bool Button(Rect position, string text)
        {
            if (!Input.GetMouseButtonUp(0)) return false;
            Vector3 m = Input.mousePosition;
            float gy = Screen.height - m.y;
            return m.x >= position.x && m.x < position.x + position.width && gy >= position.y && gy < position.y + position.height;
        }
    }

    public static class GUILayout
    {
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class Profiler
    {
        public static int maxNumberOfSamplesPerFrame { get; set; }
    }

    // OnFocus selects the whole text; Copy puts the selection on the clipboard, which the host reads from TextEditor.clipboard.
    public class TextEditor
    {
        bool m_AllSelected;

        public static string clipboard = "";

        public string text { get; set; } = "";

        public void OnFocus() { m_AllSelected = true; }

        public void Copy()
        {
            if (m_AllSelected && text.Length > 0) clipboard = text;
        }
    }
}
