using UnityEngine;

// The social network's manager; kept across scenes on the boot object.
public class SocialManager : MonoBehaviour
{
	public static SocialManager Instance;

	bool m_isInit;

	void Awake()
	{
		Instance = this;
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
		Debug.Log("SocialManager: " + msg);
	}
}
