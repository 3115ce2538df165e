using UnityEngine;

// The in-app purchases' manager; kept across scenes on the boot object.
public class IAPManager : MonoBehaviour
{
	public static IAPManager Instance;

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
		Debug.Log("IAPManager: " + msg);
	}

	public void RegisterItems(string[] productIds)
	{
		AppStore.RegisterItems(productIds);
	}
}
