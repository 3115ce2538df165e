using UnityEngine;
using System.Collections.Generic;

// Moves a candy to the cell position it is anchored at, from its start time, on a spring.
public class TranslateCandy : MonoBehaviour
{
	const float STIFFNESS = 200.0f;

	public Vector3 anchor;

	float m_startTime;
	float m_springTightness = 1;
	Vector3 m_velocity;
	List<KeyValuePair<float, Vector3>> m_pushes = new List<KeyValuePair<float, Vector3>>();

	void Awake()
	{
		anchor = transform.position;
	}

	public float GetStartTime()
	{
		return m_startTime;
	}

	public void SetStartTime(float t)
	{
		m_startTime = t;
	}

	public void SetSpringTightness(float t)
	{
		m_springTightness = t;
	}

	// A push, delay seconds from now, that the spring brings back.
	public void AddVelocity(Vector3 v, float delay)
	{
		m_pushes.Add(new KeyValuePair<float, Vector3>(Time.time + delay, v));
	}

	void Update()
	{
		foreach (KeyValuePair<float, Vector3> push in m_pushes.FindAll(p => p.Key <= Time.time))
		{
			m_velocity = m_velocity + push.Value;
			m_pushes.Remove(push);
		}
		if (Time.time < m_startTime)
		{
			return;
		}
		float k = STIFFNESS * m_springTightness;
		m_velocity = m_velocity + ((anchor - transform.position) * k - m_velocity * (2 * Mathf.Sqrt(k))) * Time.deltaTime;
		transform.position = transform.position + m_velocity * Time.deltaTime;
	}
}
