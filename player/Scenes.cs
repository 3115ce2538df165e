/*
 * Builds each scene's objects in code and the object kept across scenes. Boot makes that object
 * and hands Load to Engine as its scene loader, and Load lays out one scene by name. Every node
 * made without a parent starts inactive and is recorded in s_roots. Nothing in a scene is switched
 * on until Activate turns all of them on together at the end. Each load also makes a Prefabs root
 * holding the templates the scene's components are given, and takes it out of s_roots so those
 * templates stay inactive. The art is drawn as blank quads sized in world units.
 */
using UnityEngine;
using System.Collections.Generic;

// Lays out each scene as the editor's scene file holds it, with blank quads for the art,
// and the boot object that is kept across scenes.
public static class Scenes
{
	/// <summary>
	/// The scene names Program.Run accepts for its load command; Load's switch handles the same
	/// four.
	/// </summary>
	public static readonly string[] names = { "menu", "map", "game", "debug" };
	// The map's 45 levels play these boards in turn.
	static readonly string[] LEVEL_FILES = { "level_jelly", "level_ice", "level_blockers", "level_bombs" };
	/// <summary>
	/// Ordered as CandyType from Red to Purple, so colour index 0 to 5 is the candy type minus one,
	/// as Match3.TypeToIndex gives it.
	/// </summary>
	static readonly string[] COLOURS = { "Red", "Orange", "Yellow", "Green", "Blue", "Purple" };
	/// <summary>
	/// Name prefixes for the six rows of six candy models, in the order of GetLookupIndex: plain
	/// candies first, then Wrapped to Gobstopper.
	/// </summary>
	static readonly string[] CANDY_KINDS = { "", "Wrapped ", "SmallBomb ", "BigBomb ", "ColourBomb ", "Gobstopper " };
	/// <summary>
	/// One name a blocker model, 36 to 47, in the order of CandyModifier from Meringe to PawPrint,
	/// twelve of each.
	/// </summary>
	static readonly string[] BLOCKERS = { "Meringe", "Meringe2", "Meringe3", "IceBomb", "IceBombTriggered", "BoardBomb", "BoardBombTriggered", "Liquorice", "FortuneCookie", "CostumeContainer", "MetalWall", "PawPrint" };

	// The map's art is drawn one image pixel a screen pixel at 640 x 960, where the map camera shows 1.8 units.
	const float MAP_ART_SCALE = 1.8f / 960 * 100;

	/// <summary>
	/// Destroyed and rebuilt by each Boot, and marked DontDestroyOnLoad so scene loads keep it.
	/// </summary>
	static GameObject s_boot;
	/// <summary>
	/// Parentless nodes made since the last Activate; they wait inactive until the scene is
	/// complete.
	/// </summary>
	static List<GameObject> s_roots = new List<GameObject>();
	/// <summary>
	/// The current load's Prefabs root, set by Load before any scene builder runs; the builders put
	/// their templates under it.
	/// </summary>
	static Transform s_prefabs;

	// The boot object (GameManager, SocialManager, IAPManager), made again when the game is booted again.
	public static void Boot()
	{
		// Booting again replaces the old boot object rather than adding a second set of managers.
		if (s_boot != null)
		{
			Object.Destroy(s_boot);
		}
		Engine.sceneLoader = Load;
		// Made as a root, so it stays inactive and in s_roots until the Activate at the end of
		// Boot.
		s_boot = Node(null, "Boot", Vector3.zero);
		// These product ids are what GameManager.CheckRegisteredItems hands to IAPManager for
		// registering.
		s_boot.AddComponent<GameManager>().m_iapItems = new string[] { "com.peanuts.lives", "com.peanuts.spike", "com.peanuts.woodstock" };
		s_boot.AddComponent<SocialManager>();
		s_boot.AddComponent<IAPManager>();
		Object.DontDestroyOnLoad(s_boot);
		Activate();
	}

	static void Load(string name)
	{
		// Made first, as a root, so the builders below can parent their templates to it.
		s_prefabs = Node(null, "Prefabs", Vector3.zero).transform;
		switch (name)
		{
		case "menu": Menu(); break;
		case "map": Map(); break;
		case "game": Game(); break;
		case "debug": DebugPanel(); break;
		}
		// Taken out before Activate, so the Prefabs root and its templates are left inactive while
		// the scene's other roots are switched on.
		s_roots.Remove(s_prefabs.gameObject);
		Activate();
	}

