// Stand-in for UnityEngine (Unity is not rebuilt here): GameObject, a named holder of components in a hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;
		internal Scene owner;
		internal bool active = true;
		string tagName = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			isAsset = Host.buildingAsset;
			Type transformType = types.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
			Host.Attach(this, (Component)Activator.CreateInstance(transformType, true));
			Host.Register(this);
			foreach (Type t in types) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public Transform transform { get; internal set; }
		public GameObject gameObject { get { return this; } }
		public Scene scene { get { return transform.root.gameObject.owner; } }
		/// <summary>
		/// Any layer number is accepted here, while Unity rejects one outside 0 to 31 with an
		/// error.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any tag string is accepted here, and tag searches just compare strings. Unity throws
		/// when a tag that is not defined in the project is set or searched for.
		/// </summary>
		public string tag { get { return tagName; } set { tagName = value; } }
		public bool CompareTag(string tag) { return tagName == tag; }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (value == active) return;
			var before = Host.ActiveStates(this);
			active = value;
			Host.ActiveChanged(before);
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type needed in req.types)
				{
					if (typeof(Transform).IsAssignableFrom(needed))
					{
						if (needed.IsInstanceOfType(transform)) continue;
						var replacement = (Transform)Activator.CreateInstance(needed, true);
						transform.HandOver(replacement);
						transform.destroyed = true;
						components[components.IndexOf(transform)] = replacement;
						replacement.owner = this;
						transform = replacement;
					}
					else if (GetComponent(needed) == null) AddComponent(needed);
				}
			Component c = (Component)Activator.CreateInstance(type, true);
			Host.Attach(this, c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => c && type.IsInstanceOfType(c)); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c && c.GetType().Name == type); }
		public Component[] GetComponents(Type type) { return components.Where(c => c && type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() { return components.Where(c => c && c is T).Cast<T>().ToArray(); }

		internal IEnumerable<GameObject> Subtree(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform child in transform.children.ToArray())
				foreach (GameObject go in child.gameObject.Subtree(includeInactive)) yield return go;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false) { return Subtree(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Subtree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Subtree(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents<T>());
			return found.ToArray();
		}
		public T GetComponentInParent<T>() { return GetComponentsInParent<T>().FirstOrDefault(); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
				if (mb) received |= Host.Invoke(mb, methodName, value, value != null);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
				return Host.Roots().Where(g => g.name == parts[0] && g.activeInHierarchy)
					.Select(g => g.transform.Find(parts[1])).FirstOrDefault(t => t != null && t.gameObject.activeInHierarchy)?.gameObject;
			}
			return Host.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Host.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
	}
}
