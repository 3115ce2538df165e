/*
 * Picks which of five fixed aspect ratios the screen is closest to, in either orientation.
 */
using UnityEngine;

public class ScreenUtils
{
	public enum AspectRatio
	{
		RATIO_3_2,
		RATIO_4_3,
		RATIO_16_9,
		RATIO_16_10,
		RATIO_15_9,
	}

	/// <summary>
	/// Kept in the same order as AspectRatio, because the index found is cast to it.
	/// </summary>
	static readonly float[] s_ratios = { 3 / 2.0f, 4 / 3.0f, 16 / 9.0f, 16 / 10.0f, 15 / 9.0f };

	// The nearest of the ratios to the screen's long side / short side.
	public static AspectRatio GetAspectRatio()
	{
		float ratio = Mathf.Max(Screen.width, Screen.height) / Mathf.Min((float)Screen.width, Screen.height);
		int nearest = 0;
		for (int i = 1; i < s_ratios.Length; ++i)
		{
			if (Mathf.Abs(s_ratios[i] - ratio) < Mathf.Abs(s_ratios[nearest] - ratio))
			{
				nearest = i;
			}
		}
		return (AspectRatio)nearest;
	}
}
