// Stand-in for the Unity player itself: not Unity. It holds the loaded scene and runs the frames that
// the host (the example, or a test) asks for: Start, FixedUpdate, a plain 2D trigger step, Update and
// OnGUI on the behaviours, then due Destroys and a pending LoadLevel; each frame is 0.02 s.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly Dictionary<string, Func<GameObject[]>> Scenes = new Dictionary<string, Func<GameObject[]>>();
        public static readonly List<string> Printed = new List<string>(); //Debug lines, sounds and the cursor, for the host to show
        public static readonly List<string> Gui = new List<string>(); //what OnGUI drew in the last frame

        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        internal static string level_to_load;
        static HashSet<Tuple<Collider2D, Collider2D>> touching = new HashSet<Tuple<Collider2D, Collider2D>>();
        static Vector2? click;
        static bool pointer_in;

        public static IEnumerable<GameObject> Objects { get { return scene.SelectMany(g => g.Tree()).Where(g => !g.Gone); } }

        internal static void Print(string line) { Printed.Add(line); }

        //Holds these keys (Unity's names) from the next frame until the next Press; they go down on its first frame
        public static void Press(params string[] keys)
        {
            string unknown = keys.FirstOrDefault(k => !Input.names.ContainsKey(k));
            if (unknown != null) throw new ArgumentException("unknown key: " + unknown);
            Input.held = new HashSet<KeyCode>(keys.Select(k => Input.names[k]));
            Input.down = new HashSet<KeyCode>(Input.held);
        }

        //Clicks at this GUI point in the next frame; the pointer is then on the window
        public static void Click(float x, float y) { click = new Vector2(x, y); }

        public static void Frame()
        {
            Gui.Clear();
            StartNew();
            if (click.HasValue && !pointer_in)
            {
                pointer_in = true;
                Send(Behaviours(), "OnMouseEnter");
            }
            Send(Behaviours(), "FixedUpdate");
            Step();
            Send(Behaviours(), "Update");
            GUI.click = click;
            Send(Behaviours(), "OnGUI");
            GUI.click = click = null;
            Input.down.Clear();

            foreach (KeyValuePair<Object, float> due in destroys.Where(d => d.Value <= Time.time).ToList())
            {
                destroys.Remove(due);
                due.Key.destroyed = true;
                scene.Remove(due.Key as GameObject);
            }
            if (level_to_load != null) Load();
            Time.time += Time.deltaTime;
        }

        //Empties the scene, makes the registered one, then wakes all its objects once they all exist and starts them
        static void Load()
        {
            foreach (GameObject g in scene) g.destroyed = true;
            scene.Clear();
            destroys.Clear();
            touching.Clear();
            pointer_in = false;
            scene.AddRange(Scenes[level_to_load]());
            level_to_load = null;
            foreach (MonoBehaviour b in Behaviours()) Send(b, "Awake");
            StartNew();
        }

        static void StartNew()
        {
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
        }

        static List<MonoBehaviour> Behaviours() { return Objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList(); }

        //Only started behaviours get the frame's messages
        static void Send(List<MonoBehaviour> behaviours, string message)
        {
            foreach (MonoBehaviour b in behaviours) if (b.started) Send(b, message);
        }

        //Calls the message by name, where the behaviour has it
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) return;
            try
            {
                method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        //Moves the bodies, then tells both sides of each pair of 1x1 boxes that starts to overlap
        static void Step()
        {
            foreach (Rigidbody2D body in Objects.SelectMany(g => g.components).OfType<Rigidbody2D>())
                body.transform.position = body.transform.position + new Vector3(body.velocity.x * Time.deltaTime, body.velocity.y * Time.deltaTime, 0);

            List<Collider2D> boxes = Objects.Select(g => g.GetComponent<Collider2D>()).Where(c => c != null).ToList();
            HashSet<Tuple<Collider2D, Collider2D>> now = new HashSet<Tuple<Collider2D, Collider2D>>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    Vector3 a = boxes[i].transform.position, b = boxes[j].transform.position;
                    if (Math.Abs(a.x - b.x) < 1 && Math.Abs(a.y - b.y) < 1) now.Add(Tuple.Create(boxes[i], boxes[j]));
                }
            foreach (Tuple<Collider2D, Collider2D> pair in now.Where(p => !touching.Contains(p)).ToList())
            {
                foreach (MonoBehaviour b in pair.Item1.gameObject.components.OfType<MonoBehaviour>()) Send(b, "OnTriggerEnter2D", pair.Item2);
                foreach (MonoBehaviour b in pair.Item2.gameObject.components.OfType<MonoBehaviour>()) Send(b, "OnTriggerEnter2D", pair.Item1);
            }
            touching = now;
        }
    }
}
