using UnityEngine;

// Destroys its object duration seconds after it is enabled.
public class AutoDestruct : MonoBehaviour
{
	public float duration;

	float m_enabledAt = -1;

	void Update()
	{
		if (m_enabledAt < 0)
		{
			m_enabledAt = Time.time;
		}
		if (Time.time >= m_enabledAt + duration)
		{
			Destroy(gameObject);
		}
	}
}
