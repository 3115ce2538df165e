using UnityEngine;

// Shakes its object: a sine offset of amplitude and frequency, for duration seconds after Play.
public class SineTranslate : MonoBehaviour
{
	public float duration;
	public Vector3 amplitude;
	public Vector3 frequency = new Vector3(30, 30, 30);

	float m_startTime = Mathf.Infinity;
	Vector3 m_offset;

	public void Play()
	{
		m_startTime = Time.time;
	}

	void Update()
	{
		float t = Time.time - m_startTime;
		Vector3 offset = Vector3.zero;
		if (t >= 0 && t < duration)
		{
			offset = new Vector3(amplitude.x * Mathf.Sin(frequency.x * t), amplitude.y * Mathf.Sin(frequency.y * t), amplitude.z * Mathf.Sin(frequency.z * t));
		}
		transform.position = transform.position + (offset - m_offset);
		m_offset = offset;
	}
}
