using UnityEngine;

// Pulses its object's scale while enabled.
public class SineScaleCandy : MonoBehaviour
{
	Vector3 m_scale;

	void Start()
	{
		m_scale = transform.localScale;
	}

	void Update()
	{
		transform.localScale = m_scale * (1 + 0.05f * Mathf.Sin(2 * Mathf.PI * Time.time));
	}
}
