using UnityEngine;

// The level being played: the one the map launched, and in the game scene the jelly left to clear.
public class LevelStateMachine : MonoBehaviour
{
	public static int levelIndex;
	public static string levelID;
	public static string levelFileName;

	public int nJelly;

	public void JellyCleared(Match3.Int2 pos)
	{
		nJelly--;
		if (nJelly == 0)
		{
			Debug.Log("Level " + levelIndex + " won");
			if (levelIndex >= PlayerProfile.progress)
			{
				PlayerProfile.progress = levelIndex + 1;
			}
			PlayerProfile.Save();
			Application.LoadLevel("map");
		}
	}
}
