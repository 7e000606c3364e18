// Stand-in for Unity's immediate-mode GUI and Application: not Unity, only what the game's scripts call.
// Each GUI call is recorded as a line of text for the frame; a Button is pressed when the host's click
// of that frame falls in its rect.

namespace UnityEngine
{
    public class GUIContent
    {
        public string text;
        public Texture image;

        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
    }

    public static class GUI
    {
        public static GUISkin skin;
        internal static Vector2? click;

        public static void Box(Rect position, string text) { Engine.Gui.Add("Box " + position + " " + text); }

        public static bool Button(Rect position, string text)
        {
            Engine.Gui.Add("Button " + position + " " + text);
            return click.HasValue && position.Contains(click.Value);
        }

        public static bool Button(Rect position, GUIContent content) { return Button(position, content.text); }

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
        {
            Engine.Gui.Add("Texture " + position + " " + image.name);
        }
    }

    public static class Application
    {
        //Carried out at the end of the frame
        public static void LoadLevel(string name) { Engine.level_to_load = name; }
    }
}
