/*
 * Serializable set of animation assets and a frame rate for one detective character.
 */
using UnityEngine;

[System.Serializable]
public class DetectiveAnimations
{
	public DetectiveCharacter m_character;
	public Object m_baseAnimation;
	public Object[] m_randomAnimations;
	public Object m_idleanimation;

	public int m_fps = 30;
}
