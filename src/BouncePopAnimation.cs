using UnityEngine;

// Pops its object in: from nothing to its scale, overshooting, from startTime (delay seconds from now when not set).
public class BouncePopAnimation : MonoBehaviour
{
	const float DURATION = 0.5f;

	public float delay;
	public float startTime;

	Vector3 m_scale;
	bool m_playing;

	public void StartAnimation()
	{
		if (!m_playing)
		{
			m_scale = transform.localScale;
		}
		if (startTime < Time.time)
		{
			startTime = Time.time + delay;
		}
		m_playing = true;
		transform.localScale = Vector3.zero;
	}

	void Update()
	{
		if (!m_playing || Time.time < startTime)
		{
			return;
		}
		float t = Time.time - startTime;
		float s = 1 - Mathf.Cos(UI.bounceBack_frequency * t) * Mathf.Exp(-t * 6);
		if (t > DURATION)
		{
			s = 1;
			m_playing = false;
		}
		transform.localScale = m_scale * s;
	}
}
