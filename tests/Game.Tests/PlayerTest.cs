using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test boots the game anew, as a fresh run of the player would, drives it with the player's
// commands and reads what it prints.
public abstract class PlayerTest : IDisposable
{
	/// <summary>
	/// Tests share static state and the redirected console, so the assembly runs them one at a
	/// time.
	/// </summary>
	readonly TextWriter m_console = Console.Out;
	readonly StringWriter m_output = new StringWriter();
	int m_read;

	protected PlayerTest()
	{
		// Everything printed accumulates here until Dispose.
		Console.SetOut(m_output);
		PlayerPrefs.DeleteAll();
		PlayerProfile.Load();
		// Static state outlives a test, so it is reset before every boot.
		PlayerProfile.hasBeenLoaded = false;
		PlayerProfile.mapBlockerCleared = false;
		MapButtons.lastPlayedMapIndex = -1;
		LevelStateMachine.levelIndex = 0;
		LevelStateMachine.levelFileName = null;
		SignIn.SignOut();
		Screen.SetResolution(640, 960, false);
		Scenes.Boot();
	}

	// Runs the player's commands; what was printed since the last call.
	protected string Run(params string[] commands)
	{
		foreach (string command in commands)
		{
			Program.Run(command);
		}
		// m_read marks what was already returned, so each call yields only new output.
		string printed = m_output.ToString().Substring(m_read);
		m_read += printed.Length;
		// Any exception printed by the game fails the test.
		Assert.DoesNotContain("Exception", printed);
		return printed;
	}

	public void Dispose()
	{
		Console.SetOut(m_console);
	}
}
