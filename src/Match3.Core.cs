using UnityEngine;
using System.Collections.Generic;

// The core of the match-3 board: the level's cells, the player's moves and the cascade that follows.
// The blasts, bombs, jelly, highlights and models are in Match3.cs and Match3.Models.cs.
public partial class Match3 : MonoBehaviour
{
	public class Int2
	{
		public int x;
		public int y;

		public Int2(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}

	/// <summary>
	/// None is 0, so the colours are 1 to 6; TypeToIndex maps Red to 0.
	/// </summary>
	public enum CandyType
	{
		None,
		Red,
		Orange,
		Yellow,
		Green,
		Blue,
		Purple,
	}

	// In this order: the candies that fall and can be moved (up to Gobstopper, those that match up to
	// ColourBombWrapped), then the blockers (from Meringe).
	public enum CandyModifier
	{
		None,
		EmptyCell,
		Wrapped,
		SmallBomb,
		BigBomb,
		ColourBombWrapped,
		Gobstopper,
		/// <summary>
		/// Meringe to Meringe3 must stay in a row: DestroyCandy steps them down by one.
		/// </summary>
		Meringe,
		Meringe2,
		Meringe3,
		/// <summary>
		/// Each bomb must be followed by its triggered form: DestroyCandy adds one.
		/// </summary>
		IceBomb,
		IceBombTriggered,
		BoardBomb,
		BoardBombTriggered,
		Liquorice,
		FortuneCookie,
		CostumeContainer,
		MetalWall,
		PawPrint,
	}

	// In this order: a frozen cell is its unfrozen type + 3.
	public enum MaskType
	{
		None,
		Jelly1,
		Jelly2,
		Ice,
		IceJelly1,
		IceJelly2,
		/// <summary>
		/// The boundaries come after the jelly and ice, so IceBombBlast's "&lt;= Jelly2" leaves
		/// them out.
		/// </summary>
		Boundary,
		BoundaryFallThrough,
	}

	public class Candy
	{
		public CandyType type;
		public CandyModifier modifier;
		public GameObject obj;
		public bool destroyThis;
		public bool destroySpecial;
		public bool protectThis;
		public bool matchNearby;
		public bool animateOnAwake;
		public bool isBooster;
		public bool overrideSeed;
		public float deathDelay;
	}

	public class Mask
	{
		public MaskType type;
		public GameObject obj;
		public bool isHighlighted;
		public bool isSpawnPoint;
		public bool isExit;
		public bool isPortalAbove;
		public bool isPortalBelow;
		public bool canSpawnIngredients;
		public bool canSpawnGobstoppers;
		public bool canSpawnGobstoppers100;
		public bool canSpawnCookies;
		public bool canSpawnEggs;
		public bool canSpawnBombs;
	}

	public delegate void ArrayFunction(Int2 pos);

	const float SWAP_DURATION = 0.25f;
	// Level file codes; see ReadLevel.
	const string COLOUR_CODES = "*roygbp";
	/// <summary>
	/// Index in MODIFIER_CODES is the CandyModifier; each '?' holds a place that no level code
	/// writes.
	/// </summary>
	const string MODIFIER_CODES = "#.?sScq123i?x?lfkma";
	/// <summary>
	/// Index in MASK_CODES is the MaskType.
	/// </summary>
	const string MASK_CODES = ".jJikK#_";

	public GameObject candyDummy;
	public GameObject[] candyModels;
	public GameObject[] gridCellModels;
	public GameObject[] gridModels;
	public GameObject[] gridModels2;
	public GameObject[] levelEditorModels;
	public GameObject flameJet;
	public GameObject flameJet2;
	public GameObject flameJetHit;
	public GameObject silverFoilFX;
	public GameObject goldFoilFX;
	public GameObject squareBlast;
	public GameObject squareBlastBig;
	public Transform levelObjects;
	public LevelStateMachine level;
	public Vector2 cellSize = new Vector2(0.2f, 0.2f);
	public float stripeSpeed = 10.0f;
	public float stripeSpeed2 = 15.0f;
	public float SFXdurationPopping2 = 0.2f;
	public bool isLevelEditor;
	public bool isBot;

