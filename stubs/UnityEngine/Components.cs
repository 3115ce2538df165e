// Stand-in for the Unity 4 engine: the built-in components the scripts use.
// Rotation is stored but not applied; renderers draw nothing, they only have bounds.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_awoken;
		internal bool m_started;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }

		public override string name
		{
			get { return m_gameObject.name; }
			set { m_gameObject.name = value; }
		}

		public T GetComponent<T>() where T : Component
		{
			return m_gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add(new Engine.Invocation { target = this, method = methodName, time = Time.time + time });
		}

		public void StartCoroutine(IEnumerator routine)
		{
			Engine.Routine r = new Engine.Routine { owner = this, routine = routine };
			if (Engine.Resume(r))
			{
				Engine.routines.Add(r);
			}
		}

		// Stops the coroutines made by the iterator method of that name.
		public void StopCoroutine(string methodName)
		{
			Engine.routines.RemoveAll(r => r.owner == this && r.routine.GetType().Name.StartsWith("<" + methodName + ">"));
		}
	}

	public class Transform : Component
	{
		Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition { get; set; } = Vector3.zero;
		public Vector3 localScale { get; set; } = Vector3.one;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public int childCount { get { return m_children.Count; } }

		public Quaternion rotation
		{
			get { return localRotation; }
			set { localRotation = value; }
		}

		public Vector3 lossyScale
		{
			get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.position + Vector3.Scale(m_parent.lossyScale, localPosition); }
			set
			{
				if (m_parent == null)
				{
					localPosition = value;
					return;
				}
				localPosition = Divide(value - m_parent.position, m_parent.lossyScale);
			}
		}

		// Setting the parent keeps the world position and scale, as Unity does.
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				Vector3 world = position;
				Vector3 scale = lossyScale;
				SetParent(value);
				position = world;
				localScale = value == null ? scale : Divide(scale, value.lossyScale);
			}
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
		}

		internal void SetParent(Transform value)
		{
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
			}
			m_parent = value;
			if (value != null)
			{
				value.m_children.Add(this);
			}
		}

		public Transform GetChild(int index)
		{
			return m_children[index];
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public abstract class Renderer : Component
	{
		// The box of the mesh's vertices, scaled and placed by the transform.
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Vector3 min = Vector3.zero;
				Vector3 max = Vector3.zero;
				if (filter != null && filter.mesh != null && filter.mesh.vertices.Length > 0)
				{
					min = max = filter.mesh.vertices[0];
					foreach (Vector3 v in filter.mesh.vertices)
					{
						min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
						max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
					}
				}
				Vector3 s = transform.lossyScale;
				Vector3 a = Vector3.Scale(s, min);
				Vector3 b = Vector3.Scale(s, max);
				Vector3 size = new Vector3(Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y), Mathf.Abs(b.z - a.z));
				return new Bounds(transform.position + (a + b) * 0.5f, size);
			}
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class Camera : Behaviour
	{
		public bool orthographic { get; set; } = true;
		public bool isOrthoGraphic { get { return orthographic; } }
		public float orthographicSize { get; set; } = 5;
		public float depth { get; set; }

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.objects)
				{
					Camera camera = go.GetComponent<Camera>();
					// Any enabled camera on an active object counts here, and the first one in
					// Engine.objects wins; Unity's Camera.main takes only the first enabled camera
					// tagged MainCamera.
					if (camera != null && camera.enabled && go.activeInHierarchy)
					{
						return camera;
					}
				}
				return null;
			}
		}

		// Orthographic: the view (orthographicSize half-height, screen aspect) onto the screen's pixels, origin bottom-left.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			// The camera's rotation is ignored here, and a camera that is not orthographic is
			// still mapped this way, unlike Unity, which projects through the camera's full
			// transform and its perspective.
			Vector3 c = transform.position;
			float halfWidth = orthographicSize * Screen.width / Screen.height;
			return new Vector3((position.x - c.x) / halfWidth * 0.5f * Screen.width + 0.5f * Screen.width,
				(position.y - c.y) / orthographicSize * 0.5f * Screen.height + 0.5f * Screen.height, position.z - c.z);
		}
	}

	public sealed class ParticleSystem : Component
	{
		public float startDelay { get; set; }
		public Color startColor { get; set; }

		/// <summary>
		/// Nothing is emitted in this stub, unlike Unity, where Play starts the particle system.
		/// </summary>
		public void Play()
		{
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;

		public void PlayDelayed(float delay)
		{
			Console.WriteLine("Sound: " + clip.name + " on " + name + " in " + delay + "s");
		}
	}
}
