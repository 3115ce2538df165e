using UnityEngine;

// A manager of the game's services: one of a kind, started with the game and kept across scenes on the boot object.
public class SingletonManager<T> : MonoBehaviour where T : SingletonManager<T>
{
	public static T Instance;

	bool m_isInit;

	void Awake()
	{
		Instance = (T)this;
	}

	void Start()
	{
		m_isInit = true;
	}

	public bool IsInit()
	{
		return m_isInit;
	}

	public void Log(string msg)
	{
		Debug.Log(typeof(T).Name + ": " + msg);
	}
}