	static void Menu()
	{
		// An orthographic size of 1 shows 2 units of height.
		MakeCamera(1.0f);
		GameObject menuObject = Node(null, "MainMenu", Vector3.zero);
		MainMenu menu = menuObject.AddComponent<MainMenu>();
		Renderer[] buttons = new Renderer[5];
		BitmapText[] texts = new BitmapText[5];
		string[] labels = { "Play", "Settings", "Help", "More", "Facebook" };
		for (int i = 0; i < labels.Length; ++i)
		{
			// Buttons of 0.8 by 0.2 units, stacked 0.3 apart from y 0.6: Play at 0.6 down to
			// Facebook at -0.6.
			buttons[i] = Quad(menuObject.transform, labels[i], 0.8f, 0.2f, new Vector3(0, 0.6f - 0.3f * i, 0)).renderer;
			texts[i] = Text(buttons[i].transform, labels[i], 0.05f);
		}
		menu.default_Play = buttons[0];
		menu.default_Settings = buttons[1];
		menu.default_Help = buttons[2];
		menu.default_More = buttons[3];
		menu.default_Facebook = buttons[4];
		menu.default_PlayText = texts[0];
		menu.default_SettingsText = texts[1];
		menu.default_HelpText = texts[2];
		menu.default_MoreText = texts[3];
		menu.default_FacebookText = texts[4];
	}

	static void Map()
	{
		// A size of 0.9 shows 1.8 units of height, the figure MAP_ART_SCALE is worked from.
		MakeCamera(0.9f);
		GameObject root = Node(null, "MapManager", Vector3.zero);
		MapManager manager = root.AddComponent<MapManager>();
		Transform levelsRoot = Node(Node(root.transform, "Maps", Vector3.zero).transform, "LevelsRoot", Vector3.zero).transform;
		manager.m_items = new List<MapItem>();
		for (int m = 0; m < 3; ++m)
		{
			GameObject itemObject = Node(levelsRoot, "Map " + (m + 1), Vector3.zero);
			MapItem item = itemObject.AddComponent<MapItem>();
			item.m_background = Animation(itemObject.transform, "Background", "map" + (m + 1));
			// MAP_ART_SCALE is 1.8 / 960 * 100 = 0.1875; at AnimationManager's 100 pixels a unit,
			// a 960-pixel image is 9.6 units, and scaled by 0.1875 it spans 1.8 units, the
			// camera's full height.
			item.m_background.transform.localScale = new Vector3(MAP_ART_SCALE, MAP_ART_SCALE, 1);
			item.m_path = Animation(itemObject.transform, "Path", "path");
			item.m_path.transform.localScale = new Vector3(MAP_ART_SCALE, MAP_ART_SCALE, 1);
			// The path starts hidden.
			item.m_path.gameObject.SetActive(false);
			item.m_character = Animation(itemObject.transform, "Character", "character");
			// The sidekick alternates sides: even maps put it at x 0.35, odd maps at -0.35,
			// mirrored by the -1 x scale on the next line.
			item.m_sidekickPos = Node(itemObject.transform, "SidekickPos", new Vector3(m % 2 == 0 ? 0.35f : -0.35f, -0.6f, 0));
			item.m_sidekickPos.transform.localScale = new Vector3(m % 2 == 0 ? 1 : -1, 1, 1);
			item.m_levelFiles = new Object[15];
			for (int i = 0; i < 15; ++i)
			{
				// Level numbers run on across maps: map m's slot i is level 15m + i + 1, so map 2
				// slot 14 is level 45, whose file is LEVEL_FILES[44 % 4], level_jelly.
				item.m_levelFiles[i] = Resources.Load(LevelFile(15 * m + i + 1));
			}
			manager.m_items.Add(item);
		}
		// The level button templates sit under the inactive Prefabs root, and the unlocked one is
		// the largest.
		manager.m_unlockedLevelPrefab = LevelButton("Unlocked level", 0.14f);
		manager.m_finishedLevelPrefab = LevelButton("Finished level", 0.12f);
		manager.m_aheadLevelPrefab = LevelButton("Level ahead", 0.12f);
		manager.m_facebookIconPrefab = Quad(s_prefabs, "Face", 0.06f, 0.06f, Vector3.zero);

		manager.m_snoopy = Animation(root.transform, "Snoopy", "snoopy");
		// The node itself gets a quad so it has a renderer for ClickableAnimation to test the
		// mouse against; the animation's parts are only its children.
		AddQuad(manager.m_snoopy.gameObject, 0.15f, 0.2f);
		manager.m_snoopy.gameObject.AddComponent<RandomAnim>();
		manager.m_snoopy.gameObject.AddComponent<ClickableAnimation>();
		manager.m_woodstock = Animation(root.transform, "Woodstock", "woodstock");
		manager.m_spike = Animation(root.transform, "Spike", "spike_idle");
		manager.m_snoopyAnimations = Detective(DetectiveCharacter.SNOOPY, "snoopy", "snoopy_dance", "snoopy_idle");
		manager.m_spikeAnimations = Detective(DetectiveCharacter.SPIKE, "spike", "spike_wave", "spike_idle");
		GameObject fonts = Node(root.transform, "Fonts", Vector3.zero);
		// Both fonts are components on the same object.
		manager.m_finishedFont = fonts.AddComponent<ImportFNT>();
		manager.m_unlockedFont = fonts.AddComponent<ImportFNT>();

		GameObject buttonsObject = Node(null, "MapButtons", Vector3.zero);
		MapButtons mapButtons = manager.mapButtons = buttonsObject.AddComponent<MapButtons>();
		// The out argument fills the button's text field on MapButtons, while the renderer is
		// returned as the button.
		mapButtons.default_Next = MapScreenButton(buttonsObject.transform, "Next", new Vector2(0.43f, 0.77f), out mapButtons.default_nextText);
		mapButtons.default_Prev = MapScreenButton(buttonsObject.transform, "Prev", new Vector2(0.43f, -0.77f), out mapButtons.default_prevText);
		// The hills are a root of their own, outside MapManager.
		manager.bkgHills = Quad(null, "Hills", 1.6f, 0.3f, Vector3.zero).AddComponent<UIElement>();

		// Y offsets for each screen aspect ratio, one set for portrait and one for landscape.
		manager.m_portraitValues = new MapOrientationValues { m_3_2_YPosition = 0, m_4_3_YPosition = 0.05f, m_16_9_YPosition = -0.05f, m_16_10_YPosition = -0.02f, m_15_9_YPosition = -0.03f };
		manager.m_landscapeValues = new MapOrientationValues { m_3_2_YPosition = -0.1f, m_4_3_YPosition = -0.08f, m_16_9_YPosition = -0.15f, m_16_10_YPosition = -0.12f, m_15_9_YPosition = -0.13f };
		manager.m_nextMapPosition = new Vector3(0.3f, 0.45f, 0);
		manager.m_nextNextMapPosition = new Vector3(0.4f, 0.7f, 0);
		manager.m_previousMapPosition = new Vector3(0, -0.6f, 0);
	}

