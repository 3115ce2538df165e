/*
 * Unity component that builds and runs one page of a level-select map. While m_setup is false and
 * the map is not being dragged, Update creates one level button per level file on the background's
 * meshes, picks each button's prefab from m_unlockedLevel, and places the figures shared through
 * MapManager (m_snoopy, m_woodstock, m_spike) at the player's latest level. After setup, one pass
 * positions those figures for the current map. Every frame it freezes the path and background
 * animations, then handles taps on buttons and on m_snoopy. ResetMap hands the shared figures back
 * and clears the flags so Update rebuilds; SetAlpha fades the page through vertex colors.
 */
using UnityEngine;

public class MapItem : ManagedItem
{
	public int m_maxLevels = 15;
	public int m_mapID = -1;
	public MapButtons mapButtons;
	/// <summary>
	/// Added to the local index to get the global level number: with offset 15, i = 0 gives
	/// trueLevelIndex 16, label "16" and stars read from index 15.
	/// </summary>
	public int levelIndexOffset = 0;

	public AnimationManager m_background;
	Transform trBackground;
	
	public AnimationManager m_path;
	Transform trPath;
	
	/// <summary>
	/// Set by EnableCharacter; read by the post-setup pass in Update and by ShowPath, so a change
	/// only shows at one of those points.
	/// </summary>
	bool m_showCharacter = true;

	public Object[] m_levelFiles;
	public int m_unlockedLevel;

	public AnimationManager m_character;
	Transform trCharacter;

	/// <summary>
	/// True once buttons are built; ResetMap clears it only when this map is not the current one,
	/// which makes Update rebuild.
	/// </summary>
	public bool m_setup = false;
	/// <summary>
	/// Guards the one-shot positioning pass in Update that runs after setup; ResetMap clears it.
	/// </summary>
	public bool m_charSetup = false;

	float m_scale = 1;
	
	int m_elapsedFrames;

	public System.Collections.Generic.List<SelectLevel> m_buttons = new System.Collections.Generic.List<SelectLevel>();

	public GameObject m_sidekickPos;

	float characterScale  = 0.7f;
	public float m_sidekickScale = 0.85f;
	
	bool hasSnoopy;
	public ClickableAnimation m_snoopyButton;
	public SelectLevel m_lastButton;

	float uiScale = 1;

	/// <summary>
	/// Scale computed for m_snoopy before the level-1 override to 1; it sets the woodstock side
	/// offset.
	/// </summary>
	float lastSnoopyScale = 1;
	/// <summary>
	/// Margin of the figure's ClickableAnimation before Update scales it; ResetMap restores it.
	/// </summary>
	int snoopyMargin;

	public bool m_fbIconsPlaced;

	/// <summary>
	/// SetAlpha does nothing until Update has gathered meshFilters and set this.
	/// </summary>
	bool foundAllMeshes;
	MeshFilter[] meshFilters;
	public MeshFilter[] meshFilters2;

	float lastAlpha = 1;

	bool forceSnoopy;
	/// <summary>
	/// Static, so every MapItem shares it: once one map has applied the woodstock offset in the
	/// post-setup pass, the others skip that step.
	/// </summary>
	static bool woodstockOffset = false;

	// Use this for initialization
	void Start () 
	{
		uiScale = UI.GetUIScale();
		if (mapButtons == null && MapManager.Instance != null)
		{
			mapButtons = MapManager.Instance.mapButtons;
		}
	}

	/// <summary>
	/// Shows the path animation on its first call and jumps it to frame 4 * (min(unlocked, level
	/// count) - 1). For example, 3 unlocked of 15 gives frame 8, and 20 unlocked of 15 gives 56.
	/// Level 0 or 1 gives frame 0.
	/// </summary>
	public void SetPath()
	{
		if (m_path != null && !m_path.gameObject.activeSelf)
		{
			int frame = 0;
			
			if (m_unlockedLevel > 1)
			{
				frame = 4 * (Mathf.Min(m_unlockedLevel, m_levelFiles.Length) - 1);
			}
			
			m_path.gameObject.SetActive(true);
			m_path.Play();
			m_path.SetFrame(frame);
		}
		if (m_background != null)
		{
			m_background.SetFrame(-1);
		}
	}

