using UnityEngine;

// A line of text in a bitmap font: one quad a character.
public class BitmapText : MonoBehaviour
{
	public string text = "";
	public float m_advance = 0.04f;

	string m_builtText;

	void Start()
	{
		RebuildText(true);
	}

	// Rebuilds the text's mesh when the text changed, or when forced.
	public void RebuildText(bool force)
	{
		if (text == m_builtText && !force)
		{
			return;
		}
		m_builtText = text;
		Vector3[] vertices = new Vector3[text.Length * 4];
		float half = m_advance * 0.5f;
		for (int i = 0; i < text.Length; ++i)
		{
			float x = (i - text.Length * 0.5f) * m_advance;
			vertices[4 * i] = new Vector3(x, -half, 0);
			vertices[4 * i + 1] = new Vector3(x + m_advance, -half, 0);
			vertices[4 * i + 2] = new Vector3(x + m_advance, half, 0);
			vertices[4 * i + 3] = new Vector3(x, half, 0);
		}
		GetComponent<MeshFilter>().mesh.vertices = vertices;
	}
}