	static void Game()
	{
		// Loading the game scene with no level chosen falls back to level 1 and its file.
		if (LevelStateMachine.levelFileName == null)
		{
			LevelStateMachine.levelIndex = 1;
			LevelStateMachine.levelID = "1";
			LevelStateMachine.levelFileName = LevelFile(1);
		}
		MakeCamera(1.0f);
		GameObject board = Node(null, "Match3", Vector3.zero);
		Match3 match3 = board.AddComponent<Match3>();
		match3.level = board.AddComponent<LevelStateMachine>();
		match3.levelObjects = Node(board.transform, "LevelObjects", Vector3.zero).transform;
		// Cells are 0.16 apart while the candy models are 0.14 wide, leaving a gap between them.
		match3.cellSize = new Vector2(0.16f, 0.16f);
		match3.candyDummy = Node(s_prefabs, "Candy", Vector3.zero);
		match3.candyDummy.AddComponent<TranslateCandy>();
		// 81 slots cover every index GetLookupIndex returns, up to 80 for ice.
		match3.candyModels = new GameObject[81];
		for (int i = 0; i < match3.candyModels.Length; ++i)
		{
			match3.candyModels[i] = CandyModel(i);
		}
		match3.gridCellModels = Models("Grid cell", 22, 0.16f);
		match3.gridModels = Models("Grid", 4, 0.16f);
		match3.gridModels2 = Models("Border", 23, 0.16f);
		// The last border model, index 22, is named Highlight.
		match3.gridModels2[22].name = "Highlight";
		match3.levelEditorModels = Models("Editor icon", 34, 0.1f);
		match3.flameJet = Effect("Flame jet");
		match3.flameJet2 = Effect("Flame jet 2");
		match3.flameJetHit = Effect("Flame jet hit");
		match3.silverFoilFX = Effect("Silver foil");
		match3.goldFoilFX = Effect("Gold foil");
		match3.squareBlast = Effect("Square blast");
		match3.squareBlastBig = Effect("Big square blast");

		FXSoundManager sounds = Node(null, "FXSoundManager", Vector3.zero).AddComponent<FXSoundManager>();
		// This is the only clip; PlaySound looks clips up by name, and its channel must be 0 or 1.
		sounds.m_sounds = new AudioClip[] { new AudioClip { name = "pu_popping_2nd" } };
		sounds.m_channels = new AudioSource[] { Node(sounds.transform, "channel 0", Vector3.zero).AddComponent<AudioSource>(), Node(sounds.transform, "channel 1", Vector3.zero).AddComponent<AudioSource>() };
	}

