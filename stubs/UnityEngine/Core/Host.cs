// Stand-in for UnityEngine (Unity is not rebuilt here): the player loop that the host (example/, tests/) drives.
// It keeps the live objects, calls the lifecycle messages by name, clones, destroys and loads scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class Physics
	{
		internal static void Step() { StepImpl(); }
		static partial void StepImpl();
	}

	public static class Host
	{
		class SceneEntry { public int index; public string name; public Action build; }

		static readonly List<SceneEntry> buildList = new List<SceneEntry>();
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
		static List<MonoBehaviour> pendingAwake;
		static SceneEntry pendingLoad;
		static AsyncOperation pendingAsync;
		static float fixedClock;
		internal static bool buildingAsset;
		internal static Scene activeScene;
		internal static int phaseTick;

		/// <summary>Exceptions that scripts threw inside messages and coroutines (logged, as Unity does, and kept here).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static bool QuitRequested { get; internal set; }

		/// <summary>Registers a scene of the build list: its index, name and the method that creates its objects.</summary>
		public static void RegisterScene(int buildIndex, string name, Action build)
		{
			buildList.RemoveAll(s => s.index == buildIndex);
			buildList.Add(new SceneEntry { index = buildIndex, name = name, build = build });
		}
		internal static int SceneCount { get { return buildList.Count; } }

		/// <summary>Forgets every object, scene, input and clock: a fresh start for the next run or test.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear(); buildList.Clear(); Exceptions.Clear();
			pendingLoad = null; pendingAsync = null; fixedClock = 0; QuitRequested = false; activeScene = default(Scene);
			Time.Reset(); Input.Reset(); Resources.Reset(); AudioListener.Reset(); Random.Reset();
		}

		/// <summary>Starts the game as the player would: loads the build list's scene (0, the first scene) now.</summary>
		public static void Start(int sceneIndex = 0) { LoadNow(Entry(sceneIndex)); }

		/// <summary>Creates objects with their Awake and OnEnable held back until build returns, as a loading scene does.</summary>
		public static void Build(Action build)
		{
			var outer = pendingAwake;
			pendingAwake = new List<MonoBehaviour>();
			try { build(); }
			finally
			{
				var created = pendingAwake;
				pendingAwake = outer;
				foreach (MonoBehaviour mb in created) { if (outer != null) outer.Add(mb); else Awaken(mb); }
			}
		}

		/// <summary>Builds an asset (a prefab) that lives outside the scenes; Instantiate makes live copies of it.</summary>
		public static T Asset<T>(Func<T> build) where T : Object
		{
			bool outer = buildingAsset;
			buildingAsset = true;
			try { return build(); } finally { buildingAsset = outer; }
		}

		public static void Run(int frames, float deltaTime = 1f / 60f) { for (int i = 0; i < frames; i++) Step(deltaTime); }
		public static void RunSeconds(float seconds, float deltaTime = 1f / 60f) { Run(Mathf.CeilToInt(seconds / deltaTime), deltaTime); }

		/// <summary>One frame: time, input, Start, FixedUpdate and physics, Update, coroutines, LateUpdate, OnGUI, end of frame.</summary>
		public static void Step(float deltaTime = 1f / 60f)
		{
			Time.Advance(deltaTime);
			Input.NewFrame();
			RunStarts();
			while (fixedClock + Time.fixedDeltaTime <= Time.time)
			{
				fixedClock += Time.fixedDeltaTime;
				float dt = Time.deltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Each("FixedUpdate");
				Physics.Step();
				Time.deltaTime = dt;
			}
			Each("Update");
			Resume(Coroutine.Phase.Update);
			Each("LateUpdate");
			// OnGUI runs once a frame here. Unity calls it several times a frame, once for each
			// GUI event such as layout and repaint.
			Each("OnGUI");
			Resume(Coroutine.Phase.EndOfFrame);
			foreach (var d in destroyQueue.ToArray())
				if (d.Value <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.Key); }
			AdvanceLoads();
		}

		static void RunStarts()
		{
			for (bool again = true; again;)
			{
				again = false;
				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (!mb.started && mb.awoken && mb && mb.isActiveAndEnabled)
					{
						mb.started = again = true;
						Invoke(mb, "Start", null, false);
					}
			}
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && mb && mb.isActiveAndEnabled) Invoke(mb, message, null, false);
		}

		static void Resume(Coroutine.Phase phase)
		{
			phaseTick++;
			foreach (Coroutine c in coroutines.ToArray()) if (c.Ready(phase)) c.Advance();
		}

		// ---- objects and lifecycle ----

		internal static void Register(GameObject go) { if (!go.isAsset) { objects.Add(go); go.owner = activeScene; } }
		internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(g => g); }
		internal static IEnumerable<GameObject> Roots() { return LiveObjects().Where(g => g.transform.parent == null); }

		internal static IEnumerable<Object> FindAll(Type type)
		{
			var live = LiveObjects().Where(g => g.activeInHierarchy);
			if (type == typeof(GameObject)) return live;
			return live.SelectMany(g => g.components).Where(c => c && type.IsInstanceOfType(c));
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.owner = go;
			go.components.Add(c);
			if (c is Transform t) go.transform = t;
			if (c is MonoBehaviour && c.GetType().Assembly != engine) FillSerialized(c, 0);
			if (c is MonoBehaviour mb && !go.isAsset)
			{
				behaviours.Add(mb);
				if (pendingAwake != null) pendingAwake.Add(mb); else Awaken(mb);
			}
		}

		/// <summary>As the serializer does for a script in a scene: empty strings, arrays and lists, and instances of
		/// [Serializable] classes, where the script's serialized fields hold null.</summary>
		static void FillSerialized(object target, int depth)
		{
			for (Type t = target.GetType(); t != null && !core.Contains(t) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized || f.IsInitOnly || f.GetValue(target) != null) continue;
					Type ft = f.FieldType;
					// Values are filled in only for fields still null after construction. Nested
					// [Serializable] classes are filled only while depth is below 7, whereas
					// Unity's serializer stops at a depth of 10.
					if (ft == typeof(string)) f.SetValue(target, "");
					else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
					else if (depth < 7 && ft.IsClass && !ft.IsAbstract && (ft.IsDefined(typeof(SerializableAttribute), false) || ft.Assembly == engine) && !typeof(Object).IsAssignableFrom(ft)
						&& ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
					{
						object value = Activator.CreateInstance(ft, true);
						FillSerialized(value, depth + 1);
						f.SetValue(target, value);
					}
				}
		}

		static void Awaken(MonoBehaviour mb)
		{
			if (mb.awoken || !mb || !mb.gameObject.activeInHierarchy) return;
			mb.awoken = true;
			Invoke(mb, "Awake", null, false);
			if (mb && mb.isActiveAndEnabled && !mb.onEnableCalled) { mb.onEnableCalled = true; Invoke(mb, "OnEnable", null, false); }
		}

		internal static List<KeyValuePair<MonoBehaviour, bool>> ActiveStates(GameObject go)
		{
			return go.Subtree(true).SelectMany(g => g.components.OfType<MonoBehaviour>())
				.Select(mb => new KeyValuePair<MonoBehaviour, bool>(mb, mb.isActiveAndEnabled)).ToList();
		}

		internal static void ActiveChanged(List<KeyValuePair<MonoBehaviour, bool>> before)
		{
			foreach (var pair in before)
			{
				MonoBehaviour mb = pair.Key;
				if (!mb || mb.gameObject.isAsset) continue;
				if (!mb.awoken) { Awaken(mb); continue; }
				if (!mb.gameObject.activeInHierarchy) mb.StopAllCoroutines();
				Toggled(mb, pair.Value);
			}
		}

		internal static void EnabledChanged(Behaviour b, bool was)
		{
			if (!(b is MonoBehaviour mb) || mb.owner == null || mb.gameObject.isAsset || (pendingAwake != null && pendingAwake.Contains(mb))) return;
			if (!mb.awoken) Awaken(mb); else Toggled(mb, was);
		}

		static void Toggled(MonoBehaviour mb, bool was)
		{
			bool now = mb.isActiveAndEnabled;
			if (now && !was) { mb.onEnableCalled = true; Invoke(mb, "OnEnable", null, false); }
			else if (was && !now) Invoke(mb, "OnDisable", null, false);
		}

		// ---- messages ----

		static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			if (!methodCache.TryGetValue(key, out MethodInfo[] found))
			{
				var list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && !m.IsGenericMethodDefinition && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
				methodCache[key] = found = list.ToArray();
			}
			return found;
		}

		internal static MethodInfo Method(Type type, string name, int parameters) { return Methods(type, name).FirstOrDefault(m => m.GetParameters().Length == parameters); }

		/// <summary>Calls a message by name, private or not, taking the overload that fits the argument. False where there is none.</summary>
		internal static bool Invoke(MonoBehaviour target, string name, object arg, bool hasArg)
		{
			MethodInfo[] candidates = Methods(target.GetType(), name);
			MethodInfo method = null;
			if (hasArg)
				method = candidates.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
					?? candidates.FirstOrDefault(m => m.GetParameters().Length == 1 && Convertible(arg, m.GetParameters()[0].ParameterType));
			method = method ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
			if (method == null) return false;
			Type parameter = method.GetParameters().Length == 0 ? null : method.GetParameters()[0].ParameterType;
			object[] args = parameter == null ? null : new[] { parameter.IsInstanceOfType(arg) ? arg : Convert.ChangeType(arg, parameter) };
			try
			{
				object result = method.Invoke(target, args);
				if (result is IEnumerator routine) target.StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { Report(e.InnerException); }
			return true;
		}

		static bool Convertible(object arg, Type to) { return arg is IConvertible && (to.IsPrimitive || to == typeof(string)); }

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		// ---- destroy ----

		internal static void Destroy(Object obj, float delay)
		{
			if (obj) destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject go)
			{
				foreach (GameObject g in go.Subtree(true).Reverse().ToArray())
				{
					foreach (Component c in g.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
					g.transform.destroyed = true;
					g.destroyed = true;
				}
				go.transform.parent?.children.Remove(go.transform);
				objects.RemoveAll(g => !g);
			}
			else if (obj is Component c) DestroyComponent(c);
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (mb.isActiveAndEnabled && mb.onEnableCalled) Invoke(mb, "OnDisable", null, false);
				if (mb.awoken) Invoke(mb, "OnDestroy", null, false);
				mb.StopAllCoroutines();
				behaviours.Remove(mb);
			}
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		// ---- scenes ----

		static SceneEntry Entry(int index) { return buildList.FirstOrDefault(s => s.index == index) ?? throw new ArgumentException("Scene " + index + " is not in the build list"); }
		static SceneEntry Entry(string name) { return buildList.FirstOrDefault(s => s.name == name) ?? throw new ArgumentException("Scene '" + name + "' is not in the build list"); }

		internal static void RequestLoad(int index) { pendingLoad = Entry(index); }
		internal static void RequestLoad(string name) { pendingLoad = Entry(name); }
		static AsyncOperation RequestLoadAsync(SceneEntry entry)
		{
			pendingAsync = new AsyncOperation { target = entry };
			return pendingAsync;
		}
		internal static AsyncOperation RequestLoadAsync(int index) { return RequestLoadAsync(Entry(index)); }
		internal static AsyncOperation RequestLoadAsync(string name) { return RequestLoadAsync(Entry(name)); }

		static void AdvanceLoads()
		{
			if (pendingLoad != null) { SceneEntry e = pendingLoad; pendingLoad = null; LoadNow(e); }
			if (pendingAsync != null)
			{
				AsyncOperation op = pendingAsync;
				// Progress climbs a fixed 0.15 a frame here, capped at 0.9. With activation
				// allowed, an async load therefore loads at the end of the sixth frame, counting
				// the frame of the request (0.15, 0.3 … 0.9). Unity's pace follows the real
				// loading work.
				op.progress = Mathf.Min(0.9f, op.progress + 0.15f);
				if (op.progress >= 0.9f && op.allowSceneActivation)
				{
					pendingAsync = null;
					LoadNow((SceneEntry)op.target);
					op.progress = 1f;
					op.isDone = true;
				}
			}
		}

		static void LoadNow(SceneEntry entry)
		{
			foreach (GameObject go in Roots().ToArray()) DestroyNow(go);
			activeScene = new Scene(entry.index, entry.name);
			Time.timeSinceLevelLoad = 0f;
			Build(entry.build);
			Debug.Log("Loaded scene " + entry.index + " '" + entry.name + "'");
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Transform parent)
		{
			if (original is GameObject go) return CloneTree(go, parent);
			if (original is Component c) return CloneTree(c.gameObject, parent).components[c.gameObject.components.IndexOf(c)];
			Object copy = (Object)memberwiseClone.Invoke(original, null);
			copy.NewId();
			return copy;
		}

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static GameObject CloneTree(GameObject original, Transform parent)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject result = null;
			bool asset = buildingAsset;
			buildingAsset = false;
			try
			{
				Build(() =>
				{
					result = Copy(original, parent, map, pairs);
					result.name = original.name + "(Clone)";
					foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
				});
			}
			finally { buildingAsset = asset; }
			return result;
		}

		static GameObject Copy(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var dst = new GameObject(src.name, src.transform.GetType()) { layer = src.layer, tag = src.tag };
			dst.active = src.activeSelf;
			map[src] = dst;
			map[src.transform] = dst.transform;
			pairs.Add(new KeyValuePair<Component, Component>(src.transform, dst.transform));
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			if (parent != null) dst.transform.SetParent(parent, false);
			foreach (Component c in src.components.ToArray())
			{
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) typeof(Behaviour).GetField("isEnabled", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, b.enabled);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
				Attach(dst, copy);
			}
			foreach (Transform child in src.transform.children.ToArray()) Copy(child.gameObject, dst.transform, map, pairs);
			return dst;
		}

		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly Type[] core = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && !core.Contains(t) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = t.Assembly == engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly);
					if (serialized) f.SetValue(dst, Remap(f.GetValue(src), map));
				}
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value is Type || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
			if (map.TryGetValue(value, out object mapped)) return mapped;
			if (value is Object) return value;
			// Delegates and dictionaries are copied here, with delegates rebound to the cloned
			// targets. Unity's serializer keeps neither, so Unity's copy holds only what its field
			// initializers set.
			if (value is Delegate d)
			{
				Delegate[] parts = d.GetInvocationList();
				return Delegate.Combine(parts.Select(p => p.Target != null && map.TryGetValue(p.Target, out object target)
					? Delegate.CreateDelegate(p.GetType(), target, p.Method) : p).ToArray());
			}
			Type type = value.GetType();
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			if (type.IsValueType) { object boxed = value; CopyFields(value, boxed = memberwiseClone.Invoke(value, null), map); return boxed; }
			if (type.Namespace != null && type.Namespace.StartsWith("System") && !(value is IList) && !(value is IDictionary)) return value;
			if (value is IList list)
			{
				var copy = (IList)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			if (value is IDictionary dict)
			{
				var copy = (IDictionary)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (DictionaryEntry e in dict) copy[Remap(e.Key, map)] = Remap(e.Value, map);
				return copy;
			}
			object clone = memberwiseClone.Invoke(value, null);
			// Two fields that share one plain object still share its copy here. Unity's serializer
			// treats such classes as values and gives each field its own copy.
			map[value] = clone;
			CopyFields(value, clone, map);
			return clone;
		}
	}
}
