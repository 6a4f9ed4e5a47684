// Stand-in for the immediate-mode GUI (GUI.skin, GUILayout.Label, GUIStyle, Event.current): styles keep their
// values; nothing is laid out or drawn, and no GUI event is ever being processed (Event.current is null).
namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, Repaint = 7, Layout = 8 }

    public class Event
    {
        public static Event current => null;
        public EventType type { get; set; }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            normal.background = other.normal.background;
        }

        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle label { get; set; } = new GUIStyle();
    }

    public static class GUI
    {
        static GUISkin s_Skin;

        public static GUISkin skin { get => s_Skin ?? (s_Skin = new GUISkin()); set => s_Skin = value; }
    }

    public static class GUILayout
    {
        public static void Label(string text, GUIStyle style)
        {
        }
    }
}