	public int nX;
	public int nY;
	Candy[,] candies;
	Mask[,] masks;
	int[] nCandies = new int[6];
	int nChocolate;
	CandyType targetType;
	Int2 colourBombPos;
	Int2 rowBlast2Pos;
	Int2 pressedCell;
	bool isPortrait;
	float screenHeight;
	float uiScale;
	bool isMoveHuman;
	bool wasChocolateCleared;
	bool bombTriggered;
	bool cascading;
	float nextArrayCheck;
	float nextCascadeStep;
	float nextMoveToAt;
	float nextSuggestion;
	float nextCBombDelay;
	float cBombDelay;
	float SFXnextPopping2;

	void Start()
	{
		isPortrait = Screen.height > Screen.width;
		screenHeight = Screen.height;
		uiScale = UI.GetUIScale();
		// levelFileName must name a text resource; a missing one throws here.
		ReadLevel(((TextAsset)Resources.Load(LevelStateMachine.levelFileName)).text);
		ArrayFcn(pos =>
		{
			// Jelly and iced jelly count as one each, whatever their layers.
			if (GetMask(pos).type != MaskType.None && GetMask(pos).type != MaskType.Ice && !IsBoundary(pos))
			{
				level.nJelly++;
			}
			CreateCandyModel(pos);
			CreateMaskModel(pos);
		});
		Debug.Log("Match3: level " + LevelStateMachine.levelFileName + ", " + nX + "x" + nY + ", jelly " + level.nJelly);
	}

	// A level file has one line a row (row 0 at the top) and two characters a cell: the candy, then the mask.
	// Candy: r o y g b p a candy of that colour, * a random colour, R O Y G B P a wrapped candy of that colour,
	//   s small bomb, S big bomb, c colour bomb, q gobstopper, 1 2 3 meringue of 1 to 3 layers (these hold
	//   a candy of a random colour), i ice bomb, x board bomb, l liquorice, f fortune cookie, k costume
	//   container, m metal wall, a chocolate (paw print), . an empty cell, # nothing (on a boundary).
	// Mask: . none, + spawn point, j jelly, J double jelly, i ice, k iced jelly, K iced double jelly,
	//   # boundary, _ boundary the candies fall through.
	void ReadLevel(string text)
	{
		string[] rows = text.Trim().Split('\n');
		nY = rows.Length;
		// Width comes from the first row: 18 characters give 9 columns. Trim keeps a '\r' from
		// counting as half a cell. Every row needs at least 2 * nX characters.
		nX = rows[0].Trim().Length / 2;
		candies = new Candy[nX, nY];
		masks = new Mask[nX, nY];
		for (int y = 0; y < nY; ++y)
		{
			for (int x = 0; x < nX; ++x)
			{
				char candyCode = rows[y][2 * x];
				char maskCode = rows[y][2 * x + 1];
				Candy candy = candies[x, y] = new Candy();
				int colour = COLOUR_CODES.IndexOf(char.ToLower(candyCode));
				if (colour >= 0)
				{
					candy.modifier = char.IsUpper(candyCode) ? CandyModifier.Wrapped : CandyModifier.None;
				}
				else
				{
					candy.modifier = (CandyModifier)MODIFIER_CODES.IndexOf(candyCode);
				}
				// 0 is '*', a random colour.
				if (colour > 0)
				{
					candy.type = (CandyType)colour;
				}
				else if (colour == 0 || candy.modifier >= CandyModifier.SmallBomb && candy.modifier <= CandyModifier.Meringe3)
				{
					candy.type = RandomColour(x, y);
				}
				masks[x, y] = new Mask();
				masks[x, y].isSpawnPoint = maskCode == '+';
				masks[x, y].type = maskCode == '+' ? MaskType.None : (MaskType)MASK_CODES.IndexOf(maskCode);
			}
		}
	}

	// A colour that makes no line with the two candies on the left or the two above.
	CandyType RandomColour(int x, int y)
	{
		CandyType type;
		do
		{
			// Random.Range with ints leaves out 7, so 1 to 6.
			type = (CandyType)Random.Range(1, 7);
		}
		// Rows are read top down and left to right, so the cells to the left and above are already
		// set. Boundaries and empty cells have type None and never match. At most two colours are
		// barred, so the loop ends.
		while (x > 1 && candies[x - 1, y].type == type && candies[x - 2, y].type == type
			|| y > 1 && candies[x, y - 1].type == type && candies[x, y - 2].type == type);
		return type;
	}

