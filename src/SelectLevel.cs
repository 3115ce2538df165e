using UnityEngine;

// A level button on the map: its number, its stars and the faces of the friends who stand there.
public class SelectLevel : MonoBehaviour
{
	public int level;
	public int trueLevelIndex;
	public bool active;
	public string levelName;
	public bool lastLevel;
	public float screenScale = 1;
	public string facebookID = string.Empty;
	public Object faces;

	public BitmapText m_text;
	public GameObject[] m_stars;

	int m_touchOffset;
	bool m_selected;
	GameObject m_faceIcon;
	Vector3 m_placedScale;
	bool m_isPlaced;

	public void SetStars(int stars)
	{
		for (int i = 0; i < m_stars.Length; ++i)
		{
			m_stars[i].SetActive(i < stars);
		}
	}

	public void SetText(string t)
	{
		m_text.text = t;
		m_text.RebuildText(false);
	}

	public void SetTextScale(float s)
	{
		m_text.transform.localScale = new Vector3(s, s, 1);
	}

	// Scales the button's meshes; the text keeps its own scale.
	public void SetUIVertexScale(float s)
	{
		UI.VertexScale(transform, s, s, 1);
		m_text.RebuildText(true);
	}

	public void SetTouchOffset(int offset)
	{
		m_touchOffset = offset;
	}

	public bool IsGettingTouch()
	{
		return active && trueLevelIndex <= PlayerProfile.progress && UI.IsMouseOverButton(GetComponent<Renderer>(), 0, m_touchOffset);
	}

	// Pixels from the mouse to the button's centre.
	public float GetTouchDistance()
	{
		Vector3 centre = Camera.main.WorldToScreenPoint(GetComponent<Renderer>().bounds.center);
		Vector3 mouse = Input.mousePosition;
		return new Vector3(mouse.x - centre.x, mouse.y - centre.y, 0).magnitude;
	}

	// Pressed, the button is 0.9 of the scale it was placed at on the map; released, that scale again.
	public void ToggleSelect(bool select)
	{
		if (!m_isPlaced)
		{
			m_placedScale = transform.localScale;
			m_isPlaced = true;
		}
		m_selected = select;
		transform.localScale = select ? new Vector3(m_placedScale.x * 0.9f, m_placedScale.y * 0.9f, m_placedScale.z) : m_placedScale;
	}

	public bool IsClicked()
	{
		return m_selected && Input.GetMouseButtonUp(0) && IsGettingTouch();
	}

	public void LaunchLevel()
	{
		LevelStateMachine.levelIndex = trueLevelIndex;
		LevelStateMachine.levelID = "" + trueLevelIndex;
		LevelStateMachine.levelFileName = levelName;
		MapButtons.lastPlayedMapIndex = (trueLevelIndex - 1) / 15;
		Debug.Log("SelectLevel::LaunchLevel " + trueLevelIndex + " (" + levelName + ")");
	}

	public void SetAlpha(float a)
	{
		UI.ChildrenSetVertexAlpha(transform, a);
	}

	// Shows the face icon of facebookID on the button, or none when it is empty.
	public void SetFaces()
	{
		if (m_faceIcon != null)
		{
			Destroy(m_faceIcon);
		}
		m_faceIcon = null;
		if (!string.IsNullOrEmpty(facebookID))
		{
			m_faceIcon = Instantiate(MapManager.Instance.m_facebookIconPrefab, transform.position, transform.rotation) as GameObject;
			m_faceIcon.name = "face " + facebookID;
			m_faceIcon.transform.parent = transform;
		}
		faces = m_faceIcon;
	}
}
