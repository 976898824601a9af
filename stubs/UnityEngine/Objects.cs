// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour with its coroutines, ScriptableObject). Objects keep their names,
// hierarchy and state; new GameObjects join a scene registry that GameObject.Find searches.
// Destroy takes effect at once (Unity waits for the end of the frame); a destroyed object
// compares equal to null, as in Unity. EngineLoop (PlayerLoop.cs) sends the Unity messages and steps
// the coroutines once per frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int lastInstanceId;
		int instanceId = --lastInstanceId;
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value; }

		public int GetInstanceID() => instanceId;

		public static void Destroy(Object obj)
		{
			if (obj) obj.OnDestroyObject();
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			return (T)original.CloneObject();
		}

		internal virtual void OnDestroyObject() { destroyed = true; }

		// The components of type T on the scene's active objects.
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in GameObject.scene) {
				if (go.activeInHierarchy) foreach (Component c in go.components) if (c is T t) found.Add(t);
			}
			return found.ToArray();
		}

		internal virtual Object CloneObject()
		{
			Object copy = CopyFields();
			copy.objectName = objectName + "(Clone)";
			return copy;
		}

		// A memberwise copy with its own identity, not destroyed.
		internal Object CopyFields()
		{
			Object copy = (Object)MemberwiseClone();
			copy.instanceId = --lastInstanceId;
			copy.destroyed = false;
			return copy;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static implicit operator bool(Object exists) => (object)exists != null && !exists.destroyed;

		public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
		public override int GetHashCode() => instanceId;
		public override string ToString() => name + " (" + GetType().FullName + ")";
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();

		internal List<Component> components = new List<Component>();
		bool activeFlag = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		// Prefabs are built with inScene false: they stay out of the scene until instantiated.
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			AttachComponent(new Transform());
			if (inScene) AddToScene();
		}

		public Transform transform { get; private set; }

		public int layer { get; set; }

		public bool activeSelf => activeFlag;

		public bool activeInHierarchy => activeFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public bool active { get => activeInHierarchy; set => SetActive(value); }

		public void SetActive(bool value) { activeFlag = value; }

		// Legacy: sets this object and every descendant.
		public void SetActiveRecursively(bool state)
		{
			activeFlag = state;
			foreach (Transform child in transform.children) child.gameObject.SetActiveRecursively(state);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
				throw new ArgumentException("AddComponent asking for invalid type " + componentType.FullName);
			if (componentType == typeof(Transform)) throw new ArgumentException("A GameObject has one Transform only.");
			Component c = AttachComponent((Component)Activator.CreateInstance(componentType, true));
			EngineLoop.Awake(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t) return t;
			return default(T);
		}

		// The type is named as Unity does: by its class name.
		public Component GetComponent(string type)
		{
			foreach (Component c in components) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
			return null;
		}

		// This object and its descendants that are active in the hierarchy, depth first.
		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			CollectInChildren(found);
			return found.ToArray();
		}

		void CollectInChildren<T>(List<T> found)
		{
			if (!activeInHierarchy) return;
			foreach (Component c in components) if (c is T t) found.Add(t);
			foreach (Transform child in transform.children) child.gameObject.CollectInChildren(found);
		}

		// Finds an active object of the scene by name, or by a path "a/b" of names down the
		// hierarchy; a leading "/" asks for a root object.
		public static GameObject Find(string name)
		{
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject go in scene) {
				if (go.name != parts[0] || (fromRoot && go.transform.parent != null)) continue;
				Transform t = go.transform;
				for (int i = 1; i < parts.Length && t != null; i++) t = t.FindChild(parts[i]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		internal Component AttachComponent(Component c)
		{
			c.owner = this;
			components.Add(c);
			if (c is Transform t) transform = t;
			return c;
		}

		internal void RemoveComponent(Component c) { components.Remove(c); }

		internal void AddToScene()
		{
			scene.Add(this);
			foreach (Transform child in transform.children) child.gameObject.AddToScene();
		}

		internal override void OnDestroyObject()
		{
			foreach (Transform child in transform.children.ToArray()) child.gameObject.OnDestroyObject();
			transform.DetachFromParent();
			foreach (Component c in components) {
				EngineLoop.Destroyed(c);
				c.destroyed = true;
			}
			scene.Remove(this);
			destroyed = true;
		}

		// A deep copy: the object, its components and its children. The clone joins the scene.
		internal override Object CloneObject()
		{
			GameObject copy = CloneTree(null);
			copy.name = name + "(Clone)";
			copy.AddToScene();
			foreach (Component c in copy.GetComponentsInChildren<Component>()) EngineLoop.Awake(c);
			return copy;
		}

		GameObject CloneTree(Transform parent)
		{
			GameObject copy = (GameObject)CopyFields();
			copy.components = new List<Component>();
			foreach (Component c in components) {
				Component cc = (Component)c.CopyFields();
				cc.OnCloned();
				copy.AttachComponent(cc);
			}
			copy.transform.parentTransform = parent;
			if (parent != null) parent.children.Add(copy.transform);
			foreach (Transform child in transform.children) child.gameObject.CloneTree(copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject => owner;

		public Transform transform => owner != null ? owner.transform : null;

		public override string name
		{
			get => owner != null ? owner.name : base.name;
			set { if (owner != null) owner.name = value; else base.name = value; }
		}

		public T GetComponent<T>() => owner.GetComponent<T>();

		public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();

		// Copies the component's own collections after a memberwise clone.
		internal virtual void OnCloned() { }

		internal override void OnDestroyObject()
		{
			if (this is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			owner?.RemoveComponent(this);
			EngineLoop.Destroyed(this);
			destroyed = true;
		}

		// Instantiating a component copies its whole GameObject and returns the matching component.
		internal override Object CloneObject()
		{
			GameObject copy = Instantiate(owner);
			return copy.components[owner.components.IndexOf(this)];
		}
	}

	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }

		Quaternion localRot = Quaternion.identity;
		public Quaternion localRotation { get => localRot; set => localRot = Quaternion.Normalize(value); }

		public Vector3 localScale { get; set; } = Vector3.one;

		// Setting the parent keeps the world position, rotation and scale, as Unity does.
		public Transform parent
		{
			get => parentTransform;
			set
			{
				if (value == this || (value != null && value.IsChildOf(this))) {
					Debug.LogError("Cannot make a Transform a child of itself or of its own descendant.");
					return;
				}
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				DetachFromParent();
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = pos;
				rotation = rot;
				Vector3 ps = value != null ? value.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
		}

		public int childCount => children.Count;

		public Transform GetChild(int index) => children[index];

		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public Vector3 position
		{
			get => parentTransform != null ? parentTransform.TransformPoint(localPosition) : localPosition;
			set => localPosition = parentTransform != null ? parentTransform.InverseTransformPoint(value) : value;
		}

		public Quaternion rotation
		{
			get => parentTransform != null ? parentTransform.rotation * localRot : localRot;
			set => localRotation = parentTransform != null ? Quaternion.Inverse(parentTransform.rotation) * value : value;
		}

		// The world scale, ignoring the skew that rotated, unevenly scaled parents would add.
		public Vector3 lossyScale => parentTransform != null ? Vector3.Scale(parentTransform.lossyScale, localScale) : localScale;

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }

		public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			if (relativeTo == Space.Self) localRotation = localRot * Quaternion.Euler(eulers);
			else rotation = Quaternion.Euler(eulers) * rotation;
		}

		// Turns the forward axis toward the point, with the world up as the up hint.
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, Vector3.up);
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition + localRot * Vector3.Scale(localScale, p);
			return parentTransform != null ? parentTransform.TransformPoint(local) : local;
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = parentTransform != null ? parentTransform.InverseTransformPoint(p) : p;
			Vector3 v = Quaternion.Inverse(localRot) * (local - localPosition);
			Vector3 s = localScale;
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.parentTransform) if (t == parent) return true;
			return false;
		}

		internal Transform FindChild(string childName)
		{
			foreach (Transform c in children) if (c.gameObject.name == childName) return c;
			return null;
		}

		internal void DetachFromParent()
		{
			parentTransform?.children.Remove(this);
			parentTransform = null;
		}

		internal override void OnCloned() { children = new List<Transform>(); parentTransform = null; }

		static float Div(float a, float b) => b == 0f ? 0f : a / b;
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly int startFrame = Time.frameCount;
		internal object waitFor;
		internal bool finished;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
	}

	public class MonoBehaviour : Behaviour
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		// Runs the routine to its first yield at once; MonoBehaviour.StepCoroutines resumes it.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (gameObject != null && !gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			running.Add(c);
			Resume(c);
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in running) if (ReferenceEquals(c.owner, this)) c.finished = true;
			running.RemoveAll(c => c.finished);
		}

		// Called by the host once per frame, after Update; a coroutine started in this frame
		// already ran its first step and waits for the next. A coroutine waits one frame for
		// null, a number or any other value; it waits for a WWW, an AsyncOperation or another
		// Coroutine until that is done; a yielded IEnumerator runs as a nested coroutine.
		// Coroutines of destroyed or inactive objects stop, as in Unity.
		public static void StepCoroutines()
		{
			foreach (Coroutine c in running.ToArray()) {
				if (c.finished || c.startFrame == Time.frameCount) continue;
				GameObject go = c.owner.gameObject;
				if (c.owner.destroyed || (go != null && !go.activeInHierarchy)) { c.finished = true; continue; }
				if (c.waitFor != null && !IsDone(c.waitFor)) continue;
				c.waitFor = null;
				Resume(c);
			}
			running.RemoveAll(c => c.finished);
		}

		static bool IsDone(object wait)
		{
			if (wait is WWW www) return www.isDone;
			if (wait is AsyncOperation op) return op.isDone;
			return ((Coroutine)wait).finished;
		}

		static void Resume(Coroutine c)
		{
			while (true) {
				IEnumerator top = c.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					// Unity logs an exception thrown inside a coroutine and ends that coroutine.
					Debug.LogError(e);
					c.finished = true;
					return;
				}
				if (!more) {
					c.stack.Pop();
					if (c.stack.Count == 0) { c.finished = true; return; }
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested) { c.stack.Push(nested); continue; }
				if (current is WWW || current is AsyncOperation || current is Coroutine) c.waitFor = current;
				return;
			}
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

		public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