	void Update()
	{
		// No input is taken while a cascade step is waiting.
		if (Time.time < nextCascadeStep)
		{
			return;
		}
		if (cascading)
		{
			cascading = CascadeStep();
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			pressedCell = CellAtMouse();
		}
		if (Input.GetMouseButtonUp(0) && pressedCell != null)
		{
			Int2 releasedCell = CellAtMouse();
			// Only cells side by side swap: a diagonal or the same cell gives a distance of 2 or
			// 0.
			if (releasedCell != null && Mathf.Abs(releasedCell.x - pressedCell.x) + Mathf.Abs(releasedCell.y - pressedCell.y) == 1)
			{
				TrySwap(pressedCell, releasedCell);
			}
			pressedCell = null;
		}
	}

	// The cell under the mouse, or null.
	Int2 CellAtMouse()
	{
		Camera camera = Camera.main;
		Vector3 mouse = Input.mousePosition;
		// Half a cell in screen pixels, from the x axis; cells are taken as square.
		float halfCell = (camera.WorldToScreenPoint(new Vector3(cellSize.x, 0, 0)).x - camera.WorldToScreenPoint(Vector3.zero).x) * 0.5f;
		Int2 found = null;
		ArrayFcn(pos =>
		{
			Vector3 cell = camera.WorldToScreenPoint(IndexToWorld(pos));
			if (Mathf.Abs(cell.x - mouse.x) <= halfCell && Mathf.Abs(cell.y - mouse.y) <= halfCell)
			{
				found = pos;
			}
		});
		return found;
	}

	// The move is made when the swap makes a line; otherwise the candies swap back.
	void TrySwap(Int2 a, Int2 b)
	{
		if (!IsMoveable(a) || !IsMoveable(b))
		{
			return;
		}
		SwapCandies(a, b);
		// Any line on the board makes the move, not only one through a or b.
		if (MarkMatches())
		{
			Debug.Log("Match3: move " + a.x + "," + a.y + " - " + b.x + "," + b.y);
			isMoveHuman = true;
			cascading = true;
			nextCascadeStep = Time.time + SWAP_DURATION;
		}
		else
		{
			Debug.Log("Match3: no line, the candies swap back");
			SwapCandies(a, b);
		}
	}

	void SwapCandies(Int2 a, Int2 b)
	{
		Candy candy = candies[a.x, a.y];
		candies[a.x, a.y] = candies[b.x, b.y];
		candies[b.x, b.y] = candy;
		// Each cell's new candy is anchored at its cell.
		SetCandyPos(b, a);
		SetCandyPos(a, b);
	}

	// One step of the cascade: the specials marked go off, the marked candies are destroyed, candies fall
	// and spawn, and new lines are marked. True while anything happened.
	bool CascadeStep()
	{
		List<Int2> marked = new List<Int2>();
		ArrayFcn(pos =>
		{
			CandyModifier modifier = GetCandy(pos).modifier;
			if (GetCandy(pos).destroyThis || modifier == CandyModifier.IceBombTriggered || modifier == CandyModifier.BoardBombTriggered)
			{
				marked.Add(pos);
			}
		});
		bool busy = marked.Count > 0;
		foreach (Int2 pos in marked)
		{
			// A protected special is kept only until the step after it was hit.
			GetCandy(pos).protectThis = false;
			// A wrapped candy hit goes off across its row and stays as a plain candy.
			if (GetCandy(pos).modifier == CandyModifier.Wrapped && GetCandy(pos).destroyThis)
			{
				GetCandy(pos).modifier = CandyModifier.None;
				RowBlast(pos);
				RowBlastFX(pos);
			}
			TriggerBombs(pos);
		}
		ArrayFcn(pos => busy |= SearchAndDestroy(pos));
		busy |= Fall();
		busy |= MarkMatches();
		// Max keeps a later time set during this step.
		nextCascadeStep = Mathf.Max(nextCascadeStep, Time.time + SWAP_DURATION);
		return busy;
	}

