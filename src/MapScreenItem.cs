/*
 * Places the object once on Start at m_reference, scaled by 1000 over the longer screen side and
 * by the UI scale, keeping its z. Width and height are swapped in landscape so the ratio is always
 * long over short.
 */
using UnityEngine;

public class MapScreenItem : MonoBehaviour
{
	public bool m_mirrorX;
	
	public Vector2 m_reference;
	public Vector2 m_3_2;
	public Vector2 m_4_3;
	public Vector2 m_16_9;
	
	public Vector2 m_16_10;

	private void Start()
	{
		int cachedWidth = Screen.width;
		int cachedHeight = Screen.height;
		
		if (cachedWidth > cachedHeight )
		{
			cachedWidth = Screen.height;
			cachedHeight = Screen.width;	
		}

		float yScreenRatio = cachedHeight * 1.0f / (cachedWidth * 1.0f);

		Vector2 resizeTemp = m_3_2;	

		if (yScreenRatio < 1.5f)
		{
			resizeTemp = m_4_3;	
		}
		else if (yScreenRatio > 1.5f)
		{
			resizeTemp = m_16_9;
		}
		else
		{
			resizeTemp = m_3_2;	
		}

		// For example, a reference x of 100 on a 1920-wide screen at UI scale 1 gives about 52.08.
		resizeTemp.x = (m_reference.x * 1000.0f / Mathf.Max(Screen.width, Screen.height)) * UI.GetUIScale() ;
		resizeTemp.y = (m_reference.y * 1000.0f / Mathf.Max(Screen.width, Screen.height)) * UI.GetUIScale() ;
		
		transform.localPosition = new Vector3(resizeTemp.x, resizeTemp.y, transform.localPosition.z);
	}
}
