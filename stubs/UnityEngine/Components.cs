// Stand-in for Unity's built-in components and assets: not Unity, only what the game's scripts call.
// Nothing is drawn or heard: sounds and the cursor are printed as lines.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class GUISkin : Object { }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public bool enabled = true;
    }

    public class Animator : Component
    {
        public float speed = 1;
        Dictionary<string, int> integers; //made by each instance on first use, so clones don't share it

        public void SetInteger(string name, int value)
        {
            if (integers == null) integers = new Dictionary<string, int>();
            integers[name] = value;
        }

        public int GetInteger(string name)
        {
            int value;
            return integers != null && integers.TryGetValue(name, out value) ? value : 0;
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        public void Play() { if (clip) Engine.Print("sound: " + gameObject.name + " plays " + clip.name); }
        public void Stop() { if (clip) Engine.Print("sound: " + gameObject.name + " stops " + clip.name); }
        public void PlayOneShot(AudioClip one_shot) { Engine.Print("sound: " + gameObject.name + " plays " + one_shot.name + " once"); }
    }

    //Mass 1, no gravity: the engine's physics step moves the body by its velocity
    public class Rigidbody2D : Component
    {
        internal Vector2 velocity;

        public void AddForce(Vector2 force)
        {
            velocity = new Vector2(velocity.x + force.x * Time.deltaTime, velocity.y + force.y * Time.deltaTime);
        }
    }

    //A 1x1 trigger box at its object's position
    public class Collider2D : Component { }

    public class GUIText : Component
    {
        public string text;
        public Color color = new Color(1, 1, 1, 1);
        Material own_material; //made by each instance on first use, so clones don't share it

        public Material material { get { return own_material ?? (own_material = new Material()); } }
    }

    public class Camera : Component
    {
        const float HALF_VIEW = 6.5f; //orthographic: half the 13 tiles the view shows

        public static Camera main { get { return GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>(); } }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / (2 * HALF_VIEW) + 0.5f, (p.y - c.y) / (2 * HALF_VIEW) + 0.5f, p.z - c.z);
        }
    }

    public enum CursorMode { Auto }

    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { Engine.Print("cursor: " + texture.name); }
    }
}
