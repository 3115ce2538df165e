using UnityEngine;

// Moves from where it is to the target in duration seconds from the given time; ignoreX / ignoreY keep that axis.
public class PolyTrailMoveTo : MonoBehaviour
{
	public float duration;
	public bool ignoreX;
	public bool ignoreY;

	Vector3 m_from;
	Vector3 m_target;
	Vector3 m_last;
	float m_startTime = Mathf.Infinity;

	public void SetTarget(Vector3 target, float time)
	{
		m_from = m_last = transform.position;
		m_target = target;
		m_startTime = time;
	}

	void Update()
	{
		if (Time.time < m_startTime)
		{
			return;
		}
		float t = duration > 0 ? Mathf.Clamp01((Time.time - m_startTime) / duration) : 1;
		Vector3 p = m_from + (m_target - m_from) * t;
		p.x = ignoreX ? m_from.x : p.x;
		p.y = ignoreY ? m_from.y : p.y;
		transform.position = transform.position + (p - m_last);
		m_last = p;
	}
}
