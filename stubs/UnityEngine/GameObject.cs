// Stand-in for the Unity 4 engine: GameObject, a named node of the scene that holds components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_dontDestroyOnLoad;
		readonly Transform m_transform = new Transform();

		public GameObject(string name)
		{
			this.name = name;
			Attach(m_transform, false);
			Engine.objects.Add(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get { return m_activeSelf && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Only Awake runs here, on first activation, where Unity also sends OnEnable and
		/// OnDisable.
		/// </summary>
		public void SetActive(bool value)
		{
			bool wasActive = activeInHierarchy;
			m_activeSelf = value;
			if (!wasActive && activeInHierarchy)
			{
				Engine.Awaken(this);
			}
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in m_components)
			{
				if (c is T)
				{
					return (T)c;
				}
			}
			return null;
		}

		/// <summary>
		/// Inactive children are searched too, unlike Unity's default, which skips inactive
		/// objects.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in m_components)
			{
				if (c is T)
				{
					found.Add((T)c);
				}
			}
			foreach (Transform child in m_transform.m_children)
			{
				found.AddRange(child.gameObject.GetComponentsInChildren<T>());
			}
			return found.ToArray();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			Attach(component, true);
			return component;
		}

		// As a scene load does: null public arrays and lists become empty, null [Serializable] fields get an instance.
		internal void Attach(Component component, bool fresh)
		{
			component.m_gameObject = this;
			m_components.Add(component);
			if (!fresh)
			{
				return;
			}
			foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Type t = field.FieldType;
				if (field.GetValue(component) == null && !typeof(Object).IsAssignableFrom(t))
				{
					if (t.IsArray)
					{
						field.SetValue(component, Array.CreateInstance(t.GetElementType(), 0));
					}
					else if (t.IsDefined(typeof(SerializableAttribute), false) && t.IsClass && t.GetConstructor(Type.EmptyTypes) != null || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
					{
						field.SetValue(component, Activator.CreateInstance(t));
					}
				}
			}
			if (activeInHierarchy)
			{
				Engine.Awaken(this);
			}
		}
	}
}