	public void ClearPath()
	{
	}

	/// <summary>
	/// Detaches the shared figures from this map and hides them, with scale 1 and the original tap
	/// margin, then clears the figure state and m_charSetup. With resetButtons it destroys the
	/// buttons, so the next build creates them again.
	/// </summary>
	public void ResetMap(bool resetButtons = false)
	{
		if (hasSnoopy || m_snoopyButton != null)
		{
			RandomAnim r = MapManager.Instance.m_snoopy.gameObject.GetComponent<RandomAnim>();
			float scale = 1;
			MapManager.Instance.m_snoopy.SetScale(scale, true);
			if (MapManager.Instance.m_woodstock != null)
			{
				MapManager.Instance.m_woodstock.SetScale(scale, true);
			}
			if (m_snoopyButton != null)
			{
				m_snoopyButton.m_margin = snoopyMargin;
			}
			
			if (r != null)
			{
				r.Reset();
			}
			else
			{
				Debug.Log("No random anim!");
			}
			
			// Moves m_snoopy back under MapManager so it stops following this map's mesh
			// transform.
			MapManager.Instance.m_snoopy.transform.parent = MapManager.Instance.transform;
			MapManager.Instance.m_snoopy.gameObject.SetActive(false);
			
			if (MapManager.Instance.m_spike != null && m_sidekickPos != null)
			{
				MapManager.Instance.m_spike.transform.parent = m_sidekickPos.transform;
				MapManager.Instance.m_spike.gameObject.SetActive(false);
			}

			// m_woodstock goes back under m_snoopy only when the player holds the woodstock item.
			if (PlayerProfile.itemWoodstock > 0 && MapManager.Instance.m_woodstock != null)
			{
				MapManager.Instance.m_woodstock.transform.parent = MapManager.Instance.m_snoopy.transform;
				MapManager.Instance.m_woodstock.gameObject.SetActive(false);
			}
		}
		
		hasSnoopy = false;
		m_snoopyButton = null;
		m_lastButton = null;
		m_charSetup = false;

		if (resetButtons)
		{
			foreach (SelectLevel level in m_buttons)
			{
				Destroy(level.gameObject);
			}
			
			m_buttons.Clear();
		}

		if (m_mapID != MapManager.Instance.m_currentMap)
		{
			m_setup = false;
		}
	}

