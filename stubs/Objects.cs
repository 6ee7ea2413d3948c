// Stand-in for Unity's object model (UnityEngine): Object, GameObject, components, behaviours,
// ScriptableObject, coroutines, Time, Debug and Application. StandIn.Host drives the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; } = "";

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        // A destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a;
            bool bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => base.GetHashCode();

        internal Object Copy() => (Object)MemberwiseClone();

        public static void Destroy(Object obj)
        {
            if (obj)
                Host.PendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject go)
                go.DestroyNow();
            else if (obj is Component c)
                c.DestroyNow();
            else if (obj != null)
                obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target) => Host.DontDestroy.Add(target);

        public static GameObject Instantiate(GameObject original) => GameObject.Clone(original, null, null, null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            GameObject.Clone(original, position, rotation, null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) =>
            GameObject.Clone(original, position, rotation, parent);
    }

    public enum PrimitiveType
    {
        Cube
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Host.Objects.Add(this);
        }

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = Mesh.Cube();
            go.AddComponent<MeshRenderer>();
            go.AddComponent<BoxCollider>();
            return go;
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            if (value)
            {
                active = true;
                if (activeInHierarchy)
                    Wake(this);
                return;
            }
            List<Behaviour> running = ActiveBehaviours(this);
            active = false;
            Sleep(running);
        }

        // The enabled behaviours of the objects under root that are active in the hierarchy.
        static List<Behaviour> ActiveBehaviours(GameObject root)
        {
            var list = new List<Behaviour>();
            if (!root.activeInHierarchy)
                return list;
            list.AddRange(root.components.OfType<Behaviour>().Where(b => b.enabled));
            foreach (Transform child in root.transform.children.ToList())
                list.AddRange(ActiveBehaviours(child.gameObject));
            return list;
        }

        static void Wake(GameObject root)
        {
            foreach (Behaviour b in ActiveBehaviours(root))
                b.WakeAndEnable();
        }

        static void Sleep(List<Behaviour> behaviours)
        {
            foreach (Behaviour b in behaviours)
            {
                Host.Call(b, "OnDisable");
                Host.StopCoroutines(b, null);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
                foreach (Type t in req.types)
                    if (GetComponent(t) == null)
                        AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Host.FillDefaults(c);
            if (c is Behaviour b && b.enabled && activeInHierarchy)
                b.WakeAndEnable();
            return c;
        }

        internal Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        // Self first, then each parent.
        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();

        public T[] GetComponentsInParent<T>()
        {
            var list = new List<T>();
            // Inactive parents are searched too, unlike Unity's GetComponentInParent and
            // GetComponentsInParent, which by default skip components on inactive objects.
            for (Transform t = transform; t != null; t = t.parent)
                list.AddRange(t.gameObject.components.Where(c => !c.destroyed).OfType<T>());
            return list.ToArray();
        }

        // Active objects only, self included.
        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            if (activeInHierarchy)
            {
                list.AddRange(components.Where(c => !c.destroyed).OfType<T>());
                foreach (Transform child in transform.children)
                    list.AddRange(child.gameObject.GetComponentsInChildren<T>());
            }
            return list.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);

        // Calls the method on every script of this object, as the engine sends its messages.
        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy)
                return;
            foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToList())
                if (!m.destroyed)
                    Host.Call(m, methodName, value);
        }

        internal void DestroyNow()
        {
            if (destroyed)
                return;
            Sleep(ActiveBehaviours(this));
            foreach (Transform child in transform.children.ToList())
                child.gameObject.DestroyNow();
            transform.Detach();
            // No OnDestroy message is sent to the removed behaviours, here or in
            // Component.DestroyNow, unlike Unity, which calls OnDestroy on each behaviour that was
            // awoken.
            foreach (Component c in components)
            {
                c.destroyed = true;
                Host.StopCoroutines(c, null);
            }
            destroyed = true;
            Host.Objects.Remove(this);
        }

        internal static GameObject Clone(GameObject original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            GameObject copy = CopyTree(original, original.name + "(Clone)");
            copy.active = false;
            if (parent != null)
                copy.transform.Attach(parent);
            if (position.HasValue)
                copy.transform.position = position.Value;
            if (rotation.HasValue)
                copy.transform.rotation = rotation.Value;
            copy.SetActive(original.active);
            return copy;
        }

        // Copies the object, its components field by field, and its children, without waking them.
        static GameObject CopyTree(GameObject original, string name)
        {
            var copy = new GameObject(name) { tag = original.tag, layer = original.layer, active = original.active };
            Transform from = original.transform;
            copy.transform.localPosition = from.localPosition;
            copy.transform.localRotation = from.localRotation;
            copy.transform.localScale = from.localScale;
            foreach (Component c in original.components.Skip(1).Where(c => !c.destroyed))
            {
                // MemberwiseClone is shallow. The clone shares any list or array fields with the
                // original, and fields that pointed at objects in the original tree still point
                // there. Unity's Instantiate copies the serialized data and remaps references
                // inside the copied hierarchy to the new objects.
                var clone = (Component)c.Copy();
                clone.gameObject = copy;
                if (clone is Behaviour b)
                    b.ResetLife();
                copy.components.Add(clone);
            }
            foreach (Transform child in from.children)
                CopyTree(child.gameObject, child.gameObject.name).transform.Attach(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        GameObject owner;

        public GameObject gameObject
        {
            get => owner;
            internal set => owner = value;
        }

        public Transform transform => owner.transform;

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();

        internal void DestroyNow()
        {
            if (destroyed)
                return;
            if (this is Behaviour b && b.enabled && owner.activeInHierarchy)
                Host.Call(b, "OnDisable");
            destroyed = true;
            Host.StopCoroutines(this, null);
            owner.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken;
        internal bool started;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                if (!gameObject.activeInHierarchy)
                    return;
                if (value)
                    WakeAndEnable();
                else
                    Host.Call(this, "OnDisable");
            }
        }

        internal void WakeAndEnable()
        {
            if (!awoken)
            {
                awoken = true;
                Host.Call(this, "Awake");
            }
            if (!destroyed && isEnabled && gameObject.activeInHierarchy)
                Host.Call(this, "OnEnable");
        }

        internal void ResetLife()
        {
            awoken = false;
            started = false;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName)
        {
            var routine = (IEnumerator)Host.FindMethod(GetType(), methodName).Invoke(this, null);
            return Host.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) => Host.StopCoroutines(this, c => c.routine == routine);

        public void StopCoroutine(string methodName) => Host.StopCoroutines(this, c => c.method == methodName);

        public void StopAllCoroutines() => Host.StopCoroutines(this, null);

        public void Invoke(string methodName, float time) =>
            Host.Invokes.Add(new Host.Invocation(this, methodName, Time.time + time, Host.Frame));

        public void CancelInvoke(string methodName) => Host.Invokes.RemoveAll(i => i.owner == this && i.method == methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // Awake and OnEnable are not called on the new object, unlike Unity's CreateInstance,
            // which calls both.
            T so = (T)Activator.CreateInstance(typeof(T), true);
            Host.FillDefaults(so);
            return so;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal float resumeAt;
        internal int frame;
        internal bool done;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Debug
    {
        // What was logged since the last Host.Reset (read).
        public static readonly List<string> Logs = new List<string>();

        public static void Log(object message) => Write(Console.Out, message);
        /// <summary>
        /// Warnings and errors go to standard error and into Logs as plain text with nothing to
        /// mark their level, unlike Unity, which keeps each entry's log type.
        /// </summary>
        public static void LogWarning(object message) => Write(Console.Error, message);
        public static void LogError(object message) => Write(Console.Error, message);

        static void Write(System.IO.TextWriter writer, object message)
        {
            // A null message is stored as null and printed as an empty line, where Unity logs the
            // text Null.
            Logs.Add(message?.ToString());
            writer.WriteLine(message);
        }
    }

    public static class Application
    {
        // Set by Quit (read).
        public static bool QuitCalled { get; internal set; }

        /// <summary>
        /// This only sets the flag and the program keeps running, unlike a Unity player, which
        /// quits.
        /// </summary>
        public static void Quit() => QuitCalled = true;
    }

    public struct LayerMask
    {
        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public enum Space
    {
        World,
        Self
    }

    [Flags]
    public enum SnapAxis
    {
        None = 0,
        X = 1,
        Y = 2,
        Z = 4
    }

    // Inspector attributes: they carry nothing but RequireComponent's types.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute() { }
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    public sealed class HelpURLAttribute : Attribute
    {
        public HelpURLAttribute(string url) { }
    }

    public sealed class ExecuteInEditMode : Attribute { }

    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;

        public RequireComponent(Type type) => types = new[] { type };
    }
}
