/*
 * Holds the map screen's mode, and only in Default turns a press begun over either arrow into a
 * map move on release; the mode changes only through SetState.
 */
using UnityEngine;

// The map screen's state and its next / previous map buttons.
public class MapButtons : MonoBehaviour
{
	public enum GameState
	{
		Default,
		PreGame2,
		MapBlocker,
	}

	public static int lastPlayedMapIndex = -1;

	public Renderer default_Next;
	public Renderer default_Prev;
	public BitmapText default_nextText;
	public BitmapText default_prevText;
	public bool nextOn;
	public bool prevOn;
	public bool isButtonDown;

	GameState state;

	public GameState GetState()
	{
		return state;
	}

	public void SetState(GameState newState)
	{
		state = newState;
		Debug.Log("MapButtons::SetState " + newState);
	}

	void Update()
	{
		if (state != GameState.Default)
		{
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			// A press begun off both arrows leaves isButtonDown false, so its release does
			// nothing.
			isButtonDown = UI.IsMouseOverButton(default_Next) || UI.IsMouseOverButton(default_Prev);
		}
		if (Input.GetMouseButtonUp(0) && isButtonDown)
		{
			isButtonDown = false;
			// The release must land on an enabled arrow, and the press may have begun over the
			// other one.
			if (nextOn && UI.IsMouseOverButton(default_Next))
			{
				MapManager.Instance.DragForward();
			}
			else if (prevOn && UI.IsMouseOverButton(default_Prev))
			{
				MapManager.Instance.DragBackward();
			}
		}
	}
}