	static void DebugPanel()
	{
		// The debug panel makes no camera.
		GameObject panel = Node(null, "FakeUI", Vector3.zero);
		panel.AddComponent<FakeUI>().m_iapAndroid = panel.AddComponent<IAPAndroid>();
	}

	// The level file of a level (from 1).
	public static string LevelFile(int level)
	{
		// Levels cycle through the four boards: levels 1 and 5 play level_jelly, and level 4 plays
		// level_bombs. level must be 1 or more, since (0 - 1) % 4 is -1.
		return LEVEL_FILES[(level - 1) % LEVEL_FILES.Length];
	}

	// A node of the scene; a root stays inactive until the whole scene is laid out, as a scene load does.
	static GameObject Node(Transform parent, string name, Vector3 localPosition)
	{
		GameObject node = new GameObject(name);
		if (parent == null)
		{
			// Deactivated before parenting; children stay active themselves and follow their
			// root's state.
			node.SetActive(false);
			s_roots.Add(node);
		}
		node.transform.parent = parent;
		node.transform.localPosition = localPosition;
		return node;
	}

	static void Activate()
	{
		foreach (GameObject root in s_roots)
		{
			root.SetActive(true);
		}
		// Cleared so the next load starts with no roots waiting.
		s_roots.Clear();
	}

	static GameObject Quad(Transform parent, string name, float width, float height, Vector3 localPosition)
	{
		GameObject quad = Node(parent, name, localPosition);
		AddQuad(quad, width, height);
		return quad;
	}

