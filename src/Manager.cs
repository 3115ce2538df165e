using UnityEngine;
using System.Collections.Generic;

// Holds the items of a screen (set in the scene) and sets them up when it starts.
public class Manager<T> : MonoBehaviour where T : ManagedItem
{
	protected static Manager<T> instance;

	public List<T> m_items;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		Init();
	}

	public virtual void Init()
	{
	}
}
