using UnityEngine;

// Plays the sound effects, by name, on its channels.
public class FXSoundManager : MonoBehaviour
{
	public static FXSoundManager Instance;

	public AudioClip[] m_sounds;
	public AudioSource[] m_channels;

	void Awake()
	{
		Instance = this;
	}

	public void PlaySound(string name, float delay, int channel)
	{
		foreach (AudioClip clip in m_sounds)
		{
			if (clip.name == name)
			{
				m_channels[channel].clip = clip;
				m_channels[channel].PlayDelayed(delay);
			}
		}
	}
}
