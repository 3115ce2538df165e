// Stand-in for the Unity 4 engine: UnityEngine.Object, the root of every engine object.
// As in Unity, a destroyed object is false and compares equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_lastID;
		readonly int m_instanceID = ++s_lastID;
		internal bool m_destroyed;

		public virtual string name { get; set; }

		public int GetInstanceID()
		{
			return m_instanceID;
		}

		public static implicit operator bool(Object exists)
		{
			return !ReferenceEquals(exists, null) && !exists.m_destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			if (!a || !b)
			{
				return !a && !b;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return this == other as Object;
		}

		public override int GetHashCode()
		{
			return m_instanceID;
		}

		public static void Destroy(Object obj)
		{
			Engine.destroyQueue.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			Transform t = target is GameObject ? ((GameObject)target).transform : ((Component)target).transform;
			while (t.parent != null)
			{
				t = t.parent;
			}
			t.gameObject.m_dontDestroyOnLoad = true;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.objects)
			{
				if (go.activeInHierarchy)
				{
					if (type.IsInstanceOfType(go))
					{
						found.Add(go);
					}
					found.AddRange(go.m_components.FindAll(type.IsInstanceOfType));
				}
			}
			return found.ToArray();
		}

		// Clones a GameObject tree: every component is copied field by field, and the fields that
		// point into the cloned tree are pointed at the clones.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// A Component original throws InvalidCastException here, unlike Unity, which clones
			// its GameObject and returns the copied component.
			GameObject source = (GameObject)original;
			Dictionary<Object, Object> clones = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, clones);
			foreach (KeyValuePair<Object, Object> pair in clones)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
					{
						// Every instance field is copied here, private and non-serialized ones
						// included, while Unity copies only serialized fields.
						foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							field.SetValue(pair.Value, CloneValue(field.GetValue(pair.Key), clones));
						}
					}
				}
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			copy.SetActive(source.activeSelf);
			return copy;
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> clones)
		{
			GameObject copy = new GameObject(source.name);
			copy.m_activeSelf = false;
			clones[source] = copy;
			clones[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component component in source.m_components)
			{
				if (!(component is Transform))
				{
					Component c = (Component)Activator.CreateInstance(component.GetType(), true);
					copy.Attach(c, false);
					clones[component] = c;
				}
			}
			foreach (Transform child in source.transform.m_children)
			{
				GameObject childCopy = CloneTree(child.gameObject, clones);
				childCopy.m_activeSelf = child.gameObject.activeSelf;
				childCopy.transform.SetParent(copy.transform);
			}
			return copy;
		}

		static object CloneValue(object value, Dictionary<Object, Object> clones)
		{
			Object obj = value as Object;
			Object clone;
			if (obj is Mesh)
			{
				return ((Mesh)obj).Copy();
			}
			if (!ReferenceEquals(obj, null))
			{
				return clones.TryGetValue(obj, out clone) ? clone : obj;
			}
			if (value is Array && typeof(Object).IsAssignableFrom(value.GetType().GetElementType()))
			{
				Array array = (Array)((Array)value).Clone();
				for (int i = 0; i < array.Length; ++i)
				{
					array.SetValue(CloneValue(array.GetValue(i), clones), i);
				}
				return array;
			}
			if (value is IList && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
			{
				IList list = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value)
				{
					list.Add(CloneValue(item, clones));
				}
				return list;
			}
			return value;
		}
	}
}
