// Stand-in for the Unity player loop, for the start (player/) and the tests: it keeps the scene's
// objects, calls the message methods (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate,
// OnDisable, OnDestroy) by name, runs coroutines, destroys at the end of the frame, loads
// scenes and prefabs from the builders that the start registers, and fills the serialized fields that
// a scene or prefab leaves empty, as a loaded scene would: lists, strings and serializable classes with
// empty values, references with the scene's object of that type or a new child carrying it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every Step advances the clock by exactly this many seconds, so each frame has the same
        /// length here, while Unity's frame time follows the real clock.
        /// </summary>
        private const float FrameStep = 0.02f;
        public static string DataPath = Path.Combine(Path.GetTempPath(), "game-data");
        internal static string ContentPath = Path.Combine(AppContext.BaseDirectory, "data");
        internal static string Version = "1.0.0";
        public static event Action FixedStepDone;
        /// <summary>Called for each blank object the fill makes, with the field's type, so that the start
        /// can give it the parts such an object has when made in the editor (a button's label).</summary>
        public static Action<GameObject, Type> PlaceholderMade;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static List<MonoBehaviour> deferred;
        private static int buildingPrefab;
        private static string pendingScene;
        private static float fixedTime;

        internal static bool BuildingPrefab
        {
            get { return buildingPrefab > 0; }
        }

        #region Setup
        public static void RegisterScene(string name, Action build)
        {
            sceneBuilders[name] = build;
        }

        public static void RegisterPrefab(string name, Func<GameObject> build)
        {
            prefabBuilders[name] = build;
            prefabs.Remove(name);
        }

        /// <summary>Destroys every object, forgets the time and the input and seeds Random from the clock,
        /// as the player does at its start, so that a test starts as a fresh player.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToArray())
                DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            prefabs.Clear();
            pendingScene = null;
            deferred = null;
            fixedTime = 0f;
            Time.Reset();
            Random.InitState(Environment.TickCount);
            Input.Reset();
            SceneManager.Reset();
        }
        #endregion

        #region Frames
        public static void Step()
        {
            Time.Advance(FrameStep);
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.started && b.awoken && !b.destroyed && b.isActiveAndEnabled)
                {
                    b.started = true;
                    IEnumerator routine = InvokeMethod(b, "Start", new object[0]) as IEnumerator;
                    if (routine != null)
                        StartCoroutine(b, routine, "Start");
                }
            fixedTime += Time.deltaTime;
            // FixedUpdate runs once for each whole fixed step that fits into the time gathered;
            // for example, a fixedDeltaTime of 0.02 gives one call per 0.02 frame. The small
            // tolerance stops rounding from skipping a step, and unlike Unity there is no
            // maximumDeltaTime cap on the catch-up.
            while (Time.fixedDeltaTime > 0f && fixedTime >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedTime -= Time.fixedDeltaTime;
                CallOnAll("FixedUpdate");
                if (FixedStepDone != null)
                    FixedStepDone();
            }
            CallOnAll("Update");
            ResumeCoroutines(false);
            CallOnAll("LateUpdate");
            ResumeCoroutines(true);
            RunDestroys();
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadSceneNow(name);
            }
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.CeilToInt(seconds / FrameStep - 1e-4f);
            for (int i = 0; i < frames; i++)
                Step();
        }

        private static void CallOnAll(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && !b.destroyed && b.isActiveAndEnabled)
                    CallMessage(b, message, null);
        }
        #endregion

        #region Messages
        private static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + "." + name + "/" + argCount;
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition);
            methods[key] = found;
            return found;
        }

        /// <summary>Calls the named message method if the behaviour has one; answers whether it had.</summary>
        internal static bool CallMessage(MonoBehaviour target, string name, object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), name, args == null ? 0 : args.Length);
            if (method == null)
                return false;
            Call(target, method, args);
            return true;
        }

        internal static object InvokeMethod(MonoBehaviour target, string name, object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), name, args.Length);
            return method == null ? null : Call(target, method, args);
        }

        private static object Call(MonoBehaviour target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }
        #endregion

        #region Lifecycle
        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void ComponentAdded(Component component)
        {
            MonoBehaviour b = component as MonoBehaviour;
            if (b == null || component.gameObject.isPrefab)
                return;
            behaviours.Add(b);
            if (deferred != null)
                deferred.Add(b);
            else if (b.gameObject.activeInHierarchy)
                AwakeAndEnable(b);
        }

        private static void AwakeAndEnable(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                CallMessage(b, "Awake", null);
            }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy && !b.onEnableCalled)
            {
                b.onEnableCalled = true;
                CallMessage(b, "OnEnable", null);
            }
        }

        private static void Disable(MonoBehaviour b)
        {
            if (!b.onEnableCalled)
                return;
            b.onEnableCalled = false;
            CallMessage(b, "OnDisable", null);
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (go.isPrefab || deferred != null)
                return;
            foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (b.destroyed || b.gameObject.activeInHierarchy != active)
                    continue;
                if (active)
                    AwakeAndEnable(b);
                else
                {
                    Disable(b);
                    StopCoroutines(b, c => true);
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour b = behaviour as MonoBehaviour;
            if (b == null || !b.awoken || b.destroyed || !b.gameObject.activeInHierarchy)
                return;
            if (b.enabled)
                AwakeAndEnable(b);
            else
                Disable(b);
        }

        private static void RunDeferred(List<MonoBehaviour> list)
        {
            foreach (MonoBehaviour b in list)
                if (!b.destroyed && b.gameObject.activeInHierarchy)
                    AwakeAndEnable(b);
        }
        #endregion

        #region Destroy
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> entry in pendingDestroy.ToArray())
                if (entry.Value <= Time.time + 1e-5f)
                {
                    pendingDestroy.Remove(entry);
                    if (!entry.Key.destroyed)
                        DestroyNow(entry.Key);
                }
        }

        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray())
                    if (!(c is Transform))
                        DestroyNow(c);
                if (go.transform.parent != null)
                    go.transform.parent.children.Remove(go.transform);
                go.transform.destroyed = true;
                go.destroyed = true;
                objects.Remove(go);
                return;
            }
            MonoBehaviour b = obj as MonoBehaviour;
            if (b != null)
            {
                Disable(b);
                if (b.awoken)
                    CallMessage(b, "OnDestroy", null);
                StopCoroutines(b, c => true);
                behaviours.Remove(b);
            }
            Component component = obj as Component;
            if (component != null && !(component is Transform) && component.gameObject != null)
                component.gameObject.components.Remove(component);
            obj.destroyed = true;
        }
        #endregion

        #region Find
        /// <summary>The live scene objects (not prefabs), oldest first.</summary>
        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(g => !g.destroyed).ToArray();
        }

        public static IEnumerable<Object> FindObjects(Type type, bool includeInactive = false)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.destroyed)
                        yield return c;
            }
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
                return null;
            if (!owner.gameObject.activeInHierarchy || owner.destroyed)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine, methodName);
            Advance(c);
            if (!c.done)
                coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(c => c.Owner == owner && which(c)).ToArray())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        private static void Advance(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    continue;
                }
                object current = top.Current;
                c.wait = current;
                c.frame = Time.frameCount;
                if (current is IEnumerator)
                {
                    c.stack.Push((IEnumerator)current);
                    continue;
                }
                Coroutine inner = current as Coroutine;
                if (inner != null && inner.done)
                    continue;
                WaitForSeconds seconds = current as WaitForSeconds;
                if (seconds != null)
                    c.resumeAt = Time.time + seconds.seconds;
                WaitForSecondsRealtime realtime = current as WaitForSecondsRealtime;
                if (realtime != null)
                    c.resumeAt = Time.realtimeSinceStartup + realtime.waitTime;
                return;
            }
            c.done = true;
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            object wait = c.wait;
            if (wait is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame)
                return false;
            if (wait is WaitForSeconds)
                return Time.time >= c.resumeAt - 1e-5f;
            if (wait is WaitForSecondsRealtime)
                return Time.realtimeSinceStartup >= c.resumeAt - 1e-5f;
            if (wait is Coroutine)
                return ((Coroutine)wait).done;
            if (wait is AsyncOperation)
                return ((AsyncOperation)wait).isDone;
            // A yielded null, WaitForFixedUpdate or any other value resumes in the first later
            // frame, after Update, whereas Unity resumes a WaitForFixedUpdate right after the next
            // FixedUpdate.
            return Time.frameCount > c.frame;
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || !Ready(c, endOfFrame))
                    continue;
                Advance(c);
                if (c.done)
                    coroutines.Remove(c);
            }
        }
        #endregion

        #region Scenes and prefabs
        internal static void RequestScene(string name)
        {
            pendingScene = name;
        }

        /// <summary>Loads the named scene at once: what is not kept is destroyed, the builder runs, the
        /// empty reference fields are filled, then Awake and OnEnable, then sceneLoaded.</summary>
        public static void LoadSceneNow(string name)
        {
            Action build;
            if (!sceneBuilders.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject root in objects.Where(g => g.transform.parent == null && !g.keptOnLoad && !g.destroyed).ToArray())
                DestroyNow(root);
            Scene scene = SceneManager.SetActive(name);
            Time.LevelLoaded();
            List<MonoBehaviour> outer = deferred;
            deferred = new List<MonoBehaviour>();
            List<MonoBehaviour> built = deferred;
            try
            {
                build();
                FillReferences(built);
            }
            finally
            {
                deferred = outer;
            }
            RunDeferred(built);
            SceneManager.RaiseLoaded(scene);
        }

        internal static GameObject LoadPrefab(string name)
        {
            GameObject prefab;
            if (prefabs.TryGetValue(name, out prefab) && prefab != null)
                return prefab;
            Func<GameObject> build;
            if (!prefabBuilders.TryGetValue(name, out build))
                return null;
            buildingPrefab++;
            try
            {
                prefab = build();
                prefab.name = name;
                FillReferences(prefab.GetComponentsInChildren<MonoBehaviour>(true).ToList());
            }
            finally
            {
                buildingPrefab--;
            }
            prefabs[name] = prefab;
            return prefab;
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false) || f.Name.StartsWith("<", StringComparison.Ordinal);
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                && t != typeof(Transform) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f))
                        yield return f;
        }

        /// <summary>
        /// Unity leaves a reference field that a scene doesn't assign as null. Here an empty
        /// Component or GameObject field of a concrete type gets a value: the object of that type
        /// under the same root or in the scene, or else a new child named after the field that
        /// carries one.
        /// </summary>
        private static void FillReferences(List<MonoBehaviour> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                MonoBehaviour b = list[i];
                // A behaviour nested more than three '~' placeholders deep gets no fill, so
                // placeholders that carry references of their own don't go on making children
                // without end.
                if (b.destroyed || Depth(b.transform) > 3)
                    continue;
                foreach (FieldInfo f in SerializedFields(b.GetType()))
                {
                    Type type = f.FieldType;
                    object empty = f.GetValue(b) == null ? EmptyValue(type, 0) : null;
                    if (empty != null)
                    {
                        f.SetValue(b, empty);
                        continue;
                    }
                    // A read-only field is shown in the inspector and set at run time: a scene leaves it empty.
                    if (!(typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) || type.IsAbstract || f.Name.StartsWith("<", StringComparison.Ordinal)
                        || f.IsDefined(typeof(Sirenix.OdinInspector.ReadOnlyAttribute), false))
                        continue;
                    Object current = f.GetValue(b) as Object;
                    if (current != null)
                        continue;
                    f.SetValue(b, FindOrMake(b, f, type, list));
                }
            }
        }

        /// <summary>What a loaded scene holds for a serialized field it has no value for: "", an empty
        /// list, or a serializable class whose own fields are so; null for references.</summary>
        private static object EmptyValue(Type type, int depth)
        {
            if (type == typeof(string))
                return "";
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type);
            if (depth > 5 || !type.IsClass || typeof(Object).IsAssignableFrom(type) || !type.IsDefined(typeof(SerializableAttribute), false)
                || type.GetConstructor(Type.EmptyTypes) == null)
                return null;
            object made = Activator.CreateInstance(type);
            foreach (FieldInfo f in SerializedFields(type))
                if (f.GetValue(made) == null)
                    f.SetValue(made, EmptyValue(f.FieldType, depth + 1));
            return made;
        }

        private static int Depth(Transform t)
        {
            int depth = 0;
            for (; t != null && t.gameObject.name.StartsWith("~", StringComparison.Ordinal); t = t.parent)
                depth++;
            return depth;
        }

        private static Object FindOrMake(MonoBehaviour owner, FieldInfo field, Type type, List<MonoBehaviour> list)
        {
            // References to GameObject, Transform, Component or engine and UI types always get a
            // new child, because taking any such object from the scene would rarely be the
            // intended one.
            bool plain = type == typeof(GameObject) || typeof(Transform).IsAssignableFrom(type) || type == typeof(Component)
                || type.Namespace == "UnityEngine.UI" || type.Namespace == "UnityEngine";
            if (!plain)
            {
                Object found = owner.transform.root.GetComponentsInChildren(type, true).FirstOrDefault();
                if (found == null && !owner.gameObject.isPrefab)
                    found = FindObjects(type, true).FirstOrDefault();
                // A prefab holds no scene object: a public reference to a component outside it is set by what spawns it.
                if (found != null || (owner.gameObject.isPrefab && field.IsPublic))
                    return found;
            }
            GameObject child = typeof(Transform).IsAssignableFrom(type) && type != typeof(Transform)
                ? new GameObject("~" + field.Name, type) : new GameObject("~" + field.Name);
            child.transform.SetParent(Labelled(owner, field, list) ?? owner.transform, false);
            if (type == typeof(GameObject))
                return child;
            if (typeof(Transform).IsAssignableFrom(type))
                return child.transform;
            Component made = child.AddComponent(type);
            if (PlaceholderMade != null)
                PlaceholderMade(child, type);
            // A behaviour made for a prefab is added to the list being filled, so the loop in
            // FillReferences also fills its own fields; scene behaviours get this through the
            // deferred list instead.
            if (made is MonoBehaviour && owner.gameObject.isPrefab)
                list.Add((MonoBehaviour)made);
            return made;
        }

        /// <summary>What a text named after another field of its view labels (okButtonText, vipBadgeText for
        /// vipBadgeInfo): the text lies under it, so it hides with it.</summary>
        private static Transform Labelled(MonoBehaviour owner, FieldInfo field, List<MonoBehaviour> list)
        {
            // For example, a Text field named okButtonText looks for a field named okButton, or
            // okButton followed by one capitalised word such as okButtonRoot, whose object then
            // becomes the parent of the text's placeholder.
            string label = field.Name.EndsWith("Text", StringComparison.Ordinal) ? field.Name.Substring(0, field.Name.Length - 4) : "";
            if (field.FieldType != typeof(UI.Text) || label.Length == 0)
                return null;
            FieldInfo labelled = SerializedFields(owner.GetType()).FirstOrDefault(f => (f.FieldType == typeof(GameObject) || f.FieldType == typeof(UI.Button)
                || typeof(Transform).IsAssignableFrom(f.FieldType)) && (f.Name == label || Regex.IsMatch(f.Name, "^" + label + "[A-Z][a-z]+$")));
            if (labelled == null)
                return null;
            if (labelled.GetValue(owner) as Object == null)
                labelled.SetValue(owner, FindOrMake(owner, labelled, labelled.FieldType, list));
            Object target = (Object)labelled.GetValue(owner);
            Transform under = target is GameObject ? ((GameObject)target).transform : ((Component)target).transform;
            // The text is placed under that object only when it has the same root as the owner;
            // otherwise the caller places it under the owner.
            return under.root == owner.transform.root ? under : null;
        }

        private static Component[] GetComponentsInChildren(this Transform root, Type type, bool includeInactive)
        {
            return root.GetComponentsInChildren<Component>(includeInactive).Where(c => type.IsInstanceOfType(c)).ToArray();
        }
        #endregion

        #region Instantiate
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (source == null)
            {
                Object copy = (Object)typeof(Object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<MonoBehaviour> outer = deferred;
            List<MonoBehaviour> made = outer ?? new List<MonoBehaviour>();
            deferred = BuildingPrefab ? outer : made;
            GameObject clone;
            try
            {
                clone = CloneHierarchy(source, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                    if (pair.Key is Component && !(pair.Key is Transform))
                        CopyFields(pair.Key, pair.Value, map);
                clone.name = source.name + "(Clone)";
                if (parent != null)
                    clone.transform.SetParent(parent, position.HasValue ? false : worldStays);
                if (position.HasValue)
                {
                    clone.transform.position = position.Value;
                    clone.transform.rotation = rotation.Value;
                }
            }
            finally
            {
                deferred = outer;
            }
            if (outer == null && !clone.isPrefab)
                RunDeferred(made);
            return original is GameObject ? (Object)clone : map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            Type transformType = source.transform.GetType();
            GameObject clone = transformType == typeof(Transform) ? new GameObject(source.name) : new GameObject(source.name, transformType);
            clone.SetActive(source.activeSelf);
            clone.layer = source.layer;
            clone.tag = source.tag;
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            if (transformType != typeof(Transform))
                CopyFields(source.transform, clone.transform, map);
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Behaviour behaviour = c as Behaviour;
                if (behaviour != null && !behaviour.enabled)
                    ((Behaviour)copy).enabled = false;
                copy.Attach(clone);
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
                CloneHierarchy(child.gameObject, map).transform.SetParent(clone.transform, false);
            foreach (Component c in clone.components)
                if (!(c is Transform))
                    ComponentAdded(c);
            return clone;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                object value = f.GetValue(source);
                object copy;
                if (TryCopyValue(value, f.FieldType, map, 0, out copy))
                    f.SetValue(target, copy);
            }
        }

        private static bool TryCopyValue(object value, Type type, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            // Values nested more than eight levels deep are not copied and keep whatever the
            // clone's constructor gave, while Unity's serializer goes to ten levels.
            if (value == null || depth > 8)
                return value == null;
            Object obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                if (map.TryGetValue(obj, out mapped))
                    copy = mapped;
                return true;
            }
            Type valueType = value.GetType();
            if (valueType.IsPrimitive || valueType.IsEnum || value is string || value is decimal)
                return true;
            if (valueType.IsArray)
            {
                Array source = (Array)value;
                Array array = Array.CreateInstance(valueType.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    object element;
                    if (TryCopyValue(source.GetValue(i), valueType.GetElementType(), map, depth + 1, out element))
                        array.SetValue(element, i);
                }
                copy = array;
                return true;
            }
            if (valueType.IsGenericType && valueType.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(valueType);
                foreach (object item in (IList)value)
                {
                    object element;
                    TryCopyValue(item, valueType.GetGenericArguments()[0], map, depth + 1, out element);
                    list.Add(element);
                }
                copy = list;
                return true;
            }
            if (valueType.IsValueType)
                return true;
            if (!valueType.IsDefined(typeof(SerializableAttribute), false) || typeof(Delegate).IsAssignableFrom(valueType))
                return false;
            object made = Activator.CreateInstance(valueType, true);
            CopyFields(value, made, map);
            copy = made;
            return true;
        }
        #endregion
    }
}
