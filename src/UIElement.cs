using UnityEngine;

// A piece of UI anchored to the bottom of the camera's view.
public class UIElement : MonoBehaviour
{
	public int marginY;

	// Puts the element marginY pixels (times the UI scale) above the bottom of the view.
	public void UpdateUI()
	{
		Camera camera = Camera.main;
		float unitsPerPixel = 2 * camera.orthographicSize / Screen.height;
		Vector3 position = transform.position;
		position.y = camera.transform.position.y - camera.orthographicSize + marginY * UI.GetUIScale() * unitsPerPixel;
		transform.position = position;
	}
}
