using UnityEngine;
using System;
using System.Collections.Generic;

// The game's services: purchases to register, notifications, and the player's game on the server.
public class GameManager : SingletonManager<GameManager>
{
	public string[] m_iapItems;
	public List<HelpRequestData> m_helpRequests = new List<HelpRequestData>();
	public List<HelpRequestData> m_validatedHelpRequests = new List<HelpRequestData>();

	string m_lastSavedGame;

	// Registers the IAP items with the store once per install, or again when forced.
	public void CheckRegisteredItems(bool force)
	{
		if (!force && PlayerPrefs.GetInt("iapItemsRegistered", 0) == 1)
		{
			Log("IAP items already registered");
			return;
		}
		IAPManager.Instance.RegisterItems(m_iapItems);
		PlayerPrefs.SetInt("iapItemsRegistered", 1);
		Log("IAP items registered: " + m_iapItems.Length);
	}

	public static void SendNotification(string title, string message, DateTime when, bool sound)
	{
		Device.ScheduleNotification(title, message, when, sound);
	}

	public bool IsConnected()
	{
		return SignIn.isSignedIn;
	}

	// Sends the player's game to the server, unless not connected, or unchanged since the last save and not forced.
	public void SaveGameOnServer(bool force)
	{
		if (!IsConnected())
		{
			Log("Not connected: game not saved");
			return;
		}
		FriendPlayerData data = new FriendPlayerData();
		data.id = SignIn.playerId;
		data.name = SignIn.playerName;
		data.level = PlayerProfile.progress;
		for (int i = 0; i < PlayerProfile.MAX_LEVEL; ++i)
		{
			data.stars += PlayerProfile.GetStars(i);
		}
		string game = data.ToXML();
		if (!force && game == m_lastSavedGame)
		{
			Log("Game unchanged: not saved");
			return;
		}
		GameServer.SaveGame(data.id, game);
		m_lastSavedGame = game;
		Log("Game saved on server");
	}

	public void GetHelpRequests()
	{
		m_helpRequests = FetchHelpRequests(false);
		Log("Help requests: " + m_helpRequests.Count);
	}

	public void GetValidatedHelpRequests()
	{
		m_validatedHelpRequests = FetchHelpRequests(true);
		Log("Validated help requests: " + m_validatedHelpRequests.Count);
	}

	List<HelpRequestData> FetchHelpRequests(bool validated)
	{
		return GameServer.GetHelpRequests(SignIn.playerId, validated).ConvertAll(r => new HelpRequestData { friendId = r[0], friendLevel = int.Parse(r[1]) });
	}
}
