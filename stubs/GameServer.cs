// Stand-in for the game's server: keeps the saved games by player id and the players' help requests, in memory.
using System;
using System.Collections.Generic;

public static class GameServer
{
	static readonly Dictionary<string, string> s_games = new Dictionary<string, string>();
	static readonly List<string[]> s_helpRequests = new List<string[]>();

	public static void SaveGame(string playerId, string xml)
	{
		s_games[playerId] = xml;
		Console.WriteLine("Server: saved the game of " + playerId);
	}

	public static string LoadGame(string playerId)
	{
		string xml;
		return s_games.TryGetValue(playerId, out xml) ? xml : null;
	}

	// Each request: { friend id, friend level }, those validated by the friend or those still asked.
	public static List<string[]> GetHelpRequests(string playerId, bool validated)
	{
		return s_helpRequests.FindAll(r => r[0] == playerId && r[3] == validated.ToString()).ConvertAll(r => new string[] { r[1], r[2] });
	}

	// Tests only: help requests come from other players.
	public static void AddHelpRequestForTest(string playerId, string friendId, int friendLevel, bool validated)
	{
		s_helpRequests.Add(new string[] { playerId, friendId, friendLevel.ToString(), validated.ToString() });
	}
}
