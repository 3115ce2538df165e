/*
 * Drives the debug scene's GUI panel with clicks and checks the log lines and the stub services
 * that its buttons reach. Press finds where the last frame's OnGUI drew a label, since Engine.Step
 * clears guiButtons just before OnGUI, and clicks that spot. The later tests set up and read back
 * state through the AppStore, Device, SignIn and GameServer test hooks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DebugPanelTests : PlayerTest
{
	// Clicks the panel's button of that label, where the last frame drew it.
	string Press(string label)
	{
		Rect r = Engine.guiButtons.Find(b => b.Value == label).Key;
		// GUI rects count y from the top and clicks count it from the bottom: a 40-high button at
		// y 100 on a 960-high screen is clicked at 960 - 100 - 20 = 840.
		return Run("click " + (r.x + r.width / 2) + " " + (Screen.height - r.y - r.height / 2));
	}

	[Fact]
	public void ThePanelWaitsForTheThreeManagers()
	{
		// Engine sends messages only to enabled behaviours, so a disabled GameManager never
		// initialises and the panel draws no buttons until it is enabled.
		GameManager.Instance.enabled = false;
		Assert.Contains("GameManager.Instance.m_isInit == false", Run("load debug"));
		Assert.Empty(Engine.guiButtons);

		GameManager.Instance.enabled = true;
		Run("wait 0.1");
		Assert.Equal(5, Engine.guiButtons.Count);
		UnityEngine.Object.Destroy(IAPManager.Instance);
		Assert.Contains("IAPManager.Instance == null", Run("wait 0.1"));
		Assert.Empty(Engine.guiButtons);
	}

	[Fact]
	public void IAPItemsAreRegisteredOnceUnlessForced()
	{
		Run("load debug");
		string log = Press("Register IAP Items NOT FORCE");
		Assert.Contains("Store: registered com.peanuts.lives, com.peanuts.spike, com.peanuts.woodstock", log);
		Assert.Contains("GameManager: IAP items registered: 3", log);
		// The whole log is compared, so a second unforced call writes only this line.
		Assert.Equal("GameManager: IAP items already registered\n", Press("Register IAP Items NOT FORCE"));
		Assert.Contains("GameManager: IAP items registered: 3", Press("Register IAP Items FORCE"));
	}

	[Fact]
	public void ConsumingAnItemNeedsItOwned()
	{
		Run("load debug");
		Assert.Contains("Consume test.other?False", Press("consume test.other"));
		AppStore.SetOwnedForTest("test.other");
		// Ownership covers a single consume, so the third press fails again.
		Assert.Contains("Consume test.other?True", Press("consume test.other"));
		Assert.Contains("Consume test.other?False", Press("consume test.other"));
	}

	[Fact]
	public void NotificationsAndToastsGoToTheDevice()
	{
		Run("load debug");
		Device.notifications.Clear();
		DateTime now = DateTime.Now;
		Assert.Contains("TITLE 3 / MESSAGE 3 (sound)", Press("Send notifications"));
		Assert.Equal(3, Device.notifications.Count);
		for (int i = 0; i < 3; ++i)
		{
			// Notification i is due about 5 * (i + 1) seconds after now, give or take a second.
			Assert.InRange((Device.notifications[i].Key - now).TotalSeconds, 5 * i + 4, 5 * i + 6);
		}
		Assert.Contains("Toast: TOAST CONTENT", Press("Show Toast"));
	}

	[Fact]
	public void TheSignedInPlayersGameGoesToTheServer()
	{
		Run("load debug", "wait 0.1");
		GameManager.Instance.SaveGameOnServer(true);
		Assert.Contains("Not connected: game not saved", Run());

		// Only the two requests for p1 count, and the log shows one of each kind, the validated
		// one being lucy's.
		SignIn.SignInForTest("p1", "Charlie");
		GameServer.AddHelpRequestForTest("p1", "linus", 4, false);
		GameServer.AddHelpRequestForTest("p1", "lucy", 6, true);
		GameServer.AddHelpRequestForTest("p2", "sally", 2, true);
		PlayerProfile.progress = 3;
		string log = Run("load map");
		Assert.Contains("GameManager: Help requests: 1\nGameManager: Validated help requests: 1\n", log);
		Assert.Contains("Server: saved the game of p1", log);
		Assert.Equal("lucy", GameManager.Instance.m_validatedHelpRequests[0].friendId);
		Assert.Equal(new FriendPlayerData { id = "p1", name = "Charlie", level = 3 }.ToXML(), GameServer.LoadGame("p1"));

		// An unforced save is skipped while the game is unchanged and goes through once progress
		// changes; a forced save writes even when nothing is new.
		GameManager.Instance.SaveGameOnServer(false);
		Assert.Contains("Game unchanged: not saved", Run());
		PlayerProfile.progress = 4;
		GameManager.Instance.SaveGameOnServer(false);
		Assert.Contains("<level>4</level>", GameServer.LoadGame("p1"));
		GameManager.Instance.SaveGameOnServer(true);
		Assert.Contains("Server: saved the game of p1", Run());
	}
}