	// A blank quad, the placeholder of the art.
	static void AddQuad(GameObject node, float width, float height)
	{
		// The quad is centred on the node: a 0.8 by 0.2 quad runs from x -0.4 to 0.4 and from y
		// -0.1 to 0.1.
		float w = width / 2;
		float h = height / 2;
		node.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new Vector3[] { new Vector3(-w, -h, 0), new Vector3(w, -h, 0), new Vector3(w, h, 0), new Vector3(-w, h, 0) } };
		node.AddComponent<MeshRenderer>();
	}

	static BitmapText Text(Transform parent, string text, float advance)
	{
		// Set 0.01 nearer the camera, which sits at z -10, so the text draws in front of its
		// parent.
		GameObject node = Node(parent, parent.name + " text", new Vector3(0, 0, -0.01f));
		// The mesh starts empty; BitmapText.RebuildText fills its vertices when the text starts.
		node.AddComponent<MeshFilter>().mesh = new Mesh();
		node.AddComponent<MeshRenderer>();
		BitmapText bitmapText = node.AddComponent<BitmapText>();
		bitmapText.text = text;
		bitmapText.m_advance = advance;
		return bitmapText;
	}

	static Camera MakeCamera(float orthographicSize)
	{
		// At z -10, the camera looks along +z toward the board at z 0.
		Camera camera = Node(null, "Main Camera", new Vector3(0, 0, -10)).AddComponent<Camera>();
		camera.orthographicSize = orthographicSize;
		return camera;
	}

	static AnimationManager Animation(Transform parent, string name, string resource)
	{
		AnimationManager animation = Node(parent, name, Vector3.zero).AddComponent<AnimationManager>();
		// A resource that is not a TextAsset leaves the animation empty, since
		// AnimationManager.Load then returns early.
		animation.resourceFile = Resources.Load(resource);
		return animation;
	}

	static DetectiveAnimations Detective(DetectiveCharacter character, string baseAnimation, string randomAnimation, string idleAnimation)
	{
		// Each character gets one random animation.
		return new DetectiveAnimations { m_character = character, m_baseAnimation = Resources.Load(baseAnimation), m_randomAnimations = new Object[] { Resources.Load(randomAnimation) }, m_idleanimation = Resources.Load(idleAnimation) };
	}

	static GameObject LevelButton(string name, float size)
	{
		GameObject button = Quad(s_prefabs, name, size, size, Vector3.zero);
		SelectLevel level = button.AddComponent<SelectLevel>();
		level.m_text = Text(button.transform, "", 0.02f);
		level.m_stars = new GameObject[3];
		for (int i = 0; i < 3; ++i)
		{
			// The stars sit in a row under the button: for size 0.14 they are at x -0.049, 0 and
			// 0.049, at y -0.084, each 0.042 wide.
			level.m_stars[i] = Quad(button.transform, "Star " + (i + 1), size * 0.3f, size * 0.3f, new Vector3((i - 1) * size * 0.35f, -size * 0.6f, 0));
			// The stars start hidden.
			level.m_stars[i].SetActive(false);
		}
		return button;
	}

	static Renderer MapScreenButton(Transform parent, string name, Vector2 reference, out BitmapText text)
	{
		GameObject button = Quad(parent, name, 0.3f, 0.12f, Vector3.zero);
		// MapScreenItem is given the button's reference place.
		button.AddComponent<MapScreenItem>().m_reference = reference;
		text = Text(button.transform, "", 0.03f);
		return button.renderer;
	}

	// Candy models: as Match3.GetLookupIndex orders them.
	static GameObject CandyModel(int index)
	{
		// Indices that no case below names keep this name: 49-51 and 57-79.
		string name = "unused " + index;
		if (index < 36)
		{
			// For example, 14 is kind 14 / 6 = 2 (SmallBomb) and colour 14 % 6 = 2 (Yellow), which
			// matches GetLookupIndex for a yellow small bomb: (3 - 1) * 6 + 2.
			name = CANDY_KINDS[index / 6] + COLOURS[index % 6];
		}
		else if (index < 48)
		{
			name = BLOCKERS[index - 36];
		}
		else if (index == 48)
		{
			// The empty cell is a bare node with no quad, so it draws nothing.
			return Node(s_prefabs, "Empty", Vector3.zero);
		}
		else if (index >= 52 && index <= 56)
		{
			name = new string[] { "Jelly", "Jelly2", "Portal above", "Portal below", "Exit" }[index - 52];
		}
		else if (index == 80)
		{
			name = "Ice";
		}
		GameObject model = Quad(s_prefabs, name, 0.14f, 0.14f, Vector3.zero);
		// Models 0-5, the plain candies, pop; 6-11, the wrapped ones, scale on a sine; 12-29,
		// small bombs, big bombs and colour bombs, take the lossy pop; 30-35, the gobstoppers, get
		// none.
		if (index < 6)
		{
			model.AddComponent<BouncePopAnimation>();
		}
		else if (index < 12)
		{
			model.AddComponent<SineScaleCandy>();
		}
		else if (index < 30)
		{
			model.AddComponent<BouncePopAnimationLossy>();
		}
		else if (index == 36)
		{
			// The one-layer meringue is built from a base and a smaller top set in front of it.
			Quad(model.transform, "Meringe base", 0.14f, 0.14f, Vector3.zero);
			Quad(model.transform, "Meringe top", 0.1f, 0.1f, new Vector3(0, 0, -0.01f));
		}
		return model;
	}

	static GameObject[] Models(string name, int count, float size)
	{
		GameObject[] models = new GameObject[count];
		for (int i = 0; i < count; ++i)
		{
			// Each model is named with its index, for example Grid 3.
			models[i] = Quad(s_prefabs, name + " " + i, size, size, Vector3.zero);
		}
		return models;
	}

	// An effect that goes when it is done: a particle system, moved by PolyTrailMoveTo and SineTranslate,
	// and a child that the board destroys with AutoDestruct.
	static GameObject Effect(string name)
	{
		GameObject effect = Node(s_prefabs, name, Vector3.zero);
		effect.AddComponent<ParticleSystem>();
		effect.AddComponent<PolyTrailMoveTo>();
		effect.AddComponent<SineTranslate>();
		// AutoDestruct counts from its first Update, so a copy is destroyed 2 s after it starts
		// updating.
		effect.AddComponent<AutoDestruct>().duration = 2.0f;
		// This component is disabled, so it keeps no timer of its own.
		Node(effect.transform, "Sparks", Vector3.zero).AddComponent<AutoDestruct>().enabled = false;
		return effect;
	}
}
