using UnityEngine;

// A character that can be clicked: pressed and released over its renderer, grown by m_margin pixels.
public class ClickableAnimation : MonoBehaviour
{
	public int m_margin = 10;

	bool m_touched;

	public bool IsGettingTouch()
	{
		m_touched = UI.IsMouseOverButton(GetComponent<Renderer>(), m_margin);
		return m_touched;
	}

	public bool IsClicked()
	{
		bool clicked = m_touched && Input.GetMouseButtonUp(0) && UI.IsMouseOverButton(GetComponent<Renderer>(), m_margin);
		m_touched = false;
		return clicked;
	}
}
