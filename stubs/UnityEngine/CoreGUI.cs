// Stand-in for Unity's immediate-mode GUI: Label and DrawTexture calls made in OnGUI are recorded (StandIn.LastGUI).
namespace UnityEngine
{
    /// <summary>Draws nothing; each call during OnGUI adds a StandIn.Drawn record.</summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Record("label", position, text, null);
        }

        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
            Record("label", position, content?.text, content?.image);
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            Record("texture", position, null, image);
        }

        private static void Record(string kind, Rect rect, string text, Texture image)
        {
            // Outside OnGUI, where drawing is null, the call is dropped without a word, unlike
            // Unity, which throws an ArgumentException saying GUI functions can only be called
            // from inside OnGUI.
            if (StandIn.drawing != null)
            {
                StandIn.drawing.Add(new StandIn.Drawn { Kind = kind, rect = rect, text = text, texture = image == null ? null : image.name, alpha = color.a });
            }
        }

        internal static void Reset()
        {
            color = Color.white;
            enabled = true;
            depth = 0;
        }
    }

    /// <summary>Text settings; kept, not applied.</summary>
    public class GUIStyle
    {
        public TextAnchor alignment;
        public Font font;
        public int fontSize;
        public bool wordWrap;
        public GUIStyleState normal = new GUIStyleState();
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    /// <summary>Text and an optional picture for a label.</summary>
    public class GUIContent
    {
        public string text;
        public Texture image;

        public GUIContent(string text)
        {
            this.text = text;
        }

        public GUIContent(string text, Texture image)
        {
            this.text = text;
            this.image = image;
        }
    }
}
