/*
 * Runs a level-select screen built from a vertical stack of map items, each holding 15 levels: one
 * map is current and the next two sit smaller behind it. Init lays the maps out along z, works out
 * each map's level offset and unlocked count from PlayerProfile.progress, and picks a starting
 * map, which SetMap activates. Update turns a vertical mouse drag into m_dragValue. Once that
 * passes m_touchThreshold, DragForward or DragBackward starts an auto-drag, which animates scale,
 * position and alpha until SetMap switches maps. LateUpdate then snaps the layout back through
 * SetDefaultMapScales and refreshes the next and previous buttons.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

public class MapManager : Manager<MapItem>
{
	public Object mapPackedImage;
	public MapButtons mapButtons;
	public Camera m_mapCamera;
	public float m_lastWidth;
	
	public MapOrientationValues m_landscapeValues;
	public MapOrientationValues m_portraitValues;
	public UIElement bkgHills;
	
	/// <summary>
	/// Z spacing between consecutive maps in Init, and the z gap kept between neighbouring maps
	/// while they animate.
	/// </summary>
	public float m_levelDistance = 2.0f;
	
	public bool m_dragging = false;
	public bool m_autoDragging = false;
	public bool m_dragEnabled = true;
	/// <summary>
	/// Signed vertical drag in pixels: negative moves toward the next map, positive toward the
	/// previous one, and zero means at rest.
	/// </summary>
	public float m_dragValue = 0.0f;
	/// <summary>
	/// Drag magnitude at which an auto-drag completes; it also sets the speed, so at
	/// m_autoDragSpeed 1 a full transition takes one second.
	/// </summary>
	public float m_dragThreshold = 100.0f;
	/// <summary>
	/// Replaced in Init by 5% of the longer screen side, e.g. 96 pixels on a 1920x1080 screen.
	/// </summary>
	public float m_touchThreshold = 10.0f;
	public float m_autoDragSpeed = 1.0f;
	
	public Vector3 m_dragOrigin = Vector3.zero;
	
	public float m_nextMapScale = 0.5f;
	public float m_nextNextMapScale = 0.5f;
	public float m_previousMapScale = 0.25f;
	
	/// <summary>
	/// Local-position slots for the current, previous, next and next-next maps; the next and
	/// previous x values are mirrored on odd current maps, so successive maps alternate sides.
	/// </summary>
	public Vector3 m_currentMapPosition = Vector3.zero;
	public Vector3 m_previousMapPosition = Vector3.zero;
	public Vector3 m_nextMapPosition = Vector3.zero;
	public Vector3 m_nextNextMapPosition = Vector3.zero;
	
	public float m_oldDragValue = 0.0f;
	
	/// <summary>
	/// Raised by SetMap and when an auto-drag finishes; LateUpdate consumes it once m_dragValue is
	/// back to zero.
	/// </summary>
	private bool m_resetScales = false;
	
	public int m_currentMap = 0;
	
	public Transform m_levelsRoot = null;
	
	public GameObject m_unlockedLevelPrefab = null;
	public GameObject m_finishedLevelPrefab = null;
	public GameObject m_facebookIconPrefab = null;
	public GameObject m_aheadLevelPrefab = null;
	
	public AnimationManager m_snoopy = null;
	public AnimationManager m_woodstock = null;
	public AnimationManager m_spike = null;
	
	public float m_cloudsMaxSpeed = 1.0f;
	public float m_cloudsMinAltitude = 0.5f;
	public float m_cloudsMaxAltitude = 1.5f;
	
	public SelectLevel m_lastLevel = null;
	
	public ImportFNT m_finishedFont = null;
	public ImportFNT m_unlockedFont = null;

	public DetectiveAnimations m_snoopyAnimations = null;
	public DetectiveAnimations m_spikeAnimations = null;

	private bool hasBeenInit = false;
	
	private bool isFaceOnMap = false;

	/// <summary>
	/// Time of the last frame with more than one touch; dragging stays ignored for 0.25 s after it.
	/// </summary>
	private float lastMultiTouch = -Mathf.Infinity;
	
	public static MapManager Instance
	{
		// The as-cast yields null if the shared base instance is not a MapManager.
		get { return instance as MapManager; }
	}
	
	public void JoltCharacters()
	{
		if (m_woodstock != null)
		{
			m_woodstock.Jolt();
		}
		if (m_snoopy != null)
		{
			m_snoopy.Jolt();
		}
		if (m_spike != null)
		{
			m_spike.Jolt();
		}
	}

	private bool isFading = false;

	/// <summary>
	/// On the first Init, mapBlockerCleared is left set; on later calls it is cleared. So the
	/// blocker-cleared path also runs on the following Init.
	/// </summary>
	private bool firstInitCall = true;
	
	public override void Init()
	{
		base.Init();

		// Invoke looks methods up by name, so JoltCharacters, DragForward, RebuildText and Jolt2
		// must keep those names.
		Invoke("JoltCharacters", 0.5f);

		Debug.Log("MapManager::Init");

		if (GameManager.Instance != null && GameManager.Instance.IsConnected())
		{
			GameManager.Instance.GetHelpRequests();
			GameManager.Instance.GetValidatedHelpRequests();
			GameManager.Instance.SaveGameOnServer(false);
		}
		
		if (m_woodstock != null)
		{
			m_woodstock.gameObject.SetActive(PlayerProfile.itemWoodstock > 0);
		}
		
		m_mapCamera = Camera.main;
		
		// Falls back to the parent of the first map; SetOrientation needs this root and also uses
		// its grandparent.
		if (m_levelsRoot == null && m_items != null && m_items.Count > 0)
		{
			m_levelsRoot = m_items[0].transform.parent;
		}
		
		// A progress of 0 is stored as 1, so the first level always counts as unlocked.
		if (PlayerProfile.progress == 0)
		{
			PlayerProfile.progress = 1;
			PlayerProfile.Save();
		}
		
		int currentProgress = PlayerProfile.progress;
		
		int currentMap = 0;
		
		// Example with two 15-file maps, each with m_maxLevels 15, and progress 20: map 0 gets
		// offset 0 and unlocked 20; map 1 gets offset 15 and unlocked 5, and since 20 lies in (15,
		// 30] it becomes currentMap.
		for (int i = 0; i < m_items.Count; ++i)
		{
			// Only z is changed: map i sits at m_levelDistance times i, so later maps lie farther
			// back.
			m_items[i].gameObject.transform.position = new Vector3(m_items[i].gameObject.transform.position.x,
				m_items[i].gameObject.transform.position.y, m_levelDistance * i);
			
			MapItem item = m_items[i];
			
			item.SetPath();
			
			item.m_mapID = i;
			
			item.m_unlockedLevel = currentProgress;

			// Offset is the total level-file count of all earlier maps, which makes it the global
			// level number just before this map's first level.
			item.levelIndexOffset = i == 0 ? 0 : m_items[i-1].levelIndexOffset + m_items[i-1].m_levelFiles.Length;
			if (PlayerProfile.progress > item.levelIndexOffset && PlayerProfile.progress <= item.levelIndexOffset + item.m_levelFiles.Length)
			{
				currentMap = i;
			}
			
			// Remaining progress is passed on to the next map and clamped at zero, so maps past
			// the player's reach get 0 unlocked.
			currentProgress -= item.m_maxLevels;
			
			if (currentProgress < 0)
			{
				currentProgress = 0;
			}
		}
		
		// After a blocker is cleared, the map before the one holding progress is shown, and a
		// delayed DragForward animates into the new map.
		if (PlayerProfile.mapBlockerCleared)
		{
			currentMap--;
			
			if (currentMap < 0)
			{
				currentMap = 0;
			}
			
			SetMap(currentMap);
			
			if (PlayerProfile.progress == 16)
			{
				Invoke("DragForward", 1.75f);
			}
			else
			{
				Invoke("DragForward", 0.4f);
			}
			
			if (firstInitCall)
			{
				firstInitCall = false;
			}
			else
			{
				PlayerProfile.mapBlockerCleared = false;
			}
		}
		else
		{
			// Otherwise a non-negative last-played index from MapButtons overrides the map
			// computed from progress.
			currentMap = MapButtons.lastPlayedMapIndex >= 0 ? MapButtons.lastPlayedMapIndex : currentMap;
			SetMap(currentMap);
		}
		
		// Recorded so that Update only re-runs SetOrientation when the screen width changes.
		m_lastWidth = Screen.width;
		
		SetOrientation();
		
		// Set frame rate to 60fps for nice and smooth animation.
		Application.targetFrameRate = 60;
		
		// Set min distance for drag events
		m_touchThreshold = (Screen.width >= Screen.height) ? Screen.width * 0.05f : Screen.height * 0.05f;
		
		if (m_snoopy != null && m_spike != null)
		{
			m_snoopy.gameObject.SetActive(true);
			m_spike.gameObject.SetActive(true);
			// The Spike setup is used only when lives are 3 or fewer and the Spike item is owned;
			// every other case uses Snoopy.
			if (PlayerProfile.nLives <= 3 && PlayerProfile.itemSpike > 0)
			{
				SetDetective(DetectiveCharacter.SPIKE);
			}
			else
			{
				SetDetective(DetectiveCharacter.SNOOPY);
			}	
		}
	}
	
	public void AddFaceToMap(int level, string id)
	{
		isFaceOnMap = true;
		
		Debug.Log("Adding face to map at level: " + level);
		
		// Here level is zero-based: level 17 gives map 1 and button 2. Indexes past the last map
		// or its buttons are ignored.
		int mapIndex = Mathf.FloorToInt(level * 1.0f / 15.0f);
		int index = level - mapIndex * 15;
		
		if (mapIndex < m_items.Count )
		{
			if (index < m_items[mapIndex].m_buttons.Count)
			{
			    m_items[mapIndex].m_buttons[index].facebookID = id;
				// Faces are reset to null before SetFaces so that the button rebuilds them for the
				// new ID.
				m_items[mapIndex].m_buttons[index].faces = null;
			    m_items[mapIndex].m_buttons[index].SetFaces();
			}
			
		}

		
	}
	
	public void ClearAllFacesOnMap()
	{
		for (int i = 0; i < m_items.Count ; i++)
		{
			for (int j = 0; j < m_items[i].m_buttons.Count ; j++)
			{
				m_items[i].m_buttons[j].facebookID = string.Empty;
				m_items[i].m_buttons[j].faces = null;
				m_items[i].m_buttons[j].SetFaces();
			}
		}
	}
	
	public void SetMap(int map)
	{
		// The division happens in ints before Floor, giving the map that holds current progress:
		// progress 16 gives (16-1)/15 = 1.
		int mapIndex = (int) Mathf.Floor((Mathf.Min(PlayerProfile.progress, PlayerProfile.MAX_LEVEL) - 1) / 15) ;
	
		
		// The shared characters jolt only when the map being shown is the player's progress map.
		if (map == mapIndex )
		{
			if (m_snoopy != null)
			{
				m_snoopy.Jolt();
			}
			
			if (m_woodstock != null)
			{
				m_woodstock.Jolt();
			}
			
			if (m_spike != null)
			{
				m_spike.Jolt();
			}
		}

		if (enabled && m_items[map].m_character != null)
		{
			m_items[map].m_character.Jolt();
			m_items[map].m_character.GetMeshFilters (ref m_items[map].meshFilters2);
		}
		
		isFading = false;
		
		if (m_items == null)
		{
			return;
		}
		
		// The current map and up to two maps ahead are activated at full alpha; only the current
		// one is marked current.
		if (m_items != null && m_items.Count > map && m_items[map] != null)
		{
			m_items[map].gameObject.SetActive(true);
			m_items[map].SetCurrent(true);
			m_items[map].SetAlpha(1.0f);	
			
		}
		
		if (m_items != null && m_items.Count > map + 1 && m_items[map+1] != null)
		{
			m_items[map+1].gameObject.SetActive(true);
			m_items[map+1].SetCurrent(false);
			m_items[map+1].SetAlpha(1.0f);	
		}
		
		if (m_items != null && m_items.Count > map + 2 && m_items[map + 2] != null)
		{
			m_items[map+2].gameObject.SetActive(true);
			m_items[map+2].SetCurrent(false);
			m_items[map+2].SetAlpha(1.0f);	
		}
		
		m_currentMap = map;
		
		// Makes LateUpdate snap all maps to their default slots for at least the next two frames.
		m_resetScales = true;
		m_elapsedFrames = 0;
		
		if (mapButtons != null && mapButtons.default_nextText != null && mapButtons.default_prevText != null)
		{
			if (m_currentMap < m_items.Count - 1)
			{
				// The labels show the neighbour's level range: with current map 0, the next label
				// reads 16 - 30. At either end the label is blank and the button is drawn at half
				// alpha.
				mapButtons.default_nextText.text = "" + (15*(m_currentMap+1) + 1) + " - " + (15*(m_currentMap+2)); 
				UI.SetVertexAlpha(mapButtons.default_Next.transform, 1.0f);
				mapButtons.nextOn = true;
			}
			else
			{
				mapButtons.default_nextText.text = " ";
				UI.SetVertexAlpha(mapButtons.default_Next.transform, 0.5f);
				mapButtons.nextOn = false;
			}
			
			if (m_currentMap > 0)
			{
				mapButtons.default_prevText.text = "" + (15*(m_currentMap-1) + 1) + " - " + (15*(m_currentMap+0));
				UI.SetVertexAlpha(mapButtons.default_Prev.transform, 1.0f);
				mapButtons.prevOn = true;
			}
			else
			{
				mapButtons.default_prevText.text = " ";
				UI.SetVertexAlpha(mapButtons.default_Prev.transform, 0.5f);
				mapButtons.prevOn = false;
			}
			
			// The rebuild of both labels is deferred by 1/8 s.
			Invoke("RebuildText", 1.0f/8.0f);
		}
	}
	
	private void RebuildText()
	{
		mapButtons.default_nextText.RebuildText(false);
		mapButtons.default_prevText.RebuildText(false);
	}

	public void SetOrientation()
	{
		Vector3 initial = m_levelsRoot.position;
		float orthographicSize = 1.0f;
		float ratio = 1.0f;
		
		MapOrientationValues orientation = m_landscapeValues;
		// The ratio is long side over short side. Above 1.5 it selects the 16:9 y and a hills
		// margin of -166; below 1.5 the 4:3 y; exactly 1.5 the 3:2 y.
		if (Screen.width > Screen.height)
		{
			orthographicSize = 0.9f * Screen.height / Screen.width;
			ratio = Screen.width * 1.0f / Screen.height;
			
			if (ratio > 1.5f)
			{
				initial.y = m_landscapeValues.m_16_9_YPosition;
				
				bkgHills.marginY = -166;
			}
			else if (ratio < 1.5f)
			{
				initial.y = m_landscapeValues.m_4_3_YPosition;
				
				bkgHills.marginY = -57;
			}
			else
			{
				initial.y = m_landscapeValues.m_3_2_YPosition;
				
				bkgHills.marginY = -57;
			}
			
			bkgHills.UpdateUI();
		}
		else
		{
			orthographicSize = 0.9f;
			ratio = Screen.height * 1.0f / Screen.width;
			
			orientation = m_portraitValues;
			
			if (ratio > 1.5f)
			{
				initial.y = m_portraitValues.m_16_9_YPosition;
				
				bkgHills.marginY = -166;
			}
			else if (ratio < 1.5f)
			{
				initial.y = m_portraitValues.m_4_3_YPosition;
				
				bkgHills.marginY = -57;
			}
			else
			{
				initial.y = m_portraitValues.m_3_2_YPosition;
				
				bkgHills.marginY = -57;
			}
			
			bkgHills.UpdateUI();
		}

		Debug.Log("MapManager::Init ScreenRatio: " + ScreenUtils.GetAspectRatio());
		// For the listed aspect ratios this replaces the y chosen above with the orientation's own
		// value; any other ratio keeps the earlier choice.
		switch(ScreenUtils.GetAspectRatio())
		{
		case ScreenUtils.AspectRatio.RATIO_3_2:
			initial.y = orientation.m_3_2_YPosition;
			break;
		case ScreenUtils.AspectRatio.RATIO_4_3:
			initial.y = orientation.m_4_3_YPosition;
			break;
		case ScreenUtils.AspectRatio.RATIO_16_9:
			initial.y = orientation.m_16_9_YPosition;
			break;
		case ScreenUtils.AspectRatio.RATIO_16_10:
			initial.y = orientation.m_16_10_YPosition;
			break;
		case ScreenUtils.AspectRatio.RATIO_15_9:
			initial.y = orientation.m_15_9_YPosition;
			break;
		}
		
		m_lastWidth = Screen.width;
		
		// In landscape the size is 0.9 times height over width, e.g. 0.50625 at 1920x1080, then
		// multiplied by PlayerProfile.cameraScale.
		if (m_mapCamera.isOrthoGraphic)
		{
			m_mapCamera.orthographicSize = orthographicSize;
			m_mapCamera.orthographicSize *= PlayerProfile.cameraScale;
		}
		else
		{
			m_mapCamera.depth = orthographicSize;
		}

		// The levels root's grandparent goes back to the origin so that the chosen y is not
		// shifted by an older offset.
		m_levelsRoot.parent.parent.position = Vector3.zero;
		m_levelsRoot.position = initial;
	}
	
	private void SetDrag(bool drag)
	{
		// Only toggles m_autoDragging; unlike DragForward it does not seed m_dragValue or show a
		// path.
		if (m_autoDragging == drag)
		{
			return;
		}
		
		m_autoDragging = drag;
	}
	private void Update()
	{
		// Pressing the t key restarts m_woodstock's current animation.
		if (Input.GetKeyDown("t") && Instance.m_woodstock != null)
		{
			Instance.m_woodstock.SwitchAnimation(Instance.m_woodstock.resourceFile.name);
		}
		// A multi-touch cancels the manual drag and starts the 0.25 s cooldown checked below.
		if (Input.touchCount > 1)
		{
			lastMultiTouch = Time.time;
			m_dragging = false;
		}
		
		if (Screen.width != m_lastWidth)
		{
			SetOrientation();
		}
		
		if (m_dragEnabled && Time.time > lastMultiTouch + 0.25f)
		{
			if (m_autoDragging)
			{
				// A value of zero counts as positive. The drag seeds of ±0.01 make sure the sign
				// is already set when an auto-drag begins.
				float sign = (m_dragValue >= 0) ? 1.0f : -1.0f;
				// With threshold 100, speed 1 and 60 fps, each step is about 1.67, so a transition
				// takes about 60 frames.
				float distance = Time.deltaTime * m_dragThreshold * m_autoDragSpeed * sign;
				// The auto-drag ends when the next step would pass the threshold or carry the
				// value across zero.
				if (Mathf.Abs(m_dragValue + distance) > m_dragThreshold || 
					(((m_dragValue <= 0) && (m_dragValue + distance>=0)) ||
						((m_dragValue >= 0) && (m_dragValue + distance <= 0))			
					))
				{
					m_autoDragging = false;
					m_dragging = false;
					// A negative drag moves to the next map and a positive one to the previous
					// map, both clamped to the list's ends.
					if (m_dragValue <= 0)
					{
						SetMap((m_currentMap < m_items.Count - 1 ? m_currentMap + 1 : m_currentMap));
					}
					else
					{
						SetMap((m_currentMap > 0 ? m_currentMap - 1 : m_currentMap));
					}
					
					m_dragValue = 0;
					
					m_resetScales = true;
					m_elapsedFrames = 0;
				}
				else
				{
					m_dragValue += distance;
				}
			}
			else if (mapButtons != null && mapButtons.GetState() == MapButtons.GameState.Default)
			{
			
				// On release, a drag that travelled at least m_touchThreshold starts the auto-drag
				// in its direction.
				if (Input.GetMouseButtonUp(0))
				{
					if (m_dragging)
					{
						if (Mathf.Abs(m_dragValue) >= m_touchThreshold)
						{
							if (m_dragValue > 0)
							{
								DragBackward();
							}
							else
							{
								DragForward();
							}
						}
					}
					m_dragging = false;
				}
			
				if (Input.GetMouseButtonDown(0))
				{
					if (!m_dragging && !m_autoDragging)
					{
						// A drag starts only if no map button is held; the press position becomes
						// the drag origin.
						if (mapButtons == null || !mapButtons.isButtonDown)
						{
							m_dragging = true;
							m_dragOrigin = Input.mousePosition;
						}
						else
						{
							Debug.Log("mapButtons.isButtonDown");
						}
					}
					else
					{
						Debug.Log("Can't drag!");
					}
				}
				
				if (m_dragging && !m_autoDragging)
				{
					if (mapButtons.isButtonDown)
					{
						m_dragging = false;
					}
					
					// Upward movement is positive and only counts when a previous map exists;
					// downward movement only counts when a next map exists. Otherwise m_dragValue
					// keeps its old value.
					float value = Input.mousePosition.y - m_dragOrigin.y;
					if ((value > 0 && m_currentMap > 0) || (value < 0 && m_currentMap < m_items.Count - 1))
					{
						m_dragValue = value;
						if (Mathf.Abs(m_dragValue) >= m_touchThreshold && !mapButtons.isButtonDown)
						{
							if (m_dragValue > 0)
							{
								DragBackward();
							}
							else
							{
								DragForward();
							}
						}
					}
				}
			}
			
			// Animation runs only during an auto-drag and only on frames where the drag value
			// changed.
			if (m_dragValue != m_oldDragValue && m_autoDragging)
			{
				// SmoothStep eases the 0 to 1 progress. The bump follows a sine arc that peaks at
				// 0.1 halfway through, lifting maps as they pass.
				float ratio = Mathf.SmoothStep(0.0f, 1.0f, Mathf.Abs(m_dragValue) / m_dragThreshold);
				
				Vector3 nextMapPosition = m_nextMapPosition;
				Vector3 previousMapPosition = m_previousMapPosition;
				Vector3 nextNextMapPosition = m_nextNextMapPosition;
				
				float bump = Mathf.Abs(Mathf.Sin(Mathf.PI * ratio)) * 0.1f;
				
				// Forward: the current map shrinks into the previous slot, the next map grows into
				// the current slot, and the map after it moves into the next slot.
				if (m_dragValue < 0 )
				{
					if (m_currentMap % 2 == 1)
					{
						nextMapPosition.x = nextMapPosition.x * -1;
						previousMapPosition.x = previousMapPosition.x * -1;
					}
					else
					{
						nextNextMapPosition.x = nextNextMapPosition.x * -1;
					}
					
					float currentMapScale = 1.0f + (m_previousMapScale - 1.0f) * ratio;
					
					m_items[m_currentMap].SetScale(currentMapScale);
					
					Vector3 finalPosition = m_currentMapPosition + (previousMapPosition - m_currentMapPosition) * ratio;
					finalPosition.y += bump * 2.0f;
					
					m_items[m_currentMap].transform.localPosition = finalPosition;
					
					float newAlpha = 1.0f;					
					if (m_dragValue < m_dragThreshold * -0.5f)
					{
						// Fading starts past half the threshold: ratio 0.75 gives alpha 2 - 1.5 =
						// 0.5, and the map reaches zero at the end.
						newAlpha = -2.0f * ratio + 2.0f;
						
						if (newAlpha < 1.0f)
						{
							m_items[m_currentMap].SetAlphaFast(newAlpha);
						}
					}
					
					if (m_currentMap < m_items.Count - 1)
					{
						float nextMapScale = m_nextMapScale + (1.0f - m_nextMapScale) * ratio;
						m_items[m_currentMap + 1].SetScale(nextMapScale);
						
						Vector3 finalPosition2 = nextMapPosition + (m_currentMapPosition - nextMapPosition) * ratio;
						finalPosition2.y += bump;
						
						// Each following map is kept one m_levelDistance farther back than the map
						// before it in this animation.
						finalPosition2.z = finalPosition.z + m_levelDistance;
						
						m_items[m_currentMap + 1].transform.localPosition = finalPosition2;

						if (m_currentMap < m_items.Count - 2)
						{

							float nextNextMapScale = m_nextNextMapScale + (m_nextMapScale - m_nextNextMapScale) * ratio;
							m_items[m_currentMap + 2].SetScale(nextNextMapScale);
							
							Vector3 finalPosition3 = nextNextMapPosition + (m_nextMapPosition - nextNextMapPosition) * ratio;
							finalPosition3.y += bump;

							finalPosition3.z = finalPosition2.z + m_levelDistance;

							if (m_currentMap % 2 == 0)
							{
								finalPosition3.x = finalPosition3.x * -1;
							}

							m_items[m_currentMap + 2].transform.localPosition = finalPosition3;
						}
					}
					
					// The map behind the current one is hidden during a forward move.
					if (m_currentMap > 0 && m_items[m_currentMap-1].gameObject.activeSelf)
					{
						m_items[m_currentMap-1].gameObject.SetActive(false);
					}
				}
				else if (m_dragValue > 0 )
				{
					if (m_currentMap % 2 == 1)
					{
						nextMapPosition.x = nextMapPosition.x * -1;
						previousMapPosition.x = previousMapPosition.x * -1;
					}
					
					float currentMapScale = 1.0f + (m_nextMapScale - 1.0f) * ratio;

					m_items[m_currentMap].SetScale(currentMapScale);
					
					Vector3 finalPosition = m_currentMapPosition + (nextMapPosition - m_currentMapPosition) * ratio;
					finalPosition.y += bump;
					finalPosition.x *= -1.0f;
					
					m_items[m_currentMap].transform.localPosition = finalPosition;
					
					if (m_currentMap < m_items.Count - 1)
					{
						float nextMapScale = m_nextMapScale + (m_nextNextMapScale - m_nextMapScale) * ratio;
						m_items[m_currentMap + 1].SetScale(nextMapScale);
						
						Vector3 finalPosition2 = nextMapPosition + (nextNextMapPosition - nextMapPosition) * ratio;
						finalPosition2.y += bump;

						finalPosition2.z = finalPosition.z + m_levelDistance;
						
						m_items[m_currentMap + 1].transform.localPosition = finalPosition2;
					}
					
					if (m_currentMap > 0)
					{
						if (!m_items[m_currentMap-1].gameObject.activeSelf)
						{
							m_items[m_currentMap-1].gameObject.SetActive(true);
						}
						
						float previousMapScale = m_previousMapScale + (1.0f - m_previousMapScale) * ratio;
						m_items[m_currentMap - 1].SetScale(previousMapScale);
						
						Vector3 finalPosition3 = previousMapPosition + (m_currentMapPosition - previousMapPosition) * ratio;
						finalPosition3.y += bump;
						
						finalPosition3.z = finalPosition.z - m_levelDistance;
						
						finalPosition3.x *= -1.0f;
						
						m_items[m_currentMap - 1].transform.localPosition = finalPosition3;
						
						float newAlpha = 1.0f;
						
						// The previous map fades in over the first half of the threshold (alpha is
						// 2 times ratio) and stays fully opaque after that.
						if (m_dragValue < m_dragThreshold * 0.5f)
						{
							newAlpha = 2.0f * ratio;
						}
						
						m_items[m_currentMap-1].SetAlphaFast(newAlpha);
					}
				}
			}

			// Stored so that the check above can skip frames where the value did not change.
			m_oldDragValue = m_dragValue;
		}
	}
	
	public void UnlockNextMap()
	{
		// DragForward only starts the animation; m_currentMap still points at the old map here, so
		// the next line resets that map and the one after it.
		DragForward();
		ResetMap(m_currentMap, false);
		ResetMap(m_currentMap + 1, true);
		
		EnableCharacterOnMap(m_currentMap+1, true);
		
		// Jolt2 runs 0.75 s later and jolts the shared characters and the character on whichever
		// map is current at that time.
		Invoke("Jolt2", 0.75f);
		
		GameManager.Instance.SaveGameOnServer(false);
	}
	
	void Jolt2()
	{
		if (m_snoopy != null)
		{
			m_snoopy.Jolt();
		}
		
		if (m_woodstock != null)
		{
			m_woodstock.Jolt();
		}
		
		if (m_spike != null)
		{
			m_spike.Jolt();
		}
		
		if (m_items[m_currentMap].m_character != null)
		{
			m_items[m_currentMap].m_character.Jolt();
		}
	}
	
	public void ResetMap(int i, bool resetButtons = false)
	{
		// Indexes at or past the map count are ignored.
		if (i < m_items.Count)
		{
			m_items[i].ResetMap(resetButtons);
		}
	}
	
	/// <summary>
	/// Counts LateUpdate snaps since the last map change; below 2 it forces a snap even during a
	/// drag.
	/// </summary>
	private int m_elapsedFrames = 0;

	private void LateUpdate()
	{
		if ((m_dragValue == 0.0f && m_resetScales) || m_elapsedFrames < 2)
		{
			SetDefaultMapScales();
			m_resetScales = false;
			m_elapsedFrames++;
		}

		// Outside a drag, the next and previous buttons are kept enabled and opaque only when a
		// neighbour exists in that direction.
		if (!m_dragging && this.mapButtons != null && mapButtons.default_nextText != null && mapButtons.default_prevText != null)
		{
			if (m_currentMap < m_items.Count - 1)
			{
				UI.SetVertexAlpha(mapButtons.default_Next.transform, 1.0f);
				mapButtons.nextOn = true;	
			}
			else
			{
				UI.SetVertexAlpha(mapButtons.default_Next.transform, 0.5f);
				mapButtons.nextOn = false;	
			}
			
			if (m_currentMap > 0)
			{
				UI.SetVertexAlpha(mapButtons.default_Prev.transform, 1.0f);
				mapButtons.prevOn = true;	
			}
			else
			{
				UI.SetVertexAlpha(mapButtons.default_Prev.transform, 0.5f);
				mapButtons.prevOn = false;	
			}
		}
	}
	
	
	private void SetDefaultMapScales()
	{
		// Only active maps are moved: the current map at scale 1, the next map at its scale with x
		// mirrored on odd current maps, and the next-next map with one extra m_levelDistance of z.
		if (m_items != null && m_items.Count > m_currentMap && m_items[m_currentMap] != null 
            && m_items[m_currentMap].gameObject.activeSelf)
		{
			m_items[m_currentMap].SetScale(1.0f);
			m_items[m_currentMap].transform.localPosition = m_currentMapPosition;
		}
		
		if (m_items != null && m_items.Count > m_currentMap + 1 && m_items[m_currentMap+1] != null
            && m_items[m_currentMap+1].gameObject.activeSelf)
		{
			m_items[m_currentMap+1].SetScale(m_nextMapScale);
			
			Vector3 position = m_nextMapPosition;
			
			if (m_currentMap % 2 == 1)
			{
				position.x = position.x * -1;
			}
			
			m_items[m_currentMap+1].transform.localPosition = position;
		}
		
		if (m_items != null && m_items.Count > m_currentMap + 2 && m_items[m_currentMap+2] != null
            && m_items[m_currentMap+2].gameObject.activeSelf)
		{
			m_items[m_currentMap+2].SetScale(m_nextNextMapScale);
			
			Vector3 position = m_nextNextMapPosition;
			
			if (m_currentMap % 2 == 1)
			{
				position.x = position.x * -1;
			}
			
			position.z += m_levelDistance;
			
			m_items[m_currentMap+2].transform.localPosition = position;
		}
		
		// Every map except the current and next ones is deactivated here, including the one two
		// ahead; the next map stays active with its path hidden.
		for (int i = 0; i < m_items.Count; ++i)
		{
			if (i == m_currentMap)
			{
				continue;
			}
			
			if (i == m_currentMap + 1)
			{
				m_items[i].ShowPath(false);
			}
			else
			{
				m_items[i].gameObject.SetActive(false);
			}
		}
	}
	
	public void DragForward()
	{
		// Does nothing on the last map or while an auto-drag runs.
		if (m_currentMap == m_items.Count - 1)
		{
			return;
		}
		
		if (m_autoDragging)
		{
			return;
		}
		
		m_autoDragging = true;
		m_dragging = true;
		// The small negative seed sets the forward direction for Update and for ShowPath.
		m_dragValue = -0.01f;
		
		// The map two ahead is reactivated here because SetDefaultMapScales hides it.
		if (m_currentMap + 2 < m_items.Count)
		{
			m_items[m_currentMap+2].gameObject.SetActive(true);
		}
		
		ShowPath();
	}
	
	public void DragBackward()
	{
		if (m_currentMap == 0)
		{
			return;
		}
		
		if (m_autoDragging)
		{
			return;
		}
		
		m_autoDragging = true;
		m_dragging = true;
		// The positive seed sets the backward direction; the previous map is reactivated by the
		// animation in Update.
		m_dragValue = 0.01f;
		
		ShowPath();
	}
	
	private void ShowPath()
	{
		// Shows the path of the map the drag is heading toward, if one exists.
		if (m_dragValue < 0 && m_currentMap < m_items.Count - 1)
		{
			m_items[m_currentMap+1].ShowPath(true);
		}
		else if (m_dragValue > 0 && m_currentMap > 0)
		{
			m_items[m_currentMap-1].ShowPath(true);
		}
	}
	
	public void PlayLastLevel()
	{
		if (m_lastLevel != null )
		{
			m_lastLevel.LaunchLevel();
			if (PlayerProfile.blockerLevel > PlayerProfile.progress)
			{
				// The level index here is one-based and capped at MAX_LEVEL.
				LevelStateMachine.levelIndex = Mathf.Min(PlayerProfile.progress, PlayerProfile.MAX_LEVEL);
			}
			else
			{
				LevelStateMachine.levelIndex = Mathf.Min(PlayerProfile.progress, PlayerProfile.MAX_LEVEL);
			}
			LevelStateMachine.levelID = "" + LevelStateMachine.levelIndex;
			
			// Level 16 gives map (16-1)/15 = 1 and file 16 - 15 - 1 = 0.
			int mapIndex = Mathf.FloorToInt((LevelStateMachine.levelIndex-1) * 1.0f / 15.0f);

			Debug.Log("mapIndex: " + mapIndex);
			
			int index = LevelStateMachine.levelIndex - mapIndex * 15 - 1;

			Debug.Log("index: " + index);
			
			
			LevelStateMachine.levelFileName = Instance.m_items[mapIndex].m_levelFiles[index].name;
			
			mapButtons.SetState(MapButtons.GameState.PreGame2);
		}
	}
	
	public void EnableCharacterOnMap(int mapID, bool enabled)
	{
		// Out-of-range ids and null maps are ignored.
		if (mapID < 0 || mapID >= m_items.Count)
		{
			return;
		}
		
		if (m_items[mapID] == null)
		{
			return;
		}
		
		m_items[mapID].EnableCharacter(enabled);
	}
	
	public void ShowWoodstockOrSpike()
	{
		Debug.Log("MapManager::ShowWoodstockOrSpike");
		if (PlayerProfile.itemSpike > 0) {
			
			// Reloads the scene named map, only when the Spike item is owned.
			Application.LoadLevel("map");
		}
	}
	
	public void SetDetective(DetectiveCharacter character)
	{
		try
		{
            RandomAnim ra = m_snoopy.GetComponent<RandomAnim>();

			// Choosing SPIKE swaps the roles: m_snoopy plays Spike's base and random animations,
			// and m_spike plays Snoopy's idle animation. The SwitchAnimation calls are skipped for
			// inactive objects.
			switch(character)
			{
				case DetectiveCharacter.SNOOPY:
				{
					m_snoopy.resourceFile = m_snoopyAnimations.m_baseAnimation;
                    ra.m_baseAnimation = m_snoopyAnimations.m_baseAnimation;
                    ra.m_randomAnimations = m_snoopyAnimations.m_randomAnimations;
					
					if (m_snoopy.gameObject.activeInHierarchy)
					{
						m_snoopy.SwitchAnimation(m_snoopy.resourceFile.name);
					}
					
					m_spike.resourceFile = m_spikeAnimations.m_idleanimation;
					
					if (m_spike.gameObject.activeInHierarchy)
					{
						m_spike.SwitchAnimation(m_spike.resourceFile.name);
					}
				}
					break;
				case DetectiveCharacter.SPIKE:
				{
					m_snoopy.resourceFile = m_spikeAnimations.m_baseAnimation;
                    ra.m_baseAnimation = m_spikeAnimations.m_baseAnimation;
                    ra.m_randomAnimations = m_spikeAnimations.m_randomAnimations;
					
					if (m_snoopy.gameObject.activeInHierarchy)
					{
						m_snoopy.SwitchAnimation(m_snoopy.resourceFile.name);
					}
					
					m_spike.resourceFile = m_snoopyAnimations.m_idleanimation;
					
					if (m_spike.gameObject.activeInHierarchy)
					{
						m_spike.SwitchAnimation(m_spike.resourceFile.name);
					}
				}
					break;
			}
			
		}
		catch (Exception e)
		{
			// Any exception, such as one from an unassigned reference, is logged and the remaining
			// steps are skipped.
			Debug.Log("MapManager::SetDetective " + character.ToString() + " error: " + e.Message);
		}
	}
}
