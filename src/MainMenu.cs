/*
 * Main menu controller with a single Default state that turns mouse clicks on five button
 * renderers into actions. Only Play does more than log: it loads the map scene after a short
 * delay. A pressed button stays squashed until release, then springs back to full size through a
 * damped oscillation updated every frame. Clicks are handled only after a brief cooldown that
 * follows each accepted release.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour {

	public enum GameState {
		Default,		
	}

	public bool 			defaultOn;
	public BitmapText 		default_PlayText;
	public BitmapText 		default_SettingsText;
	public BitmapText 		default_HelpText;
	public BitmapText 		default_MoreText;
	public BitmapText 		default_FacebookText;



	public Renderer			default_Play;
	public Renderer			default_Settings;
	public Renderer			default_Help;
	public Renderer			default_More;
	public Renderer			default_Facebook;

	GameState 	state;
	GameState 	prevState;

	int buttonID 		= -1;
	int margin 			= 40;
	float nextClick		=  0f;
	Transform buttonDown;

	Transform bounceBack;
	float startBounceBack	= 0;

	/// <summary>
	/// Loads the player profile only if no earlier scene has done so.
	/// </summary>
	void Awake() {
		if (!PlayerProfile.hasBeenLoaded) {
			PlayerProfile.Load();
		}
	}

	void Start() {
     }
	
	public GameState GetState() {
		return state;
	}
	
	/// <summary>
	/// Disables the old state's view only on an actual change but always enables the new one, so
	/// setting the current state again re-enables it.
	/// </summary>
	public void SetState(GameState newState) {
		if (newState != state) {
			prevState = state;
			switch (prevState) {
			case GameState.Default: EnableDefault(false);break;

			}			
		}
		
		state = newState;
		switch (state) {
		case GameState.Default: EnableDefault(true);break;

		}
	}
	
	void Update() {	
		UpdateBounceBack();
	
		// The cooldown set in CheckMouseUp blocks input handling but not the bounce animation.
		if (Time.time > nextClick) {
			switch (state) {
			case GameState.Default: {UpdateDefault();}; break;

			}
		}
	}
	
#region Default
	void UpdateDefault() {

		if (Input.GetMouseButtonDown(0)) {
			CheckMouseDown(default_Play);
			CheckMouseDown(default_Settings);
			CheckMouseDown(default_Help);
			CheckMouseDown(default_More);
			CheckMouseDown(default_Facebook);
		}
		if (Input.GetMouseButtonUp(0)) {
			if (CheckMouseUp(default_Play)) {
				// Because of the else-if order, one release fires at most one action.
				Invoke("LoadMap", 0.25f);
			} else if (CheckMouseUp(default_Settings)) {
				Debug.Log("Clicked on Settings");
			} else if (CheckMouseUp(default_Help)) {
				Debug.Log("Clicked on Help");
			} else if (CheckMouseUp(default_More)) {
				Debug.Log("Clicked on More");
			} else if (CheckMouseUp(default_Facebook)) {
				Debug.Log("Clicked on Facebook MainMenu");
			}
			ReleaseButton();
		}
	}

	void LoadMap() {
		Application.LoadLevel("map");
	}

	
	void EnableDefault(bool enable) {
		if (enable) {

		} else {

		}
	}

#endregion
		
#region Input
	void CheckMouseDown(Renderer button) {
		if (UI.IsMouseOverButton(button)) {
			SelectButton(button);
		}
	}
	
	bool CheckMouseUp(Renderer button) {
		
		// A release counts only on the same object that was pressed, matched by instance id; an
		// accepted release then blocks input for 0.125 s.
		bool result = UI.IsMouseOverButton(button, margin) && (button.gameObject.GetInstanceID() == buttonID);
		if (result) {
			nextClick = Time.time + 0.125f;
		}
		
		return result;
	}
	
	void SelectButton(Renderer button) {
		if (button.gameObject.activeInHierarchy) {
			buttonID = button.gameObject.GetInstanceID();
			buttonDown = button.transform;
			// Cancels a running bounce on this button so it cannot overwrite the 0.8 squash.
			if (buttonDown == bounceBack) {
				bounceBack = null;
			}
			buttonDown.localScale = new Vector3(0.8f,1,0.8f);
		}
	}
	
	void ReleaseButton() {
		if (buttonDown != null) {
			// Snaps any button that is still bouncing to full scale before the newly released one
			// takes its place.
			if (bounceBack != null) {
				bounceBack.localScale = Vector3.one;
			}
			startBounceBack = Time.time;
			bounceBack = buttonDown;
			buttonDown = null;
		}
	}

	void UpdateBounceBack() {
		if (bounceBack != null) {
			float f = UI.bounceBack_frequency;
			float w = UI.bounceBack_amplitude;
			float l = UI.bounceBack_lambda;
			float t	= (Time.time - startBounceBack);
			// The scale is 1 minus a cosine damped by a Gaussian. At t = 0 it is 1 − w, for
			// example 0.8 when w = 0.2, and it settles toward 1; after 1.25 s it is snapped to
			// exactly 1.
			float s = 1 - (w * Mathf.Cos(f*t) * Mathf.Exp(-Mathf.Pow(t,2) / Mathf.Pow(l,2)));
			bounceBack.localScale = new Vector3(s,s,s);
			if (t > 1.25f) {
				bounceBack.localScale = Vector3.one;
				bounceBack = null;
			}
		}
	}
#endregion
}
