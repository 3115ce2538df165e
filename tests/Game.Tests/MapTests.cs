/*
 * Tests the level map through MapManager.Instance. LoadMap writes the progress to PlayerPrefs,
 * reloads PlayerProfile from it and loads the map scene. The tests then click renderers, drag or
 * call MapManager directly, and read back its maps, buttons and characters. Each map holds fifteen
 * levels, so level = 15 * map + index + 1.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MapTests : PlayerTest
{
	static MapManager Map { get { return MapManager.Instance; } }

	static List<SelectLevel> Buttons(int map)
	{
		return Map.m_items[map].m_buttons;
	}

	// The command that clicks the centre of a renderer.
	static string Click(Renderer renderer)
	{
		// Projects the world centre of the renderer's bounds through the main camera.
		Vector3 centre = Camera.main.WorldToScreenPoint(renderer.bounds.center);
		return "click " + centre.x + " " + centre.y;
	}

	string LoadMap(int progress)
	{
		PlayerPrefs.SetInt("progress", progress);
		// The profile is reloaded so that it reflects the pref just written before the scene reads
		// it.
		PlayerProfile.Load();
		return Run("load map");
	}

	[Fact]
	public void InitShowsTheMapOfTheProgressOrTheLastPlayedOne()
	{
		string log = LoadMap(0);
		// Progress 0 is raised to 1 in both the profile and the pref.
		Assert.Contains("MapManager::Init\nMapManager::Init ScreenRatio: RATIO_3_2\n", log);
		Assert.Equal(1, PlayerProfile.progress);
		Assert.Equal(1, PlayerPrefs.GetInt("progress", 0));
		Assert.Equal(0, Map.m_currentMap);
		Assert.Equal(new int[] { 0, 15, 30 }, Map.m_items.ConvertAll(item => item.levelIndexOffset));

		// Progress 20 lies in levels 16 to 30, so map 1 shows, but a last played map index, once
		// set, takes precedence.
		LoadMap(20);
		Assert.Equal(1, Map.m_currentMap);
		MapButtons.lastPlayedMapIndex = 2;
		LoadMap(20);
		Assert.Equal(2, Map.m_currentMap);
	}

	[Fact]
	public void EachMapGetsItsFifteenButtonsWithSnoopyAtTheCurrentLevel()
	{
		// The stars15 pref shows on the first button of map 1, level 16, as two of three stars.
		PlayerPrefs.SetInt("stars15", 2);
		PlayerPrefs.SetInt("itemWoodstock", 1);
		LoadMap(17);
		for (int map = 0; map < 3; ++map)
		{
			Assert.Equal(15, Buttons(map).Count);
			for (int i = 0; i < 15; ++i)
			{
				int level = 15 * map + i + 1;
				// At progress 17, levels 1 to 16 are finished, 17 is unlocked and the rest are
				// ahead, so index 1 on map 1 is the current level.
				string kind = level < 17 ? "Finished level" : level == 17 ? "Unlocked level" : "Level ahead";
				Assert.Equal(kind, Buttons(map)[i].name);
				Assert.Equal(level, Buttons(map)[i].trueLevelIndex);
				Assert.Equal("" + level, Buttons(map)[i].m_text.text);
			}
		}
		Assert.Equal(new bool[] { true, true, false }, System.Array.ConvertAll(Buttons(1)[0].m_stars, star => star.activeSelf));
		Assert.False(Buttons(1)[2].m_stars[0].activeSelf);

		SelectLevel current = Buttons(1)[1];
		Assert.Same(current.transform.parent, Map.m_snoopy.transform.parent);
		Assert.Equal(current.transform.position.x, Map.m_snoopy.transform.position.x, 3);
		Assert.True(Map.m_snoopy.gameObject.activeInHierarchy);
		Assert.True(Map.m_woodstock.gameObject.activeInHierarchy);
		Assert.Same(Map.m_snoopy.transform, Map.m_woodstock.transform.parent);
		Assert.Same(Map.m_items[1].m_sidekickPos.transform, Map.m_spike.transform.parent);
		Assert.Equal(Vector3.zero, Map.m_spike.transform.localPosition);
	}

	[Fact]
	public void UnlockingTheNextMapPlacesSnoopyThereAsBeforeWithoutWoodstock()
	{
		Run("screen 768 1024");
		MapButtons.lastPlayedMapIndex = 0;
		LoadMap(18);
		ClickableAnimation snoopy = Map.m_snoopy.GetComponent<ClickableAnimation>();
		int margin = snoopy.m_margin;
		// Even with Woodstock gone, unlocking moves Snoopy to the third button of map 1, level 18,
		// and leaves his click margin unchanged.
		Map.m_woodstock = null;
		Map.UnlockNextMap();
		Run("wait 2");
		Assert.Equal(1, Map.m_currentMap);
		Assert.Same(Buttons(1)[2].transform.parent, Map.m_snoopy.transform.parent);
		Assert.True(Map.m_snoopy.gameObject.activeInHierarchy);
		Assert.Equal(margin, snoopy.m_margin);
	}

	[Fact]
	public void ClickingAnUnlockedLevelLaunchesIt()
	{
		LoadMap(3);
		Run(Click(Buttons(0)[2].gameObject.renderer));
		// Clicking level 3 at progress 3 sets the level statics, records map 0 as last played and
		// moves the buttons to PreGame2.
		Assert.Equal(3, LevelStateMachine.levelIndex);
		Assert.Equal("3", LevelStateMachine.levelID);
		Assert.Equal(Scenes.LevelFile(3), LevelStateMachine.levelFileName);
		Assert.Equal(0, MapButtons.lastPlayedMapIndex);
		Assert.Equal(MapButtons.GameState.PreGame2, Map.mapButtons.GetState());
	}

	[Fact]
	public void ALockedLevelTakesNoTouchAndAPressKeepsTheButtonsPlacedSize()
	{
		LoadMap(3);
		Transform unlocked = Buttons(0)[2].transform;
		Vector3 placed = unlocked.localScale;
		// Level 4 lies past progress 3, so the click launches nothing.
		Run(Click(Buttons(0)[3].gameObject.renderer));
		Assert.Null(LevelStateMachine.levelFileName);
		Assert.Equal(MapButtons.GameState.Default, Map.mapButtons.GetState());
		Assert.Equal(placed, unlocked.localScale);

		Input.mousePosition = Camera.main.WorldToScreenPoint(unlocked.gameObject.renderer.bounds.center);
		Input.SetMouseButton(true);
		Engine.Step(1 / 30.0f);
		// One frame of holding the mouse scales the button to 0.9 of its placed size, not 0.9 of
		// one.
		Assert.Equal(placed.x * 0.9f, unlocked.localScale.x, 4);
	}

	[Fact]
	public void TheLevelAfterTheBlockerShowsTheBlocker()
	{
		PlayerPrefs.SetInt("blockerLevel", 2);
		LoadMap(5);
		Run(Click(Buttons(0)[2].gameObject.renderer));
		Assert.Equal(MapButtons.GameState.MapBlocker, Map.mapButtons.GetState());
		Assert.Null(LevelStateMachine.levelFileName);
	}

	[Fact]
	public void ClickingSnoopyLaunchesTheLastLevel()
	{
		LoadMap(3);
		Vector3 snoopy = Camera.main.WorldToScreenPoint(Map.m_snoopy.gameObject.renderer.bounds.max);
		// The click lands five pixels inside the projected max corner of Snoopy's bounds and
		// launches level 3.
		Assert.Contains("SNOOPY CLICKED\nSelectLevel::LaunchLevel 3", Run("click " + (snoopy.x - 5) + " " + (snoopy.y - 5)));
		Assert.Equal(MapButtons.GameState.PreGame2, Map.mapButtons.GetState());
	}

	[Fact]
	public void DraggingAndTheNextPrevButtonsMoveBetweenMaps()
	{
		LoadMap(1);
		// A 30-pixel drag snaps back to map 0, while a 300-pixel drag starts the auto drag, with
		// both maps still scaling 0.3 seconds in.
		Run("drag 320 600 320 570", "wait 2");
		Assert.Equal(0, Map.m_currentMap);
		Run("drag 320 600 320 300", "wait 0.3");
		Assert.True(Map.m_autoDragging);
		Assert.InRange(Map.m_items[0].GetScale(), 0.26f, 0.99f);
		Assert.InRange(Map.m_items[1].GetScale(), 0.51f, 0.99f);
		Run("wait 1");
		Assert.Equal(1, Map.m_currentMap);
		Assert.Equal(1.0f, Map.m_items[1].GetScale());
		Assert.Equal("31 - 45", Map.mapButtons.default_nextText.text);
		Assert.Equal("1 - 15", Map.mapButtons.default_prevText.text);

		Run("drag 320 300 320 600", "wait 2", "drag 320 300 320 600", "wait 2");
		Assert.Equal(0, Map.m_currentMap);
		// Dragging back twice stops at map 0, where the prev label is a single space and prev is
		// off.
		Assert.Equal(" ", Map.mapButtons.default_prevText.text);
		Assert.False(Map.mapButtons.prevOn);

		// Three Next clicks from map 0 stop at map 2, the last one, whose next label is blank.
		for (int i = 0; i < 3; ++i)
		{
			Run(Click(Map.mapButtons.default_Next), "wait 2");
		}
		Assert.Equal(2, Map.m_currentMap);
		Assert.Equal(" ", Map.mapButtons.default_nextText.text);
		Run(Click(Map.mapButtons.default_Prev), "wait 2");
		Assert.Equal(1, Map.m_currentMap);
	}

	[Theory]
	[InlineData(1280, 1920, 0.9f, 0, -57, "RATIO_3_2")]
	[InlineData(960, 640, 0.6f, -0.1f, -57, "RATIO_3_2")]
	[InlineData(720, 1280, 0.9f, -0.05f, -166, "RATIO_16_9")]
	[InlineData(768, 1024, 0.9f, 0.05f, -57, "RATIO_4_3")]
	[InlineData(1280, 800, 0.5625f, -0.12f, -166, "RATIO_16_10")]
	[InlineData(800, 480, 0.54f, -0.13f, -166, "RATIO_15_9")]
	public void AScreenChangeReLaysTheMap(int width, int height, float cameraSize, float rootY, int hillsMargin, string ratio)
	{
		// Each screen size picks a ratio and sets the camera size, the levels root y and the hills
		// margin; 1280 by 800, for example, gives RATIO_16_10 and a camera size of 0.5625.
		LoadMap(1);
		Assert.Contains("ScreenRatio: " + ratio, Run("screen " + width + " " + height));
		Assert.Equal(cameraSize, Camera.main.orthographicSize, 4);
		Assert.Equal(rootY, Map.m_levelsRoot.position.y, 4);
		Assert.Equal(hillsMargin, Map.bkgHills.marginY);
	}

	[Fact]
	public void FacesGoOnLevelButtonsUntilCleared()
	{
		LoadMap(1);
		// After a frame only lucy's face is among the button's children, so the later face for a
		// level replaces the earlier one.
		Map.AddFaceToMap(4, "linus");
		Map.AddFaceToMap(4, "lucy");
		Run("wait 0.1");
		Assert.Equal(new string[] { "Level ahead text", "Star 1", "Star 2", "Star 3", "face lucy" }, Children(Buttons(0)[4].transform));
		Map.ClearAllFacesOnMap();
		Run("wait 0.1");
		Assert.DoesNotContain("face lucy", Children(Buttons(0)[4].transform));
	}

	static string[] Children(Transform t)
	{
		string[] names = new string[t.childCount];
		for (int i = 0; i < names.Length; ++i)
		{
			names[i] = t.GetChild(i).name;
		}
		return names;
	}

	[Fact]
	public void SpikeTakesSnoopysPlaceWhenChosen()
	{
		PlayerPrefs.SetInt("nLives", 3);
		PlayerPrefs.SetInt("itemSpike", 1);
		LoadMap(1);
		// With Spike owned, the main slot shows spike and the sidekick slot Snoopy, and
		// SetDetective swaps them back.
		Assert.Equal("spike", Map.m_snoopy.resourceFile.name);
		Assert.Equal("snoopy_idle", Map.m_spike.resourceFile.name);
		Assert.Equal("spike", Map.m_snoopy.GetComponent<RandomAnim>().m_baseAnimation.name);

		Map.SetDetective(DetectiveCharacter.SNOOPY);
		Assert.Equal("snoopy", Map.m_snoopy.resourceFile.name);
		Assert.Equal("spike_idle", Map.m_spike.resourceFile.name);
		Assert.Equal("snoopy_dance", Map.m_snoopy.GetComponent<RandomAnim>().m_randomAnimations[0].name);
	}

	[Fact]
	public void PublicCallsMoveTheMapAndLaunchLevels()
	{
		LoadMap(5);
		SelectLevel oldButton = Buttons(1)[0];
		Map.UnlockNextMap();
		Assert.Contains("Not connected: game not saved", Run("wait 2"));
		Assert.Equal(1, Map.m_currentMap);
		// Unlocking rebuilds the buttons of map 1, so the old button now tests false as destroyed.
		Assert.False(oldButton);
		Assert.Equal(15, Buttons(1).Count);

		Map.PlayLastLevel();
		Assert.Equal(5, LevelStateMachine.levelIndex);
		Assert.Equal(Scenes.LevelFile(5), LevelStateMachine.levelFileName);
		Assert.Equal(MapButtons.GameState.PreGame2, Map.mapButtons.GetState());
		PlayerProfile.progress = 46;
		// Progress 46 lies past the 45th and last level, so level 45 is launched.
		Map.PlayLastLevel();
		Assert.Equal(45, LevelStateMachine.levelIndex);

		Map.EnableCharacterOnMap(0, false);
		Assert.Contains("########## ENABLE CHARACTER", Run());
		Map.m_snoopy.FreezeAtFrame(1);
		Map.JoltCharacters();
		Assert.False(Map.m_snoopy.isPaused);
		Object woodstock = Map.m_woodstock.resourceFile;
		Run("key t");
		Assert.NotSame(woodstock, Map.m_woodstock.resourceFile);
		Assert.Equal("woodstock", Map.m_woodstock.resourceFile.name);

		// ShowWoodstockOrSpike reloads the map only once itemSpike is set.
		Map.ShowWoodstockOrSpike();
		Assert.DoesNotContain("MapManager::Init", Run("wait 0.1"));
		PlayerProfile.itemSpike = 1;
		Map.ShowWoodstockOrSpike();
		Assert.Contains("MapManager::Init", Run("wait 0.1"));
	}
}