	// Candies fall into the empty cells below them (through the fall-through boundaries), and the spawn points drop new ones from just above them.
	bool Fall()
	{
		bool moved = false;
		for (bool again = true; again; )
		{
			again = false;
			// Bottom up, so a column settles by one cell a pass; row 0 has nothing above it.
			for (int y = nY - 1; y > 0; --y)
			{
				for (int x = 0; x < nX; ++x)
				{
					Int2 above = new Int2(x, y - 1);
					// Candies are pulled through fall-through boundaries from the first cell above
					// them, but never from above row 0.
					while (above.y > 0 && GetMask(above).type == MaskType.BoundaryFallThrough)
					{
						above.y--;
					}
					if (IsEmpty(new Int2(x, y)) && IsMoveable(above))
					{
						SwapCandies(above, new Int2(x, y));
						again = moved = true;
					}
				}
			}
			ArrayFcn(pos =>
			{
				if (GetMask(pos).isSpawnPoint && IsEmpty(pos))
				{
					GetCandy(pos).type = (CandyType)Random.Range(1, 7);
					GetCandy(pos).modifier = CandyModifier.None;
					GetCandy(pos).animateOnAwake = true;
					// The new candy starts one cell above so it drops in.
					GetCandy(pos).obj.transform.position = IndexToWorld(new Int2(pos.x, pos.y - 1));
					CreateCandyModel(pos, SWAP_DURATION);
					// Another pass lets a spawned candy fall on into cells below.
					again = moved = true;
				}
			});
		}
		return moved;
	}

	// Marks the lines of three or more matchable candies of one colour, and the blockers beside them.
	bool MarkMatches()
	{
		bool found = false;
		ArrayFcn(pos =>
		{
			// A candy in both a row and a column is marked once.
			if (IsInLine(pos, 1, 0) || IsInLine(pos, 0, 1))
			{
				GetCandy(pos).destroyThis = found = true;
				foreach (Int2 next in Neighbours(pos))
				{
					if (IsValidIndex(next) && IsDestroyedByNearbyMatch(next))
					{
						GetCandy(next).matchNearby = true;
					}
				}
			}
		});
		return found;
	}

	bool IsInLine(Int2 pos, int dx, int dy)
	{
		int length = 1;
		for (int s = -1; s <= 1; s += 2)
		{
			// Counts the same-coloured matchable candies on both sides; "R R [R]" gives 3. An
			// unmatchable pos stays at 1.
			for (Int2 p = new Int2(pos.x + s * dx, pos.y + s * dy); IsMatchable(p) && IsMatchable(pos) && GetCandy(p).type == GetCandy(pos).type; p = new Int2(p.x + s * dx, p.y + s * dy))
			{
				length++;
			}
		}
		return length >= 3;
	}

	Int2[] Neighbours(Int2 pos)
	{
		// Left, right, up (row 0 is the top), down: CreateEdge numbers the sides in this order.
		// The cells may be off the board; IsBoundary checks the bounds first.
		return new Int2[] { new Int2(pos.x - 1, pos.y), new Int2(pos.x + 1, pos.y), new Int2(pos.x, pos.y - 1), new Int2(pos.x, pos.y + 1) };
	}

	// Takes one layer off: meringue to the candy inside, ice bomb and board bomb to triggered; anything else
	// leaves the cell, and the jelly under it loses a layer. Ice takes the hit before the candy in it.
	void DestroyCandy(Int2 pos)
	{
		Candy candy = GetCandy(pos);
		// Flags are cleared even when the cell takes no damage, so it is not handled again.
		candy.destroyThis = candy.destroySpecial = candy.matchNearby = false;
		if (IsBoundary(pos) || candy.modifier == CandyModifier.EmptyCell || IsInvincible(pos))
		{
			return;
		}
		// Ice takes the hit; the jelly and candy under it are untouched.
		if (IsIce(pos))
		{
			UnFreeze(pos);
			return;
		}
		// The jelly goes first, before the modifier changes.
		RemoveJellyAt(pos, pos);
		switch (candy.modifier)
		{
		case CandyModifier.Meringe3:
		case CandyModifier.Meringe2:
			candy.modifier--;
			break;
		case CandyModifier.Meringe:
			// A meringue with no candy inside leaves the cell empty.
			candy.modifier = candy.type == CandyType.None ? CandyModifier.EmptyCell : CandyModifier.None;
			break;
		case CandyModifier.IceBomb:
		case CandyModifier.BoardBomb:
			candy.modifier++;
			break;
		default:
			candy.type = CandyType.None;
			candy.modifier = CandyModifier.EmptyCell;
			break;
		}
		CreateCandyModel(pos);
	}

