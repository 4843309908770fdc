// Stand-in for the Unity engine (UnityEngine), not the engine: objects, components and transforms,
// written from what the game's scripts and its example host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        static bool Gone(Object o) => o is null || o.destroyed;

        // a destroyed object compares equal to null and is false as a bool
        public static bool operator ==(Object a, Object b) => Gone(a) || Gone(b) ? Gone(a) && Gone(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Gone(o);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        // Copies the whole hierarchy with its components; public fields are copied, and references
        // into the copied hierarchy point at the copies.
        public static GameObject Instantiate(GameObject original, Transform parent = null, bool worldPositionStays = false)
        {
            var map = new Dictionary<Object, Object>();
            var copy = Copy(original, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component && pair.Key is not Transform)
                {
                    // Only public instance fields are copied, unlike Unity, which also copies
                    // private fields marked with SerializeField.
                    foreach (var field in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    {
                        field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), map));
                    }
                }
            }
            if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
            Engine.Wake();
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.activeSelf = original.activeSelf;
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (var component in original.components.Where(c => c is not Transform))
            {
                map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
            }
            foreach (var child in original.transform.children)
            {
                Copy(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var copy) ? copy : o;
            if (value is not Array array) return value;
            var result = (Array)array.Clone();
            for (int i = 0; i < result.Length; i++) result.SetValue(Remap(array.GetValue(i), map), i);
            return result;
        }

        // takes effect at the end of the frame
        public static void Destroy(Object o)
        {
            if (o is not null) Engine.doomed.Add(o);
        }

        public static void DestroyImmediate(Object o) => Engine.Kill(o);

        public static void DontDestroyOnLoad(Object o) => ((o as Component)?.gameObject ?? (GameObject)o).kept = true;
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal bool kept;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Engine.roots.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        internal bool InScene
        {
            get
            {
                var t = transform;
                while (t.parent is not null) t = t.parent;
                return Engine.roots.Contains(t.gameObject);
            }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value) Engine.Wake();
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            Engine.components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        // these see active objects of the loaded scenes only
        public static GameObject Find(string name) => Engine.Active().FirstOrDefault(g => g.name == name);
        /// <summary>
        /// A tag that no object carries gives null here, unlike Unity, which throws for a tag that
        /// is not defined.
        /// </summary>
        public static GameObject FindWithTag(string tag) => Engine.Active().FirstOrDefault(g => g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Active().Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);
        /// <summary>
        /// This stops the routine on whichever behaviour runs it, unlike Unity, which stops only
        /// routines that this behaviour started; it also returns nothing where Unity's
        /// StartCoroutine returns a Coroutine.
        /// </summary>
        public void StopCoroutine(IEnumerator routine) => Engine.routines.RemoveAll(r => r.routine == routine);
    }

    // World values follow the parents: a point is scaled, turned about z, then moved, up the chain.
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        /// <summary>
        /// The turn is kept as a single angle about z, so any x or y part of a rotation that is set
        /// here is dropped, unlike Unity's full three-axis rotation.
        /// </summary>
        float angle;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        // a destroyed object keeps its parent, so what it was part of can still be read
        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var (worldPosition, worldAngle, worldScale) = (position, WorldAngle, lossyScale);
            if (parentTransform is null) Engine.roots.Remove(gameObject);
            else parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent is null) Engine.roots.Add(gameObject);
            else newParent.children.Add(this);
            if (!worldPositionStays) return;
            position = worldPosition;
            angle = worldAngle - (newParent?.WorldAngle ?? 0);
            localScale = Vector3.Unscale(worldScale, newParent?.lossyScale ?? Vector3.one);
        }

        internal float WorldAngle => angle + (parentTransform?.WorldAngle ?? 0);
        internal Vector3 lossyScale => Vector3.Scale(localScale, parentTransform?.lossyScale ?? Vector3.one);

        Vector3 ToWorld(Vector3 local)
        {
            var p = Vector3.Scale(local, localScale).Turned(angle) + localPosition;
            return parentTransform?.ToWorld(p) ?? p;
        }

        Vector3 ToLocal(Vector3 world)
        {
            var p = parentTransform?.ToLocal(world) ?? world;
            return Vector3.Unscale((p - localPosition).Turned(-angle), localScale);
        }

        public Vector3 position
        {
            get => parentTransform?.ToWorld(localPosition) ?? localPosition;
            set => localPosition = parentTransform?.ToLocal(value) ?? value;
        }

        public Quaternion rotation
        {
            get => new Quaternion { angle = WorldAngle };
            set => angle = value.angle - (parentTransform?.WorldAngle ?? 0);
        }

        public Quaternion localRotation
        {
            get => new Quaternion { angle = angle };
            set => angle = value.angle;
        }

        public Vector3 eulerAngles
        {
            get => new Vector3(0, 0, ((WorldAngle % 360) + 360) % 360);
            set => rotation = Quaternion.Euler(value);
        }

        public void Translate(Vector3 translation) => position += translation.Turned(WorldAngle);

        /// <summary>
        /// Only direct children are matched by exact name, unlike Unity, which also takes a
        /// slash-separated path to a deeper child.
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }
}
