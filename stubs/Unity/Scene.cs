// Stand-in for the Unity engine's scene parts: Transform, plain rigid bodies and colliders, input,
// screen, camera, audio and UI components, and WWW. Nothing is drawn or heard; no collision response.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Transform : Component
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition, localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		/// <summary>Keeps the world position and rotation when the parent changes, as Unity does.</summary>
		public Transform parent
		{
			get { return _parent; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				_parent?.children.Remove(this);
				_parent = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public Transform GetChild(int index) { return children[index]; }
		public Transform FindChild(string name) { return children.FirstOrDefault(c => c.gameObject.name == name); }

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }

		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
		public Vector3 TransformDirection(Vector3 v) { return rotation * v; }
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
			return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
		}
	}

	public enum ForceMode { Acceleration, Impulse }

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezeRotation = 112 }

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		/// <summary>Sweeps a sphere against the bounds of the active colliders on the masked layers.</summary>
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			// Unity sweeps the real collider shape and fills in point, normal and distance; here
			// the collider's axis-aligned bounds are tested at points a quarter radius apart along
			// the path, and each hit carries only its collider.
			int steps = Math.Max(1, (int)Math.Ceiling(maxDistance / (radius * 0.25f)));
			foreach (GameObject go in Engine.Live())
				foreach (Collider c in go.components.OfType<Collider>())
				{
					if (!c.enabled || (layerMask & (1 << go.layer)) == 0) continue;
					Bounds b = c.bounds;
					for (int i = 0; i <= steps; i++)
					{
						Vector3 p = origin + dir * (maxDistance * i / steps);
						Vector3 near = new Vector3(Mathf.Clamp(p.x, b.min.x, b.max.x), Mathf.Clamp(p.y, b.min.y, b.max.y), Mathf.Clamp(p.z, b.min.z, b.max.z));
						if ((p - near).sqrMagnitude <= radius * radius)
						{
							hits.Add(new RaycastHit { collider = c });
							break;
						}
					}
				}
			return hits.ToArray();
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1f;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;

		public void AddForce(Vector3 force, ForceMode mode)
		{
			// The change lands on velocity at once, while Unity applies added forces at the next
			// physics step.
			velocity += mode == ForceMode.Impulse ? force / mass : force * Time.fixedDeltaTime;
		}

		internal void Step(float dt)
		{
			// Only gravity and velocity act: unlike Unity there is no drag, collision response or
			// rotation, and constraints are not used.
			if (useGravity) velocity += Physics.gravity * dt;
			transform.position += velocity * dt;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
	}

	public class PhysicMaterial : Object { }

	public class Collision { }

	public abstract class Collider : Behaviour
	{
		public bool isTrigger;
		public PhysicMaterial material;
		public Vector3 center;
		public abstract Bounds bounds { get; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
	}

	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f, height = 2f;
		public override Bounds bounds
		{
			// The size ignores the transform's scale and rotation, unlike Unity's capsule bounds.
			get { return new Bounds(transform.TransformPoint(center), new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f)); }
		}
	}

	public enum KeyCode { Space, Escape }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>Set by the example and the tests: touches stay until changed, keys are down for one frame.</summary>
	public static class Input
	{
		public static readonly List<Touch> touches = new List<Touch>();
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static bool multiTouchEnabled;
		public static Vector3 mousePosition;
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		/// <summary>
		/// An axis never set gives 0; Unity throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
	}

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get { return Engine.Live().Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
		}

		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
	}

	public class Canvas : Behaviour
	{
		public float scaleFactor = 1f;
	}

	public class RectTransform : Component
	{
		public Vector2 anchorMin, anchorMax, sizeDelta;
	}

	public class Animator : Behaviour { }

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Pause or Stop; Unity clears it when a clip that does not loop
		/// ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
	}

	public class Sprite : Object { }

	/// <summary>Loads http and https addresses through HttpClient and file:// from disk; a failure sets error.</summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<string> load;
		readonly System.Threading.CancellationTokenSource cancel = new System.Threading.CancellationTokenSource();
		public readonly string url;

		public WWW(string url)
		{
			this.url = url;
			var uri = new Uri(url);
			load = uri.IsFile ? ReadFile(uri.LocalPath) : client.GetStringAsync(uri, cancel.Token);
		}

		static Task<string> ReadFile(string path)
		{
			try { return Task.FromResult(File.ReadAllText(path)); }
			catch (Exception e) { return Task.FromException<string>(e); }
		}

		public bool isDone { get { return load.IsCompleted; } }
		public string error { get { return load.IsFaulted ? load.Exception.InnerException.Message : null; } }
		public string text { get { return load.IsCompletedSuccessfully ? load.Result : ""; } }
		/// <summary>Stops a load still running.</summary>
		public void Dispose() { cancel.Cancel(); cancel.Dispose(); }
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		public float fillAmount = 1f;
	}

	public class Text : Behaviour
	{
		public string text;
	}

	public class Button : Behaviour { }
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public int pointerId;
	}

	public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}