	// Marks the cell as hit by a special candy, and the chocolate beside it; a special candy hit is kept to go off next step.
	bool DestroyedBySpecialCandy(Int2 pos)
	{
		Candy candy = GetCandy(pos);
		candy.destroySpecial = true;
		foreach (Int2 next in Neighbours(pos))
		{
			if (IsValidIndex(next) && IsDestroyedByNearbyBlast(next))
			{
				GetCandy(next).destroyThis = true;
			}
		}
		if (candy.modifier >= CandyModifier.Wrapped && candy.modifier <= CandyModifier.ColourBombWrapped)
		{
			candy.protectThis = true;
			return true;
		}
		return false;
	}

	void IceBombBlast(Int2 pos)
	{
		// The 3 x 3 cells around pos.
		for (int y = pos.y - 1; y <= pos.y + 1; ++y)
		{
			for (int x = pos.x - 1; x <= pos.x + 1; ++x)
			{
				Int2 p = new Int2(x, y);
				// Only unfrozen cells freeze: Jelly2 (2) becomes IceJelly2 (5). Ice and boundaries
				// are skipped.
				if (IsValidIndex(p) && GetMask(p).type <= MaskType.Jelly2)
				{
					GetMask(p).type += 3;
					CreateMaskModel(p);
				}
			}
		}
	}

	void UnFreeze(Int2 pos)
	{
		if (IsIce(pos))
		{
			GetMask(pos).type -= 3;
			CreateMaskModel(pos);
		}
	}

	void BoardBombBlast(Int2 pos)
	{
		RowBlast(pos, true);
		RowBlastFX2(pos);
	}

	void ColourBombBlast(Int2 pos)
	{
		if (IsMatchable(pos) && GetCandy(pos).type == targetType)
		{
			GetCandy(pos).destroyThis = true;
			DestroyedBySpecialCandy(pos);
		}
	}

	void PlayCBombAnim(CandyType type)
	{
		ArrayFcn(pos =>
		{
			if (IsMatchable(pos) && GetCandy(pos).type == type)
			{
				Object.Instantiate(squareBlast, IndexToWorld(pos), Quaternion.identity);
			}
		});
	}

	// Counts the candies of each colour into nCandies, from the first cell.
	void CountCandies(Int2 pos)
	{
		// Resets on the first cell, so this is for ArrayFcn; ReArrayFcn visits (0,0) last and
		// would wipe the count.
		if (pos.x == 0 && pos.y == 0)
		{
			nCandies = new int[6];
		}
		if (IsMatchable(pos))
		{
			nCandies[TypeToIndex(GetCandy(pos).type)]++;
		}
	}

	public Candy GetCandy(Int2 pos)
	{
		return candies[pos.x, pos.y];
	}

	public Mask GetMask(Int2 pos)
	{
		return masks[pos.x, pos.y];
	}

	// Cells are cellSize apart around the board's object, row 0 at the top.
	Vector3 IndexToWorld(Int2 pos)
	{
		// Centred on the board's object: with 9 columns of 0.16, column 0 is at x -0.64 and column
		// 8 at x +0.64.
		return transform.position + new Vector3((pos.x - (nX - 1) * 0.5f) * cellSize.x, ((nY - 1) * 0.5f - pos.y) * cellSize.y, 0);
	}

	void ArrayFcn(ArrayFunction f)
	{
		// Row by row from the top, left to right; ReArrayFcn goes the other way.
		for (int y = 0; y < nY; ++y)
		{
			for (int x = 0; x < nX; ++x)
			{
				f(new Int2(x, y));
			}
		}
	}

	void ReArrayFcn(ArrayFunction f)
	{
		for (int y = nY - 1; y >= 0; --y)
		{
			for (int x = nX - 1; x >= 0; --x)
			{
				f(new Int2(x, y));
			}
		}
	}

	bool IsBoundary(Int2 pos)
	{
		// Off-board positions count as boundary and are tested before masks is indexed.
		return pos.x < 0 || pos.y < 0 || pos.x >= nX || pos.y >= nY
			|| GetMask(pos).type == MaskType.Boundary || GetMask(pos).type == MaskType.BoundaryFallThrough;
	}

