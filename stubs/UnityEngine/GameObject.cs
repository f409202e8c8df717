// Stand-in for the Unity engine: GameObject, Component, Behaviour and MonoBehaviour with messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keep, asset, awoken;
		bool selfActive = true;
		Transform ownTransform;
		/// <summary>
		/// Any string is taken as a tag here, and CompareTag compares it as plain text, while Unity
		/// throws when a tag is not defined in its tag manager.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true, null) { }
		public GameObject(string name, params Type[] components) : this(name, true, null)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool active, Transform parent)
		{
			this.name = name;
			selfActive = active;
			asset = Host.buildingAssets || (parent != null && parent.gameObject.asset);
			ownTransform = new Transform();
			Attach(ownTransform);
			if (parent != null) ownTransform.SetParentRaw(parent);
			Engine.objects.Add(this);
		}

		public Transform transform { get { return ownTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return selfActive; } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !selfActive) return false;
				Transform p = ownTransform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}
		internal bool live { get { return !destroyed && !asset && activeInHierarchy; } }

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			List<Behaviour> wasOn = value ? null : EnabledBehaviours();
			selfActive = value;
			if (value) Activated();
			else foreach (Behaviour b in wasOn) { Engine.StopCoroutines(b); Engine.Send(b, "OnDisable"); }
		}

		List<Behaviour> EnabledBehaviours()
		{
			List<Behaviour> list = new List<Behaviour>();
			if (!live) return list;
			foreach (Transform t in ownTransform.Hierarchy())
				foreach (Component c in t.gameObject.components)
					if (c is Behaviour && ((Behaviour)c).enabled) list.Add((Behaviour)c);
			return list;
		}

		static int activations;
		// Awake (first time only) and OnEnable for everything in this hierarchy that has become live.
		internal void Activated()
		{
			if (!live) return;
			List<Component> all = new List<Component>();
			foreach (Transform t in ownTransform.Hierarchy())
				if (t.gameObject.activeInHierarchy) all.AddRange(t.gameObject.components);
			int pass = ++activations;	// an activation nested in an Awake or OnEnable below takes a later pass; what it woke is skipped
			foreach (Component c in all) if (c.gameObject.live && c.activatedIn < pass) { c.activatedIn = pass; c.Wake(); }
		}

		internal void Attach(Component c)
		{
			c.attachedTo = this;
			components.Add(c);
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new Type[] { r.m_Type0, r.m_Type1 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			Component c = (Component)Activator.CreateInstance(type);
			SerializerDefaults(c);
			Attach(c);
			if (live) c.Wake();
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		/// <summary>
		/// No check for active objects is made here, while Unity's form with no argument leaves out
		/// components on inactive objects.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Transform t in ownTransform.Hierarchy())
				foreach (Component c in t.gameObject.components) if (c is T && !c.destroyed) list.Add((T)c);
			return list.ToArray();
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) received |= Engine.Send(c, methodName);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			string[] path = name.TrimStart('/').Split('/');
			foreach (GameObject go in Engine.Live())
			{
				if (!go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
				Transform t = go.transform;
				bool ok = true;
				for (int i = path.Length - 2; i >= 0 && ok; i--) { t = t.parent; ok = t != null && t.name == path[i]; }
				if (ok) return go;
			}
			return null;
		}
		public bool CompareTag(string tag) { return this.tag == tag; }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		internal GameObject attachedTo;
		internal bool awoken;
		internal int activatedIn;
		public GameObject gameObject { get { return attachedTo; } }
		public Transform transform { get { return attachedTo.transform; } }
		public override string name { get { return attachedTo.name; } set { attachedTo.name = value; } }
		public string tag { get { return attachedTo.tag; } set { attachedTo.tag = value; } }

		internal virtual void Wake()
		{
			if (awoken) return;
			awoken = true;
			if (Engine.Runs(this)) Engine.Send(this, "Awake");
		}

		public Component GetComponent(Type type) { return attachedTo.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return attachedTo.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return attachedTo.GetComponentsInChildren<T>(); }
		public bool CompareTag(string tag) { return attachedTo.tag == tag; }

		public Rigidbody rigidbody { get { return attachedTo.rigidbody; } }
		public Collider collider { get { return attachedTo.collider; } }
		public Camera camera { get { return attachedTo.camera; } }
		public AudioSource audio { get { return attachedTo.audio; } }
		public Animation animation { get { return attachedTo.animation; } }
		public Renderer renderer { get { return attachedTo.renderer; } }
		public GUIText guiText { get { return attachedTo.guiText; } }
		public GUITexture guiTexture { get { return attachedTo.guiTexture; } }
		public NetworkView networkView { get { return attachedTo.networkView; } }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (!awoken || !gameObject.live) return;
				Engine.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
		internal override void Wake()
		{
			base.Wake();
			if (isEnabled && gameObject.live && !destroyed && Engine.Runs(this)) Engine.Send(this, "OnEnable");
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this); }
	}
}
