using UnityEngine;

// Every few seconds, plays one of the random animations for a while, then goes back to the base animation.
public class RandomAnim : MonoBehaviour
{
	public Object m_baseAnimation;
	public Object[] m_randomAnimations;
	public float m_wait = 5.0f;
	public float m_randomDuration = 2.0f;

	float m_nextSwitch;
	bool m_playingRandom;

	void Start()
	{
		m_nextSwitch = Time.time + m_wait;
	}

	void Update()
	{
		if (Time.time < m_nextSwitch || m_randomAnimations.Length == 0)
		{
			return;
		}
		if (m_playingRandom)
		{
			Reset();
			return;
		}
		m_playingRandom = true;
		m_nextSwitch = Time.time + m_randomDuration;
		GetComponent<AnimationManager>().SwitchAnimation(m_randomAnimations[Random.Range(0, m_randomAnimations.Length)].name);
	}

	// Back to the base animation, and the wait starts again.
	public void Reset()
	{
		if (m_playingRandom)
		{
			GetComponent<AnimationManager>().SwitchAnimation(m_baseAnimation.name);
		}
		m_playingRandom = false;
		m_nextSwitch = Time.time + m_wait;
	}
}
