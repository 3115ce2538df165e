/*
 * Holds a vertical map position for each screen aspect ratio and device family; the three
 * device-family fields default to half.
 */
using UnityEngine;

[System.Serializable]
public class MapOrientationValues
{
	public float m_3_2_YPosition;
	public float m_4_3_YPosition;
	public float m_16_10_YPosition;
	public float m_16_9_YPosition;
	public float m_15_9_YPosition;
	public float m_iPhoneYPosition = .50f;
	public float m_iPadYPosition = .50f;
	public float m_iPhone5YPosition = .50f;
}
