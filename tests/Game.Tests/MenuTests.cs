/*
 * Tests the main menu scene by clicking fixed screen points. On the default screen the buttons
 * form a column at x 320: Play at y 768 and the others at 624, 480, 336 and 192.
 */
using UnityEngine;
using Xunit;

public class MenuTests : PlayerTest
{
	static Transform SettingsButton()
	{
		return ((MainMenu)Object.FindObjectsOfType(typeof(MainMenu))[0]).default_Settings.transform;
	}

	[Fact]
	public void MainMenuLoadsTheProfileOnWake()
	{
		PlayerPrefs.SetInt("progress", 7);
		Assert.Contains("PlayerProfile loaded: progress 7", Run("load menu"));
		Assert.Equal(7, PlayerProfile.progress);
		Assert.True(PlayerProfile.hasBeenLoaded);
	}

	[Fact]
	public void ClickingPlayLoadsTheMapAQuarterSecondLater()
	{
		Run("load menu");
		// Play loads the map only after a delay: not within the click's own frames, but within 0.2
		// seconds more.
		Assert.DoesNotContain("MapManager::Init", Run("click 320 768"));
		Assert.Contains("MapManager::Init", Run("wait 0.2"));
		Assert.NotNull(MapManager.Instance);
	}

	[Fact]
	public void PressingPlayAndReleasingElsewhereDoesNothing()
	{
		Run("load menu");
		// A press on Play that is released away from the button logs nothing.
		Assert.Equal("", Run("drag 320 768 320 900", "wait 1"));
	}

	[Fact]
	public void TheOtherButtonsLogTheirLine()
	{
		Run("load menu");
		Assert.Equal("Clicked on Settings\nClicked on Help\nClicked on More\nClicked on Facebook MainMenu\n",
			Run("click 320 624", "click 320 480", "click 320 336", "click 320 192"));
	}

	[Fact]
	public void APressedButtonShrinksThenSpringsBack()
	{
		Run("load menu");
		Input.mousePosition = new Vector3(320, 624, 0);
		Input.SetMouseButton(true);
		Engine.Step(1 / 30.0f);
		// One pressed frame shrinks the button to 0.8; once released, it passes 1.05 within 15
		// frames and is back at one after a second.
		Assert.Equal(0.8f, SettingsButton().localScale.x);

		Input.SetMouseButton(false);
		float largest = 0;
		for (int i = 0; i < 15; ++i)
		{
			Engine.Step(1 / 30.0f);
			largest = Mathf.Max(largest, SettingsButton().localScale.x);
		}
		Assert.True(largest > 1.05f);
		Run("wait 1");
		Assert.Equal(Vector3.one, SettingsButton().localScale);
	}

	[Fact]
	public void ShowListsTheButtonsWhereTheScreenPutsThem()
	{
		Run("load menu");
		Assert.Contains("Play  x 128-512  y 720-816", Run("show"));
		string shown = Run("screen 1280 1920", "show");
		// At 1280 by 1920 every rect doubles, so the click at 640, 960, twice 320, 480, hits Help.
		Assert.Contains("Play  x 256-1024  y 1440-1632", shown);
		Assert.Contains("Facebook text \"Facebook\"", shown);
		Assert.Contains("Clicked on Help", Run("click 640 960"));
	}
}
