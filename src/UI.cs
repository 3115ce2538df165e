using UnityEngine;

public static class UI
{
	// The spring of a released button: from the pressed scale (1 - amplitude) back to 1.
	public const float bounceBack_frequency = 20.0f;
	public const float bounceBack_amplitude = 0.2f;
	public const float bounceBack_lambda = 0.4f;

	// The screen's shorter side over the 640 pixels the UI is drawn for.
	public static float GetUIScale()
	{
		return Mathf.Min(Screen.width, Screen.height) / 640.0f;
	}

	// The mouse is inside the button's screen rectangle, grown by margin pixels (and moved by offsetX), and the button is active.
	public static bool IsMouseOverButton(Renderer button, int margin = 0, int offsetX = 0)
	{
		Vector3 min = Camera.main.WorldToScreenPoint(button.bounds.min);
		Vector3 max = Camera.main.WorldToScreenPoint(button.bounds.max);
		Vector3 mouse = Input.mousePosition;
		return button.gameObject.activeInHierarchy
			&& mouse.x >= min.x + offsetX - margin && mouse.x <= max.x + offsetX + margin
			&& mouse.y >= min.y - margin && mouse.y <= max.y + margin;
	}

	public static void SetVertexAlpha(Transform t, float alpha)
	{
		MeshFilter filter = t.GetComponent<MeshFilter>();
		if (filter != null && filter.mesh != null)
		{
			Color[] colors = new Color[filter.mesh.vertices.Length];
			for (int i = 0; i < colors.Length; ++i)
			{
				colors[i] = new Color(1, 1, 1, alpha);
			}
			filter.mesh.colors = colors;
		}
	}

	public static void ChildrenSetVertexAlpha(Transform t, float alpha)
	{
		SetVertexAlpha(t, alpha);
		for (int i = 0; i < t.childCount; ++i)
		{
			ChildrenSetVertexAlpha(t.GetChild(i), alpha);
		}
	}

	// Scales the mesh vertices of t and of all below it.
	public static void VertexScale(Transform t, float x, float y, float z)
	{
		MeshFilter filter = t.GetComponent<MeshFilter>();
		if (filter != null && filter.mesh != null)
		{
			Vector3[] vertices = filter.mesh.vertices;
			for (int i = 0; i < vertices.Length; ++i)
			{
				vertices[i] = Vector3.Scale(vertices[i], new Vector3(x, y, z));
			}
			filter.mesh.vertices = vertices;
		}
		for (int i = 0; i < t.childCount; ++i)
		{
			VertexScale(t.GetChild(i), x, y, z);
		}
	}
}
