/*
 * Keeps the player's progress, lives, items, blocker state and sound volume in static fields; Load
 * copies them from PlayerPrefs and Save writes them back. Stars are not held here, since GetStars
 * reads PlayerPrefs on each call.
 */
using UnityEngine;

// The saved player, kept in PlayerPrefs.
public static class PlayerProfile
{
	public const int MIN_LEVEL = 1;
	public const int MAX_LEVEL = 45;

	public static int progress;
	public static int nLives = 5;
	public static int itemSpike;
	public static int itemWoodstock;
	public static int blockerLevel = -1;
	public static int blockerProgress = -1;
	public static bool mapBlockerCleared;
	public static float soundVolume = 1;
	public static float cameraScale = 1;
	public static bool hasBeenLoaded;

	// The stars won on a level (0 to 3), levelIndex from 0.
	public static int GetStars(int levelIndex)
	{
		// A stored count above 3 is capped, so 5 gives 3, and a level never stored gives 0.
		return Mathf.Min(3, PlayerPrefs.GetInt("stars" + levelIndex, 0));
	}

	public static void Load()
	{
		// These defaults match the field initializers, so a fresh install loads the same values
		// the fields held before any Load.
		progress = PlayerPrefs.GetInt("progress", 0);
		nLives = PlayerPrefs.GetInt("nLives", 5);
		itemSpike = PlayerPrefs.GetInt("itemSpike", 0);
		itemWoodstock = PlayerPrefs.GetInt("itemWoodstock", 0);
		blockerLevel = PlayerPrefs.GetInt("blockerLevel", -1);
		blockerProgress = PlayerPrefs.GetInt("blockerProgress", -1);
		soundVolume = PlayerPrefs.GetFloat("soundVolume", 1);
		hasBeenLoaded = true;
		Debug.Log("PlayerProfile loaded: progress " + progress);
	}

	public static void Save()
	{
		PlayerPrefs.SetInt("progress", progress);
		PlayerPrefs.SetInt("nLives", nLives);
		PlayerPrefs.SetInt("itemSpike", itemSpike);
		PlayerPrefs.SetInt("itemWoodstock", itemWoodstock);
		PlayerPrefs.SetInt("blockerLevel", blockerLevel);
		PlayerPrefs.SetInt("blockerProgress", blockerProgress);
		PlayerPrefs.SetFloat("soundVolume", soundVolume);
		// Writes the prefs to disk now, rather than leaving them until Unity next saves them on
		// quit.
		PlayerPrefs.Save();
	}
}