	bool IsValidIndex(Int2 pos)
	{
		return !IsBoundary(pos);
	}

	bool IsEmpty(Int2 pos)
	{
		return !IsBoundary(pos) && GetCandy(pos).modifier == CandyModifier.EmptyCell;
	}

	bool IsMatchable(Int2 pos)
	{
		// Gobstoppers move but never match.
		return !IsBoundary(pos) && GetCandy(pos).type != CandyType.None
			&& GetCandy(pos).modifier != CandyModifier.EmptyCell && GetCandy(pos).modifier <= CandyModifier.ColourBombWrapped;
	}

	bool IsMoveable(Int2 pos)
	{
		return !IsBoundary(pos) && GetCandy(pos).type != CandyType.None && !IsIce(pos)
			&& GetCandy(pos).modifier != CandyModifier.EmptyCell && GetCandy(pos).modifier <= CandyModifier.Gobstopper;
	}

	bool IsInvincible(Int2 pos)
	{
		return GetCandy(pos).modifier == CandyModifier.MetalWall;
	}

	bool ProtectsJelly(Int2 pos)
	{
		return GetCandy(pos).modifier >= CandyModifier.Meringe;
	}

	bool CanStopStripes(Int2 pos)
	{
		return ProtectsJelly(pos);
	}

	int TypeToIndex(CandyType type)
	{
		// None gives -1.
		return (int)type - 1;
	}

	// Candy models: 0-5 the candies by colour, then six a kind for Wrapped to Gobstopper (6-35), then one a
	// blocker from Meringe (36-47), and 48 an empty cell. 52-56 and 80 are the mask models.
	int GetLookupIndex(Candy candy)
	{
		// An uncoloured candy with no blocker shows as the empty cell.
		if (candy.modifier == CandyModifier.EmptyCell || candy.type == CandyType.None && candy.modifier <= CandyModifier.Gobstopper)
		{
			return 48;
		}
		if (candy.modifier <= CandyModifier.Gobstopper)
		{
			// A wrapped blue candy: (2 - 1) * 6 + (5 - 1) = 10.
			return (candy.modifier == CandyModifier.None ? 0 : (int)candy.modifier - 1) * 6 + TypeToIndex(candy.type);
		}
		// Metal wall: 36 + (17 - 7) = 46.
		return 36 + candy.modifier - CandyModifier.Meringe;
	}

	// Anchors b's candy at b's cell; TranslateCandy takes it there.
	void SetCandyPos(Int2 a, Int2 b)
	{
		TranslateCandy translator = GetTranslator(b);
		if (translator)
		{
			translator.anchor = IndexToWorld(b);
		}
	}

	void SetCandyPos2(Int2 a, Int2 b)
	{
		PlaceCandy(b, 0);
	}

	void SetCandyPos3(Int2 a, Int2 b)
	{
		PlaceCandy(b, -1);
	}

	// Puts the candy on its cell at once, at that z.
	void PlaceCandy(Int2 pos, float z)
	{
		Vector3 position = IndexToWorld(pos);
		position.z = z;
		GetCandy(pos).obj.transform.position = position;
		if (GetTranslator(pos))
		{
			// The anchor moves too, so TranslateCandy keeps the candy on the cell.
			GetTranslator(pos).anchor = position;
		}
	}

	void CreateMaskDummy(Int2 pos)
	{
		// Made once a cell and reused.
		if (!GetMask(pos).obj)
		{
			GetMask(pos).obj = new GameObject("mask " + pos.x + "," + pos.y);
			GetMask(pos).obj.transform.position = IndexToWorld(pos);
			GetMask(pos).obj.transform.parent = levelObjects;
		}
	}

	// Border models on the sides of a cell that face a boundary: 0 left, 1 right, 2 top, 3 bottom.
	void CreateEdge(Int2 pos)
	{
		// Boundary cells get no border of their own.
		if (IsBoundary(pos))
		{
			return;
		}
		Int2[] sides = Neighbours(pos);
		for (int i = 0; i < sides.Length; ++i)
		{
			if (IsBoundary(sides[i]))
			{
				SpawnBorderModel(pos, pos, i);
			}
		}
	}
}