	// Update is called once per frame
	void Update () 
	{
		
		// One-shot pass after setup, deferred while dragging. For the current map it applies
		// m_showCharacter, snaps m_spike onto its sidekick anchor and offsets m_woodstock.
		if (m_setup && !m_charSetup && !MapManager.Instance.m_dragging)
		{
			if (MapManager.Instance.m_currentMap == m_mapID && m_character != null)
			{
				Vector3 pos = m_character.gameObject.transform.position;
				m_character.transform.position = pos;
				m_character.gameObject.SetActive(m_showCharacter);
			}
			
			if (MapManager.Instance.m_currentMap == m_mapID && MapManager.Instance.m_snoopy != null)
			{
				Vector3 pos = MapManager.Instance.m_snoopy.gameObject.transform.position;
				MapManager.Instance.m_snoopy.gameObject.transform.position = pos;
			}
			
			if (MapManager.Instance.m_currentMap == m_mapID && MapManager.Instance.m_spike != null && m_sidekickPos != null)
			{
				MapManager.Instance.m_spike.transform.localPosition = Vector3.zero;
			}

			// Places m_woodstock 0.13 * lastSnoopyScale beside m_snoopy, to the left when
			// mirrored. A scale of 0.8 gives 0.104 world units.
			if (MapManager.Instance.m_currentMap == m_mapID && MapManager.Instance.m_woodstock != null && !woodstockOffset)
			{
				woodstockOffset = true;
				Vector3 pos = MapManager.Instance.m_snoopy.gameObject.transform.position;

				if (MapManager.Instance.m_snoopy.mirrorX)
				{
					pos.x -= 0.13f * lastSnoopyScale;
				}
				else
				{
					pos.x += 0.13f * lastSnoopyScale;
				}
				MapManager.Instance.m_woodstock.gameObject.transform.position = pos;
			}

			m_charSetup = true;
		}
		
		// Runs on every frame while setup is unfinished, so each step below must tolerate
		// repeating.
		if (!m_setup && !MapManager.Instance.m_dragging) 
		{
			if (trBackground == null && m_background != null)
			{
				trBackground = m_background.transform;
			}
			if (trPath == null && m_path != null)
			{
				trPath = m_path.transform;
			}
			if (trCharacter == null && m_character != null)
			{
				trCharacter = m_character.transform;
			}

			// Level i uses meshes[meshes.Length - i - 1], reading from the end of the array. With
			// 20 meshes and 15 levels, level 0 uses mesh 19 and level 14 uses mesh 5, so there
			// must be at least as many meshes as level files.
			GameObject[] meshes = m_background.GetMeshes();

			// Buttons are only created while the list is empty, so repeated passes do not
			// duplicate them.
			if (m_buttons.Count == 0 && m_background != null && m_background.GetMeshes() != null && meshes.Length > 0)
			{
				float buttonScale = 1;
				int firstTextOffset = 0;

				// While blocker progress is set, m_unlockedLevel goes up once, on the first
				// iteration only. For example, 5 becomes 6, so index 5 is treated as the current
				// level but gets the ahead prefab.
				int oldUnlockedLevel = m_unlockedLevel;

				for (int i = 0; i < m_levelFiles.Length; ++i)
				{
					int dex = meshes.Length - i - 1;
					if (meshes[dex] != null)
					{
						// Mesh object names must contain a colon; the trimmed text after it is
						// looked up as the packed image name. A name without a colon throws
						// IndexOutOfRangeException.
						string atlasName = meshes[dex].gameObject.name.Split(':')[1].Trim();
						int imageIndex = m_background.GetPackedImageInstance().GetIndexForImageName(atlasName);
						
						Vector3 pos = new Vector3(meshes[dex].renderer.bounds.center.x, meshes[dex].renderer.bounds.center.y, transform.position.z - 0.2f);
						
						// screenScale is the mesh's on-screen pixel width divided by its source
						// image width. A 60-pixel-wide mesh drawn from a 120-pixel image gives
						// 0.5. It scales the label, the UI vertices and m_snoopy.
						Vector3 screenSize = MapManager.Instance.m_mapCamera.WorldToScreenPoint(meshes[dex].renderer.bounds.max) - MapManager.Instance.m_mapCamera.WorldToScreenPoint(meshes[dex].renderer.bounds.min);
						float screenScale = screenSize.x / m_background.GetPackedImageInstance().GetSubImage(imageIndex).w;

						GameObject levelButton = null;

						if (PlayerProfile.blockerProgress > -1 && m_unlockedLevel == oldUnlockedLevel)
						{
							m_unlockedLevel++;
						}

						// With unlocked 3, indices 0 and 1 get the finished prefab, index 2 the
						// unlocked prefab (or the ahead prefab under a blocker), and index 3 and
						// up the ahead prefab.
						if (i >= m_unlockedLevel)
						{
							levelButton = Instantiate(MapManager.Instance.m_aheadLevelPrefab, pos, MapManager.Instance.m_aheadLevelPrefab.transform.rotation) as GameObject;
						}
						else if (i < m_unlockedLevel - 1)
						{
							levelButton = Instantiate(MapManager.Instance.m_finishedLevelPrefab, pos, MapManager.Instance.m_finishedLevelPrefab.transform.rotation) as GameObject;
						}
						else
						{
							if (PlayerProfile.blockerProgress == -1)
							{
								levelButton = Instantiate(MapManager.Instance.m_unlockedLevelPrefab, pos, MapManager.Instance.m_unlockedLevelPrefab.transform.rotation) as GameObject;
							}
							else
							{
								levelButton = Instantiate(MapManager.Instance.m_aheadLevelPrefab, pos, MapManager.Instance.m_aheadLevelPrefab.transform.rotation) as GameObject;
							}

						}
						
						Vector3 buttonSize = Vector3.one;
						if (levelButton.renderer != null)
						{
							buttonSize =  MapManager.Instance.m_mapCamera.WorldToScreenPoint(levelButton.renderer.bounds.max) - MapManager.Instance.m_mapCamera.WorldToScreenPoint(levelButton.renderer.bounds.min);
						}
						
						// The first button's half width becomes the reference, and each button's
						// touch offset is that value minus its own half width, so the first
						// button's offset is 0.
						if (i == 0)
						{
							buttonScale = screenScale;
							firstTextOffset = (int)(buttonSize.x * 0.5f);
						}
						
						SelectLevel level = levelButton.GetComponent<SelectLevel>();
						if (level != null)
						{
							level.level = i + 1;
						
							level.trueLevelIndex = i + 1 + levelIndexOffset;
							// Levels below MIN_LEVEL are hidden but still kept in m_buttons.
							if (level.trueLevelIndex < PlayerProfile.MIN_LEVEL)
							{
								level.gameObject.SetActive(false);
							}
							level.active = true;
							level.levelName = m_levelFiles[i].name;

							if (i == m_unlockedLevel - 1)
							{
								level.lastLevel = true;
								MapManager.Instance.m_lastLevel = level;
							}

							level.screenScale = screenScale;

							int levelDex = levelIndexOffset + i;

							int stars = PlayerProfile.GetStars(levelDex);
							
							level.SetStars(stars);
							
							level.SetText((levelIndexOffset + i + 1).ToString());
							level.SetTextScale(screenScale / uiScale);

							level.SetUIVertexScale(screenScale / uiScale);

							level.SetTouchOffset(firstTextOffset - (int)(buttonSize.x * 0.5f));
							
							m_buttons.Add(level);
						}

						// Parenting to the mesh makes the button move and scale with the map.
						levelButton.transform.parent = meshes[dex].transform;

						// Runs on every iteration, but SetPath only starts the path the first
						// time, because it checks activeSelf.
						SetPath();

						// Global index progress - 1 is the player's latest level, where the shared
						// figures are placed.
						if (i + levelIndexOffset == PlayerProfile.progress - 1 && MapManager.Instance.m_snoopy != null)
						{			
							// When screenScale / uiScale is 0.8, the result is 1 - 0.2 * 0.632 /
							// 0.52 ≈ 0.757; a ratio of 1 gives 1.
							float snoopyScale = 1 - (1 - screenScale / uiScale) * 0.632f / 0.52f;
							lastSnoopyScale = snoopyScale;
							if (m_unlockedLevel == 1)
							{
								snoopyScale = 1;
							}

							MapManager.Instance.m_snoopy.SetScale(snoopyScale, true);

							if ( MapManager.Instance.m_woodstock != null)
							{
								MapManager.Instance.m_woodstock.SetScale(snoopyScale, true);
							}

							MapManager.Instance.m_snoopy.gameObject.transform.position = new Vector3(levelButton.transform.position.x, levelButton.transform.position.y, levelButton.transform.position.z - 0.25f);
							MapManager.Instance.m_snoopy.gameObject.transform.parent = meshes[dex].transform;
							
							// At the first or last level, odd map IDs mirror. Elsewhere it mirrors
							// when this mesh's center lies right of meshes[dex - 1], which holds
							// level i + 1. The last-level branch keeps dex - 1 from reaching -1
							// when the mesh and level counts are equal.
							if (i == m_levelFiles.Length - 1 || i == 0)
							{
								if (m_mapID % 2 == 1)
								{
									MapManager.Instance.m_snoopy.mirrorX = true;
								}
								else
								{
									MapManager.Instance.m_snoopy.mirrorX = false;
								}
							}
							else
							{
								if (meshes[dex].renderer.bounds.center.x > meshes[dex - 1].renderer.bounds.center.x)
								{
									MapManager.Instance.m_snoopy.mirrorX = true;
								}
								else
								{
									MapManager.Instance.m_snoopy.mirrorX = false;
								}
							}

							if (MapManager.Instance.m_woodstock != null)
							{
								MapManager.Instance.m_woodstock.mirrorX = MapManager.Instance.m_snoopy.mirrorX;
							}

							MapManager.Instance.m_snoopy.UpdateFrame();
							
							MapManager.Instance.m_snoopy.gameObject.SetActive(true);
							MapManager.Instance.m_snoopy.transform.parent = meshes[dex].transform;
							Vector3 pos2 = MapManager.Instance.m_snoopy.gameObject.transform.position;
							MapManager.Instance.m_snoopy.gameObject.transform.position = pos2;
							hasSnoopy = true;
							m_snoopyButton = MapManager.Instance.m_snoopy.gameObject.GetComponent<ClickableAnimation>();
							
							// The tap margin shrinks with the figure, so 40 at scale 0.75 becomes
							// 30; the original is kept for ResetMap.
							if (m_snoopyButton != null)
							{
								snoopyMargin = m_snoopyButton.m_margin;
								m_snoopyButton.m_margin = (int)(m_snoopyButton.m_margin * snoopyScale);
							}
							
							// Tapping m_snoopy launches this level.
							m_lastButton = level;

							if (MapManager.Instance.m_spike != null && m_sidekickPos != null)
							{
								MapManager.Instance.m_spike.SetScale(m_sidekickScale, true);
								MapManager.Instance.m_spike.transform.parent = m_sidekickPos.transform;
								MapManager.Instance.m_spike.transform.localPosition = Vector3.zero;

								// A negative x scale on the sidekick anchor means it is mirrored,
								// so m_spike is flipped to match.
								if (m_sidekickPos.transform.localScale.x < 0)
								{
									MapManager.Instance.m_spike.mirrorX = true;
								}
								else
								{
									MapManager.Instance.m_spike.mirrorX = false;
								}
								MapManager.Instance.m_spike.UpdateFrame();
							}

							if (MapManager.Instance.m_snoopy.mirrorX)
							{
								pos2.x -= 0.13f * lastSnoopyScale;
							}
							else
							{
								pos2.x += 0.13f * lastSnoopyScale;
							}
							
							if (MapManager.Instance.m_woodstock != null)
							{
								MapManager.Instance.m_woodstock.gameObject.transform.position = pos2;
								MapManager.Instance.m_woodstock.gameObject.transform.parent = MapManager.Instance.m_snoopy.transform;

								if (PlayerProfile.itemWoodstock > 0)
								{
									MapManager.Instance.m_woodstock.gameObject.SetActive(true);
									MapManager.Instance.m_woodstock.vertexScale = snoopyScale;
									MapManager.Instance.m_woodstock.SetScale(1.0f, false);
								}
							}
						}
						
						// The final value comes from the last iteration, so a null mesh for the
						// last level leaves setup unfinished.
						m_setup = true;
					}
					else
					{
						m_setup = false;
					}
				}
			}

			if (m_character != null)
			{
				m_character.SetScale(characterScale, true);
				
				if (meshes != null && meshes.Length > 0)
				{
					// meshes.Length - m_levelFiles.Length is the mesh of the last level, and the
					// character is pinned 0.01 above its vertical center.
					int charIndex = meshes.Length - m_levelFiles.Length;
					
					if (meshes[charIndex] != null)
					{
						string atlasName = meshes[charIndex].gameObject.name.Split(':')[1].Trim();
						int imageIndex = m_background.GetPackedImageInstance().GetIndexForImageName(atlasName);
						
						m_character.transform.position = new Vector3(m_character.transform.position.x, meshes[charIndex].renderer.bounds.center.y + 0.01f, m_character.transform.position.z);
						m_character.transform.parent = meshes[charIndex].transform;
						
						// With no unlocked level, setup ends here as well.
						if (m_unlockedLevel == 0)
						{
							m_setup = true;	
						}
					}
				}

				if (MapManager.Instance.m_currentMap == m_mapID)
				{
					Vector3 pos = m_character.gameObject.transform.position;
					m_character.gameObject.transform.position = pos;
				}
			}

			// Gathering the child mesh filters is what lets SetAlpha start working.
			meshFilters = gameObject.GetComponentsInChildren<MeshFilter>();
			foundAllMeshes = true;
			WakeUpMeshes();
		}

		FreezePath();

		// Taps are only handled in the Default state.
		if (mapButtons != null && mapButtons.GetState() != MapButtons.GameState.Default)
		{
			return;
		}

		if (m_mapID == MapManager.Instance.m_currentMap && !MapManager.Instance.m_autoDragging)
		{
			bool levelClicked = false;


			// On press, the active touched button with the smallest touch distance is selected and
			// all others are cleared; if none is touched, the selection stays as it was.
			if (Input.GetMouseButtonDown(0))
			{
				int closest = -1;
				float closestDist = 99999;
				for (int i = 0; i < m_buttons.Count; ++i)
				{
						if (m_buttons[i].IsGettingTouch() && m_buttons[i].gameObject.activeInHierarchy)
						{
							float dist = m_buttons[i].GetTouchDistance();
							if (dist < closestDist)
							{
								closestDist = dist;
								closest = i;
							}
						}
				}

				if (closest >= 0)
				{
					for (int i = 0; i < m_buttons.Count; ++i)
					{
						if (i == closest)
						{
							m_buttons[i].ToggleSelect(true);
						}
						else
						{
							m_buttons[i].ToggleSelect(false);
						}
					}
				}
			}

			// On release, a clicked button whose trueLevelIndex is blockerLevel + 1 and within
			// progress opens the blocker state instead of launching. Every button is deselected
			// afterwards.
			if (Input.GetMouseButtonUp(0))
			{
				for (int i = 0; i < m_buttons.Count; ++i)
				{
						if (m_buttons[i].IsClicked())
						{
							if (m_buttons[i].trueLevelIndex == PlayerProfile.blockerLevel + 1 && m_buttons[i].trueLevelIndex <= PlayerProfile.progress)
							{
								if (mapButtons != null)
								{
									mapButtons.SetState(MapButtons.GameState.MapBlocker);
								}
							}
							else
							{
								m_buttons[i].LaunchLevel();
								if (mapButtons != null)
								{
									mapButtons.SetState(MapButtons.GameState.PreGame2);
								}
								levelClicked = true;
							}
						}
						m_buttons[i].ToggleSelect(false);
				}

				
			}

			if (m_snoopyButton != null)
			{
				if (Input.GetMouseButtonDown(0))
				{
					// The return value is discarded here.
					m_snoopyButton.IsGettingTouch();
				}
				
				// A release that already launched a level button does not also launch
				// m_lastButton.
				if (Input.GetMouseButtonUp(0) && m_snoopyButton.IsClicked() && !levelClicked)
				{
					Debug.Log("SNOOPY CLICKED");
					if (m_lastButton != null)
					{
						m_lastButton.LaunchLevel();
						if (mapButtons != null)
						{
							mapButtons.SetState(MapButtons.GameState.PreGame2);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Call this after children change, so that SetAlphaFast reaches the new meshes.
	/// </summary>
	public void RefindMeshes()
	{
		meshFilters = gameObject.GetComponentsInChildren<MeshFilter>();
	}

	/// <summary>
	/// Reading MeshFilter.mesh gives each filter its own mesh instance, so the color writes in
	/// SetAlphaFast do not alter shared mesh assets.
	/// </summary>
	void WakeUpMeshes()
	{
		for (int i = 0; i < meshFilters.Length; ++i)
		{
			meshFilters[i].mesh.MarkDynamic();
		}
		
		for (int i = 0; i < meshFilters2.Length; ++i)
		{
			meshFilters2[i].mesh.MarkDynamic();
		}
	}

	/// <summary>
	/// Called every frame. It holds the path on the same frame SetPath computes and pins the
	/// background to frame 0, restarting the background only when it is not already paused.
	/// </summary>
	public void FreezePath()
	{
		if (m_path != null && !m_path.isPaused)
		{
			int frame = 0;
			
			if (m_unlockedLevel > 1)
			{
				frame = 4 * (Mathf.Min(m_unlockedLevel, m_levelFiles.Length) - 1);
			}

			m_path.Play();
			m_path.FreezeAtFrame(frame);
		}

		m_background.SetFrame(0);
		
		if (!m_background.isPaused)
		{
			m_background.Stop();
			m_background.Play();
			m_background.FreezeAtFrame(0);
		}
	}

	/// <summary>
	/// Only x and y scale change; z is kept.
	/// </summary>
	public void SetScale(float scale)
	{
		transform.localScale = new Vector3(scale, scale, transform.localScale.z);
		m_scale = scale;
	}

	public float GetScale()
	{
		return m_scale;
	}

	/// <summary>
	/// Skips work when the alpha is unchanged or meshes have not been gathered.
	/// </summary>
	public void SetAlpha(float alpha)
	{
		if (foundAllMeshes && alpha != lastAlpha)
		{
			SetAlphaFast(alpha);
		}
	}

	public void SetAlphaFast(float alpha)
	{
		lastAlpha = alpha;
		// Four colors only match four-vertex meshes; Unity does not accept a colors array whose
		// length differs from the vertex count.
		Color[] colors = new Color[4];
		colors[0] = new Color(1, 1, 1, alpha);
		colors[1] = new Color(1, 1, 1, alpha);
		colors[2] = new Color(1, 1, 1, alpha);
		colors[3] = new Color(1, 1, 1, alpha);

		if (meshFilters != null)
		{
			for (int i = 0; i < meshFilters.Length; ++i)
			{
				if (meshFilters[i] != null && meshFilters[i].mesh != null)
				{
					meshFilters[i].mesh.colors = colors;
				}
			}
		}
		
		if (meshFilters2 != null)
		{
			for (int i = 0; i < meshFilters2.Length; ++i)
			{
				if (meshFilters2[i] != null && meshFilters2[i].mesh != null)
				{
					meshFilters2[i].mesh.colors = colors;
				}
			}
		}
	}

	void SetAlphaOld(float alpha)
	{
		if (trBackground != null)
		{
			UI.ChildrenSetVertexAlpha(trBackground, alpha);
		}
		
		if (trPath != null)
		{
			UI.ChildrenSetVertexAlpha(trPath, alpha);
		}

		foreach (SelectLevel level in m_buttons)
		{
			level.SetAlpha(alpha);
		}
		
		if (trCharacter != null)
		{
			m_character.SetAlpha(alpha);
		}
	}
	
	/// <summary>
	/// True as soon as any button reports a touch; the remaining buttons are not asked.
	/// </summary>
	public bool IsGettingTouch()
	{
		foreach (SelectLevel level in m_buttons)
		{
			if (level.IsGettingTouch())
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Passing false does nothing, so the background keeps playing.
	/// </summary>
	public void SetCurrent(bool current)
	{
		if (current)
		{
			m_background.Play();
		}
	}

	/// <summary>
	/// Deselects and shows or hides every button. m_snoopy changes only while this map holds it,
	/// and the character shows only when m_showCharacter is also true.
	/// </summary>
	public void ShowPath(bool show)
	{
		foreach (SelectLevel level in m_buttons)
		{
			level.ToggleSelect(false);
			level.gameObject.SetActive(show);
		}

		if (hasSnoopy)
		{
			MapManager.Instance.m_snoopy.gameObject.SetActive(show);
		}

		if (m_character != null)
		{
			m_character.gameObject.SetActive(show && m_showCharacter);
		}
	}

	/// <summary>
	/// Does not change the character's active state right away; the new value applies at the next
	/// ShowPath or post-setup pass.
	/// </summary>
	public void EnableCharacter(bool enabled)
	{
		m_showCharacter = enabled;

		Debug.Log("########## ENABLE CHARACTER");
	}

}
