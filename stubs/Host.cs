// The host side of the stand-in engine: what the Unity player does around the game's scripts.
// Step runs one frame, Reset clears the world, Set stands in for the scene file and Inspector.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Host
    {
        internal sealed class Invocation
        {
            internal readonly MonoBehaviour owner;
            internal readonly string method;
            internal readonly float due;
            internal readonly int frame;

            internal Invocation(MonoBehaviour owner, string method, float due, int frame)
            {
                this.owner = owner;
                this.method = method;
                this.due = due;
                this.frame = frame;
            }
        }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        internal static readonly List<Object> DontDestroy = new List<Object>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> Invokes = new List<Invocation>();
        internal static int Frame;

        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // One frame. Contacts (SendMessage calls such as OnTriggerEnter) are sent as the physics
        // engine sends them: after rigidbodies move, before Update.
        public static void Step(float dt, params Action[] contacts)
        {
            Frame++;
            // Time.time and deltaTime take dt unscaled, and realtimeSinceStartup counts steps
            // rather than wall time, unlike Unity, where the time scale and the real clock apply.
            Time.time += dt;
            Time.deltaTime = dt;
            Time.unscaledDeltaTime = dt;
            Time.realtimeSinceStartup += dt;

            foreach (MonoBehaviour m in Running())
            {
                if (!m.started && m.enabled && m.gameObject.activeInHierarchy && !m.destroyed)
                {
                    m.started = true;
                    Call(m, "Start");
                }
            }
            // FixedUpdate runs exactly once per step with the step's dt, where Unity runs it zero
            // or more times per frame on a fixed timestep.
            ForEachStarted("FixedUpdate");
            foreach (Rigidbody body in Live<Rigidbody>())
                body.Move(dt);
            foreach (Action contact in contacts)
                contact();
            ForEachStarted("Update");
            SceneManager.Advance();

            foreach (Coroutine c in Coroutines.ToList())
            {
                if (!c.done && c.frame < Frame && Time.time >= c.resumeAt)
                    Resume(c);
            }
            Coroutines.RemoveAll(c => c.done);
            foreach (Invocation i in Invokes.Where(i => i.frame < Frame && Time.time >= i.due).ToList())
            {
                Invokes.Remove(i);
                if (i.owner)
                    Call(i.owner, i.method);
            }

            foreach (AudioSource source in Live<AudioSource>())
                source.Advance(dt);
            foreach (Object o in PendingDestroy.ToList())
                Object.DestroyImmediate(o);
            PendingDestroy.Clear();
            OVRInput.Remember();
        }

        public static void Run(float seconds, float dt = 1 / 60f)
        {
            float end = Time.time + seconds - dt / 2;
            while (Time.time < end)
                Step(dt);
        }

        // Destroys every object and clears time, input, tracking, scenes, gizmos and logs.
        public static void Reset()
        {
            foreach (GameObject go in Objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                    c.destroyed = true;
            }
            Objects.Clear();
            PendingDestroy.Clear();
            DontDestroy.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Frame = 0;
            Time.time = Time.deltaTime = Time.unscaledDeltaTime = Time.realtimeSinceStartup = 0;
            UnityEngine.Random.InitState(0);
            OVRInput.Clear();
            OVRManager.Clear();
            SceneManager.Clear();
            Gizmos.Lines.Clear();
            Gizmos.color = new Color(1, 1, 1);
            Debug.Logs.Clear();
            Application.QuitCalled = false;
        }

        // Sets a field by name, public or private, on the type or a base type.
        public static void Set(object target, string field, object value)
        {
            FieldInfo f = null;
            for (Type t = target.GetType(); t != null && f == null; t = t.BaseType)
                f = t.GetField(field, Members);
            if (f == null)
                throw new MissingFieldException(target.GetType().Name, field);
            if (f.FieldType == typeof(LayerMask) && value is int mask)
                value = (LayerMask)mask;
            else if (f.FieldType.IsEnum && value is int number)
                value = Enum.ToObject(f.FieldType, number);
            else if (f.FieldType.IsPrimitive && value is IConvertible && value.GetType() != f.FieldType)
                value = Convert.ChangeType(value, f.FieldType);
            f.SetValue(target, value);
        }

        static IEnumerable<MonoBehaviour> Running() =>
            Objects.ToList().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>().ToList());

        static IEnumerable<T> Live<T>() where T : Component =>
            Objects.ToList().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>().ToList());

        static void ForEachStarted(string message)
        {
            foreach (MonoBehaviour m in Running())
                if (m.started && m.enabled && !m.destroyed && m.gameObject.activeInHierarchy)
                    Call(m, message);
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(Members).FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            return methods[(type, name)] = found;
        }

        // Calls a message by name, public or private, as the engine does; nothing when absent.
        internal static void Call(object target, string name, object value = null)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null)
                return;
            try
            {
                m.Invoke(target, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            catch (TargetInvocationException e)
            {
                // An exception thrown by a message reaches the caller of Step and ends the step
                // there, where Unity logs it and goes on with the other scripts.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var c = new Coroutine { owner = owner, routine = routine, method = method };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because {owner.name} is inactive");
                return c;
            }
            Coroutines.Add(c);
            Resume(c);
            return c;
        }

        static void Resume(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch
            {
                c.done = true;
                // The exception ends the coroutine and is thrown on to the caller, where Unity
                // logs it instead.
                throw;
            }
            if (!more)
            {
                c.done = true;
                return;
            }
            c.frame = Frame;
            // Any yield other than WaitForSeconds, a nested coroutine or WaitForFixedUpdate
            // included, resumes on the next step after Update; Unity waits for the nested routine
            // or the next fixed step.
            c.resumeAt = c.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        internal static void StopCoroutines(Component owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in Coroutines)
                if (c.owner == (object)owner && (which == null || which(c)))
                    c.done = true;
        }

        // Serialization defaults, as Unity's loader gives them to fields left null.
        internal static void FillDefaults(object target, int depth = 0)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Members))
                {
                    bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly;
                    if (!serialized || f.GetValue(target) != null)
                        continue;
                    object value = DefaultFor(f.FieldType, depth);
                    if (value != null)
                        f.SetValue(target, value);
                }
            }
        }

        static object DefaultFor(Type type, int depth)
        {
            if (type == typeof(string))
                return "";
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type);
            if (typeof(Object).IsAssignableFrom(type) || type.IsValueType || type.IsAbstract || type.IsGenericType
                || !type.IsDefined(typeof(SerializableAttribute), false) || depth > 7)
                return null;
            object value = Activator.CreateInstance(type, true);
            FillDefaults(value, depth + 1);
            return value;
        }
    }
}
