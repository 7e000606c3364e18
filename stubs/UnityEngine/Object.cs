// Stand-in for Unity's Object, GameObject, Component, Transform and MonoBehaviour: not Unity, only
// what the game's scripts call, so that they run outside the engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        internal virtual bool Gone { get { return destroyed; } }

        internal Object Copy() { return (Object)MemberwiseClone(); }

        //A destroyed object counts as null, as in Unity
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.Gone; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return base.Equals(o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        //Clones a GameObject (or a component's GameObject) into the scene and wakes it up
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject clone = source.Clone();
            clone.name = source.name + "(Clone)";
            Vector3 from = source.transform.position;
            foreach (GameObject g in clone.Tree()) //children keep their offset to the root
            {
                Vector3 p = g.transform.position;
                g.transform.position = new Vector3(position.x + p.x - from.x, position.y + p.y - from.y, position.z + p.z - from.z);
            }
            clone.transform.rotation = rotation;
            Engine.scene.Add(clone);
            foreach (GameObject g in clone.Tree())
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>()) Engine.Send(b, "Awake");
            if (original is GameObject) return clone;
            return clone.components[source.components.IndexOf((Component)original)];
        }

        public static void Destroy(Object obj) { Destroy(obj, 0); }

        //Takes effect at the end of the frame in which the time is up
        public static void Destroy(Object obj, float t)
        {
            if (obj) Engine.destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal List<Component> components = new List<Component>();
        internal List<GameObject> children = new List<GameObject>();
        internal GameObject parent;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            AddComponent(typeof(Transform));
            foreach (Type type in components) AddComponent(type);
        }

        internal override bool Gone { get { return destroyed || (parent != null && parent.Gone); } }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }

        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }

        public static GameObject Find(string name) { return Engine.Objects.FirstOrDefault(g => g.name == name); }
        public static GameObject FindGameObjectWithTag(string tag) { return Engine.Objects.FirstOrDefault(g => g.tag == tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Objects.Where(g => g.tag == tag).ToArray(); }

        internal IEnumerable<GameObject> Tree() { return new[] { this }.Concat(children.SelectMany(c => c.Tree())); }

        //Copies the components' field values and the child objects
        internal GameObject Clone()
        {
            GameObject clone = (GameObject)Copy();
            clone.components = new List<Component>();
            foreach (Component c in components)
            {
                Component copy = (Component)c.Copy();
                copy.gameObject = clone;
                copy.started = false;
                clone.components.Add(copy);
            }
            clone.children = children.Select(c => c.Clone()).ToList();
            foreach (GameObject c in clone.children) c.parent = clone;
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        internal bool started;

        internal override bool Gone { get { return gameObject.Gone; } }

        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public GUIText guiText { get { return GetComponent<GUIText>(); } }

        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return gameObject.GetComponent(type); }
    }

    //The engine calls Awake, Start, FixedUpdate, Update, OnGUI, OnTriggerEnter2D and OnMouseEnter by name
    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        /// <summary>
        /// Position is a plain field in this stub, so moving a parent leaves its children where
        /// they are, unlike Unity, where children follow their parent.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation;

        public Transform parent
        {
            // This stub adds the object to the new parent's children without removing it from an
            // earlier parent, and a null value throws, unlike Unity, which moves the object and
            // makes null detach it.
            set { gameObject.parent = value.gameObject; value.gameObject.children.Add(gameObject); }
        }

        public Transform Find(string name)
        {
            // This stub matches only a direct child's name, unlike Unity, which also accepts a
            // path such as "a/b".
            GameObject child = gameObject.children.FirstOrDefault(c => c.name == name);
            return child == null ? null : child.transform;
        }
    }
}
