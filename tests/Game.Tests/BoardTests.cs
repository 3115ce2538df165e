/*
 * Plays match-3 levels through PlayerTest's Run commands and checks the board they leave. Play
 * fixes the random seed and the level statics before loading the game scene. Swap turns two cells
 * into a screen drag between their candies. The static helpers read candies, masks and model
 * children from the single Match3 that Board finds. Most tests swap, then wait so that clears,
 * falls and bombs finish before any cell is checked.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BoardTests : PlayerTest
{
	/// <summary>
	/// Indexes the first Match3 found, so a scene without one throws here rather than failing an
	/// assertion.
	/// </summary>
	static Match3 Board { get { return (Match3)Object.FindObjectsOfType(typeof(Match3))[0]; } }

	static Match3.Candy Candy(int x, int y)
	{
		return Board.GetCandy(new Match3.Int2(x, y));
	}

	static Match3.MaskType Mask(int x, int y)
	{
		return Board.GetMask(new Match3.Int2(x, y)).type;
	}

	/// <summary>
	/// Child names in child order, so the mask checks compare ordered arrays; cell (2,5), for
	/// example, gives grid cell, Jelly, Ice.
	/// </summary>
	static List<string> Models(GameObject obj)
	{
		List<string> names = new List<string>();
		for (int i = 0; i < obj.transform.childCount; ++i)
		{
			names.Add(obj.transform.GetChild(i).name);
		}
		return names;
	}

	string Play(string level)
	{
		// A fixed seed deals the same board on every run, and the exact colours asserted below,
		// such as Orange at (5,1), depend on it.
		Random.seed = 3;
		LevelStateMachine.levelIndex = 1;
		LevelStateMachine.levelFileName = level;
		return Run("load game");
	}

	// Drags the candy at (x1, y1) onto (x2, y2).
	string Swap(int x1, int y1, int x2, int y2)
	{
		// Both points are the candies' world positions projected through the main camera, so the
		// drag starts on the first candy and ends on the second.
		Vector3 a = Camera.main.WorldToScreenPoint(Candy(x1, y1).obj.transform.position);
		Vector3 b = Camera.main.WorldToScreenPoint(Candy(x2, y2).obj.transform.position);
		return Run("drag " + a.x + " " + a.y + " " + b.x + " " + b.y);
	}

	[Fact]
	public void EveryCellGetsItsMaskAndCandyModels()
	{
		Assert.Contains("Match3: level level_ice, 7x7, jelly 5", Play("level_ice"));
		Assert.Empty(Models(Candy(0, 0).obj));
		Assert.Empty(Models(Candy(2, 3).obj));
		Assert.Equal(new[] { "Green" }, Models(Candy(1, 1).obj));
		Assert.Equal(new[] { "Grid cell 21", "Ice" }, Models(Board.GetMask(new Match3.Int2(1, 1)).obj));
		Assert.Equal(new[] { "Border 3" }, Models(Board.GetMask(new Match3.Int2(2, 2)).obj));
		Assert.Equal(new[] { "Grid cell 21", "Jelly", "Ice" }, Models(Board.GetMask(new Match3.Int2(2, 5)).obj));
		Assert.Equal(new[] { "Grid cell 21", "Jelly2", "Ice" }, Models(Board.GetMask(new Match3.Int2(4, 5)).obj));
		Assert.Equal(new[] { "Border 0", "Border 2" }, Models(Board.GetMask(new Match3.Int2(1, 0)).obj));
		Assert.Empty(Models(Board.GetMask(new Match3.Int2(0, 0)).obj));
		// Only names starting with J are kept, so this checks for exactly one jelly model whatever
		// else the cell holds.
		Assert.Equal(new[] { "Jelly" }, Models(Board.GetMask(new Match3.Int2(1, 4)).obj).FindAll(m => m.StartsWith("J")));
	}

	// No line of three of one colour is left on the board.
	static void AssertNoLine()
	{
		// Treats each cell as the start of a run of three along x and along y; the x + 2 and y + 2
		// bounds short-circuit before any read past the board's edge.
		for (int y = 0; y < Board.nY; ++y)
		{
			for (int x = 0; x < Board.nX; ++x)
			{
				Assert.False(x + 2 < Board.nX && Candy(x, y).type == Candy(x + 1, y).type && Candy(x, y).type == Candy(x + 2, y).type);
				Assert.False(y + 2 < Board.nY && Candy(x, y).type == Candy(x, y + 1).type && Candy(x, y).type == Candy(x, y + 2).type);
			}
		}
	}

	[Fact]
	public void ALineClearsThenCandiesFallAndSpawnUntilNoLineIsLeft()
	{
		Play("level_jelly");
		Assert.Contains("no line, the candies swap back", Swap(5, 1, 6, 1));
		Assert.Equal(Match3.CandyType.Orange, Candy(5, 1).type);
		Assert.Equal(Match3.CandyType.Yellow, Candy(6, 1).type);

		// Clearing row 3 lets this candy fall one row, so the same object, not a new one, must
		// turn up at (0,3).
		Match3.Candy above = Candy(0, 2);
		Assert.Contains("Match3: move 2,3 - 2,4", Swap(2, 3, 2, 4));
		Run("wait 0.3");
		// 0.3 seconds in, the refill at (0,0) is still above its cell, so spawned candies fall in
		// rather than appearing in place.
		Assert.True(Candy(0, 0).obj.transform.position.y > Board.GetMask(new Match3.Int2(0, 0)).obj.transform.position.y);
		Run("wait 10");
		// After the line clears, (0,3) still holds one jelly layer and (1,3) and (2,3) hold none,
		// which leaves 9 jelly on the board.
		Assert.Equal(Match3.MaskType.Jelly1, Mask(0, 3));
		Assert.Equal(Match3.MaskType.None, Mask(1, 3));
		Assert.Equal(Match3.MaskType.None, Mask(2, 3));
		Assert.Equal(9, Board.level.nJelly);
		Assert.Same(above, Candy(0, 3));
		for (int y = 0; y < Board.nY; ++y)
		{
			for (int x = 0; x < Board.nX; ++x)
			{
				Assert.NotEqual(Match3.CandyModifier.EmptyCell, Candy(x, y).modifier);
				// Precision 3 compares the y positions rounded to three decimals, so every candy
				// has settled onto its cell.
				Assert.Equal(Board.GetMask(new Match3.Int2(x, y)).obj.transform.position.y, Candy(x, y).obj.transform.position.y, 3);
			}
		}
		AssertNoLine();
	}

	// Each shipped level has a move on its first board, and no jelly under a blocker that is never destroyed.
	[Theory]
	[InlineData("level_jelly")]
	[InlineData("level_ice")]
	[InlineData("level_blockers")]
	[InlineData("level_bombs")]
	public void EachLevelStartsWithAMoveAndNoJellyUnderAMetalWall(string level)
	{
		// Tries a swap right and a swap up from each cell in turn until one is logged as a move.
		Play(level);
		string log = "";
		for (int y = 0; y < Board.nY; ++y)
		{
			for (int x = 0; x < Board.nX; ++x)
			{
				if (Candy(x, y).modifier == Match3.CandyModifier.MetalWall)
				{
					Assert.Equal(Match3.MaskType.None, Mask(x, y));
				}
				// log keeps the last swap's output; once it shows a move, no further swap is
				// tried, so the board that move changed is left alone.
				if (x + 1 < Board.nX && !log.Contains("Match3: move"))
				{
					log = Swap(x, y, x + 1, y);
				}
				if (y + 1 < Board.nY && !log.Contains("Match3: move"))
				{
					log = Swap(x, y, x, y + 1);
				}
			}
		}
		Assert.Contains("Match3: move", log);
	}

	[Fact]
	public void AWrappedCandyStrikesItsRowAndTheBombsItHitsGoOffTheStepAfter()
	{
		Play("board_bombs");
		Swap(2, 3, 2, 4);
		Run("wait 0.5");
		// Half a second in, the bombs at (5,3) and (6,3) and the jelly at (5,2) are still in
		// place.
		Assert.Equal(Match3.CandyModifier.SmallBomb, Candy(5, 3).modifier);
		Assert.Equal(Match3.CandyModifier.BigBomb, Candy(6, 3).modifier);
		Assert.Equal(Match3.MaskType.Jelly1, Mask(5, 2));

		// By the end the popping sound has played and the block x 4 to 6, y 1 to 5 has lost all
		// its masks, while (4,6) just past it keeps Jelly1.
		Assert.Contains("Sound: pu_popping_2nd on channel 1", Run("wait 10"));
		for (int y = 1; y <= 5; ++y)
		{
			for (int x = 4; x <= 6; ++x)
			{
				Assert.Equal(Match3.MaskType.None, Mask(x, y));
			}
		}
		Assert.Equal(Match3.MaskType.Jelly1, Mask(4, 6));
	}

	[Fact]
	public void AColourBombClearsTheMajorityColour()
	{
		Play("board_colourbomb");
		Swap(2, 3, 2, 4);
		Run("wait 10");
		for (int y = 0; y < Board.nY; ++y)
		{
			for (int x = 0; x < Board.nX; ++x)
			{
				Assert.NotEqual(Match3.CandyType.Green, Candy(x, y).type);
			}
		}
	}

	[Fact]
	public void AnIceBombBesideALineFreezesTheCellsAroundIt()
	{
		Play("board_icebomb");
		Swap(2, 3, 2, 4);
		Run("wait 10");
		// (4,2) is checked with IsIce rather than against one mask type.
		Assert.Equal(Match3.MaskType.Ice, Mask(2, 2));
		Assert.Equal(Match3.MaskType.Ice, Mask(4, 4));
		Assert.Equal(Match3.MaskType.IceJelly1, Mask(3, 4));
		Assert.Equal(Match3.MaskType.None, Mask(3, 3));
		Assert.Equal(Match3.MaskType.None, Mask(1, 3));
		Assert.True(Board.IsIce(new Match3.Int2(4, 2)));
	}

	[Fact]
	public void ABoardBombBesideALineClearsItsRowButTheMetalWall()
	{
		Play("board_boardbomb");
		Swap(2, 3, 2, 4);
		Run("wait 10");
		for (int x = 0; x < Board.nX; ++x)
		{
			// Every cell of row 4 loses its mask except x 4, where the MetalWall stays and keeps
			// its Jelly1.
			Assert.Equal(x == 4 ? Match3.MaskType.Jelly1 : Match3.MaskType.None, Mask(x, 4));
		}
		Assert.Equal(Match3.CandyModifier.MetalWall, Candy(4, 4).modifier);
	}

	[Fact]
	public void BlockersBesideALineLoseALayer()
	{
		Play("board_blockers");
		Swap(2, 2, 3, 2);
		Run("wait 10");
		Assert.Equal(Match3.CandyModifier.Meringe, Candy(1, 1).modifier);
		Assert.Equal(Match3.CandyModifier.Meringe2, Candy(2, 1).modifier);
		// This comparison uses enum order, so any modifier declared up to ColourBombWrapped
		// passes.
		Assert.True(Candy(0, 1).modifier <= Match3.CandyModifier.ColourBombWrapped);
		Assert.Equal(Match3.CandyModifier.EmptyCell, Candy(1, 3).modifier);
		Assert.Equal(Match3.CandyModifier.EmptyCell, Candy(2, 3).modifier);
		Assert.Equal(Match3.CandyModifier.None, Candy(0, 3).modifier);
	}

	[Fact]
	public void AStripeStopsAtABlockerThatKeepsItsJelly()
	{
		Play("board_blast");
		Swap(2, 3, 2, 4);
		Run("wait 0.5");
		// Half a second in, (3,3) still has Jelly1 but no Meringe, and (3,4) has no PawPrint.
		Assert.Equal(Match3.MaskType.Jelly1, Mask(3, 3));
		Assert.NotEqual(Match3.CandyModifier.Meringe, Candy(3, 3).modifier);
		Assert.NotEqual(Match3.CandyModifier.PawPrint, Candy(3, 4).modifier);
		Run("wait 10");
		Assert.Equal(Match3.MaskType.Jelly1, Mask(4, 3));
		Assert.Equal(Match3.CandyModifier.MetalWall, Candy(4, 3).modifier);
	}

	[Fact]
	public void ClearingTheLastJellyWinsTheLevel()
	{
		Play("board_win");
		Swap(2, 2, 3, 2);
		string log = Run("wait 3");
		// Clearing the last jelly logs the win, loads the map and stores progress 2, the level
		// after level 1.
		Assert.Contains("Level 1 won", log);
		Assert.Contains("MapManager::Init", log);
		Assert.Equal(2, PlayerPrefs.GetInt("progress", 0));

		// Winning level 1 again leaves the progress at 2.
		Play("board_win");
		Swap(2, 2, 3, 2);
		Run("wait 3");
		Assert.Equal(2, PlayerProfile.progress);
	}

	[Fact]
	public void HighlightsAndAnchorsPutCandiesWhereAsked()
	{
		Play("level_jelly");
		Match3.Int2 cell = new Match3.Int2(1, 1);
		Board.HighlightCells(new Match3.Int2[] { cell });
		// Highlighting puts the candy at z -1 and adds a Highlight model to its cell.
		Assert.Equal(-1, Candy(1, 1).obj.transform.position.z);
		Assert.Contains("Highlight", Models(Board.GetMask(cell).obj));
		Board.UnHighlightCells();
		// The wait runs whole frames, and each Engine.Step ends by flushing destroyed objects,
		// which unparents them, so the Highlight child has left the list.
		Run("wait 0.1");
		Assert.Equal(0, Candy(1, 1).obj.transform.position.z);
		Assert.DoesNotContain("Highlight", Models(Board.GetMask(cell).obj));

		Vector3 home = Candy(1, 1).obj.transform.position;
		Candy(1, 1).obj.transform.position = Vector3.zero;
		// ReAnchorCandies2 puts the candy back at once, while ReAnchorCandies needs the second of
		// waiting before its y matches to three decimals.
		Board.ReAnchorCandies2();
		Assert.Equal(home, Candy(1, 1).obj.transform.position);
		Candy(1, 1).obj.transform.position = Vector3.zero;
		Board.ReAnchorCandies();
		Run("wait 1");
		Assert.Equal(home.y, Candy(1, 1).obj.transform.position.y, 3);
	}
}
