// Stand-in for the Unity engine's object model (UnityEngine): objects, game objects, components,
// transforms, the scene, Instantiate/Destroy, the engine's message calls and the frame loop.
// Not the engine: a plain replacement with only the members the game's scripts call, run by the example host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		// A destroyed object compares equal to null, as in the engine.
		public static bool operator ==(Object a, Object b) { return ReferenceEquals(Alive(a), Alive(b)); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }
		static Object Alive(Object o) { return o is null || o.destroyed ? null : o; }

		internal Object Clone() { return (Object)MemberwiseClone(); }

		public static Object Instantiate(Object original) { return Engine.Copy(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Copy(original, position); }
		public static void Destroy(Object obj) { if (obj != null) Engine.destroyQueue.Add(obj); }
		public static void DontDestroyOnLoad(Object obj) { }

		public static Object[] FindObjectsOfType(Type type)
		{
			return Engine.Active().SelectMany(g => g.components.Cast<Object>().Prepend(g)).Where(type.IsInstanceOfType).ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool inScene;
		bool active = true;
		public Transform transform;
		public int layer;

		/// <summary>A game object built with new is an asset (a prefab or the scene template): no messages, not found.</summary>
		public GameObject(string name) { this.name = name; transform = AddComponent<Transform>(); }

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
			if (!value && parentActive) Engine.Deactivate(this);
			active = value;
			if (value && parentActive) Engine.Activate(this);
		}

		public T AddComponent<T>() where T : Component
		{
			var component = (T)Activator.CreateInstance(typeof(T));
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>()
		{
			return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
		}

		public void SendMessage(string methodName, object value = null)
		{
			foreach (var component in components.ToList()) Engine.Send(component, methodName, value);
		}

		public static GameObject Find(string name) { return Engine.Active().FirstOrDefault(g => g.name == name); }
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal bool awoken, started, enableSent;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				isEnabled = value;
				if (awoken && gameObject.inScene && gameObject.activeInHierarchy) Engine.SetEnabled(this, value);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time) { Engine.invokes.Add(Tuple.Create(this, methodName, Time.time + time)); }
		public void StopAllCoroutines() { }
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		/// <summary>World position: the parent's position plus the parent's scale times the local position.</summary>
		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition); }
			set { localPosition = parentTransform == null ? value : Vector3.Divide(value - parentTransform.position, parentTransform.lossyScale); }
		}

		public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

		/// <summary>Setting the parent keeps the world position.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				var world = position;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = world;
			}
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
	}

	/// <summary>The engine's part: the scene, message calls and the frame, driven by the host.</summary>
	public static class Engine
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>>();
		static List<Action> later = new List<Action>();
		internal static event Action Tick;
		static readonly Dictionary<Tuple<Type, string, bool>, MethodInfo> methods = new Dictionary<Tuple<Type, string, bool>, MethodInfo>();
		static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static IEnumerable<GameObject> Active() { return scene.Where(g => !g.destroyed && g.activeInHierarchy).ToList(); }

		/// <summary>Runs an action on the next frame, as a network reply would arrive.</summary>
		internal static void Later(Action action) { later.Add(action); }

		/// <summary>Finds a message as the engine does: on the class or its nearest base, of any access.</summary>
		internal static bool Send(Component target, string name, object value = null)
		{
			var key = Tuple.Create(target.GetType(), name, value != null);
			MethodInfo method;
			if (!methods.TryGetValue(key, out method))
			{
				for (var type = target.GetType(); method == null && type != null && type != typeof(MonoBehaviour); type = type.BaseType)
				{
					var found = type.GetMethods(Members).Where(m => m.Name == name && m.GetParameters().Length <= 1).ToList();
					method = found.FirstOrDefault(m => m.GetParameters().Length == (value != null ? 1 : 0)) ?? found.FirstOrDefault();
				}
				methods[key] = method;
			}
			if (method == null) return false;
			try { method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value }); }
			catch (TargetInvocationException e) { Console.Error.WriteLine("Exception in " + target.GetType().Name + "." + name + ": " + e.InnerException); }
			return true;
		}

		internal static void SetEnabled(Behaviour behaviour, bool on)
		{
			if (behaviour.enableSent == on) return;
			behaviour.enableSent = on;
			Send(behaviour, on ? "OnEnable" : "OnDisable");
		}

		internal static void Activate(GameObject go)
		{
			if (!go.inScene) return;
			foreach (var behaviour in go.components.OfType<Behaviour>().ToList())
			{
				if (!go.activeInHierarchy || go.destroyed) return;
				if (!behaviour.awoken) { behaviour.awoken = true; Send(behaviour, "Awake"); }
				if (behaviour.enabled && go.activeInHierarchy) SetEnabled(behaviour, true);
			}
			foreach (var child in go.transform.children.ToList())
				if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
		}

		internal static void Deactivate(GameObject go)
		{
			if (!go.inScene) return;
			foreach (var child in go.transform.children.ToList())
				if (child.gameObject.activeSelf) Deactivate(child.gameObject);
			foreach (var behaviour in go.components.OfType<Behaviour>().ToList()) SetEnabled(behaviour, false);
		}

		/// <summary>
		/// Instantiate: deep-copies the game object with its children and components. References into the
		/// copied hierarchy point at the copies, other references stay, lists and arrays are new.
		/// </summary>
		internal static Object Copy(Object original, Vector3? position)
		{
			var source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			CloneTree(source, map);
			foreach (var copy in map.Values) Remap(copy, map);
			var root = (GameObject)map[source];
			root.transform.localPosition = position ?? source.transform.position;
			root.transform.parentTransform = null;
			root.name = source.name + "(Clone)";
			foreach (var go in map.Values.OfType<GameObject>()) { go.inScene = true; scene.Add(go); }
			if (root.activeSelf) Activate(root);
			return map[original];
		}

		static void CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			map[source] = source.Clone();
			foreach (var component in source.components)
			{
				var copy = component.Clone();
				var behaviour = copy as Behaviour;
				if (behaviour != null) behaviour.awoken = behaviour.started = behaviour.enableSent = false;
				map[component] = copy;
			}
			foreach (var child in source.transform.children) CloneTree(child.gameObject, map);
		}

		static void Remap(object copy, Dictionary<Object, Object> map)
		{
			foreach (var field in Fields(copy.GetType()))
			{
				var value = field.GetValue(copy);
				Object mapped;
				if (value is Object && map.TryGetValue((Object)value, out mapped)) field.SetValue(copy, mapped);
				else if (value is Array)
				{
					var array = (Array)((Array)value).Clone();
					for (int i = 0; i < array.Length; i++) array.SetValue(MapItem(array.GetValue(i), map), i);
					field.SetValue(copy, array);
				}
				else if (value is IList && value.GetType().IsGenericType)
				{
					var list = (IList)Activator.CreateInstance(value.GetType());
					foreach (var item in (IList)value) list.Add(MapItem(item, map));
					field.SetValue(copy, list);
				}
			}
		}

		static object MapItem(object item, Dictionary<Object, Object> map)
		{
			Object mapped;
			return item is Object && map.TryGetValue((Object)item, out mapped) ? mapped : item;
		}

		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] result;
			if (!fields.TryGetValue(type, out result))
			{
				var list = new List<FieldInfo>();
				for (var t = type; t != null; t = t.BaseType) list.AddRange(t.GetFields(Members).Where(f => !f.FieldType.IsValueType && f.FieldType != typeof(string)));
				fields[type] = result = list.ToArray();
			}
			return result;
		}

		static List<Behaviour> Behaviours()
		{
			return Active().SelectMany(g => g.components.OfType<Behaviour>()).Where(b => b.enabled && b.awoken).ToList();
		}

		static void Call(List<Behaviour> behaviours, string message)
		{
			foreach (var behaviour in behaviours)
				if (!behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy) Send(behaviour, message);
		}

		/// <summary>
		/// One frame: Start for new behaviours, FixedUpdate and one physics step (when time runs), replies due,
		/// Update, tweens, the host's input events, due Invokes, deferred Destroys; then the input moves on.
		/// </summary>
		public static void Frame(Action inputEvents = null)
		{
			float frameTime = 0.02f * Time.timeScale;
			Time.time += frameTime;
			Time.deltaTime = frameTime;
			foreach (var behaviour in Behaviours().Where(b => !b.started))
			{
				behaviour.started = true;
				Send(behaviour, "Start");
			}
			if (Time.timeScale > 0)
			{
				Time.deltaTime = 0.02f;
				Call(Behaviours(), "FixedUpdate");
				Physics.Step(0.02f);
				Time.deltaTime = frameTime;
			}
			var replies = later;
			later = new List<Action>();
			foreach (var reply in replies) reply();
			Call(Behaviours(), "Update");
			if (Tick != null) Tick();
			if (inputEvents != null) inputEvents();
			foreach (var due in invokes.Where(i => i.Item3 <= Time.time).ToList())
			{
				invokes.Remove(due);
				if (due.Item1 != null) Send(due.Item1, due.Item2);
			}
			FlushDestroys();
			Input.Advance();
		}

		static void FlushDestroys()
		{
			foreach (var obj in destroyQueue.ToList())
			{
				var go = obj as GameObject;
				if (go == null)
				{
					((Component)obj).gameObject.components.Remove((Component)obj);
					obj.destroyed = true;
					continue;
				}
				if (go.destroyed) continue;
				if (go.activeInHierarchy) Deactivate(go);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				MarkDestroyed(go);
			}
			destroyQueue.Clear();
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			scene.Remove(go);
			foreach (var component in go.components) component.destroyed = true;
			foreach (var child in go.transform.children) MarkDestroyed(child.gameObject);
		}

		/// <summary>Quit: OnApplicationQuit to every scene behaviour, PlayerPrefs saved, the scene cleared.</summary>
		public static void Quit()
		{
			foreach (var behaviour in scene.Where(g => !g.destroyed).SelectMany(g => g.components.OfType<Behaviour>()).ToList())
				Send(behaviour, "OnApplicationQuit");
			Application.Quit();
			PlayerPrefs.Save();
			foreach (var go in scene.ToList()) MarkDestroyed(go);
			destroyQueue.Clear();
			invokes.Clear();
			later.Clear();
			Time.timeScale = 1;
			Input.Reset();
		}
	}
}
