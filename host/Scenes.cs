/*
 * Builds, for each of the two scenes, the objects the scripts find by name or are handed, with
 * blank sprites and clips. Register hands the builders to Engine, which runs one while loading
 * with building set. Attach therefore holds back every Awake until the whole scene exists. Both
 * scenes start with Globals, and the names given here are the ones Host.Show reads back.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the two scenes that the scripts load, with only the objects that they look up or are
/// handed, under the names they use. Art and clips are blank placeholders.
/// </summary>
public static class Scenes {
	// Board refills start one row above world y 0, so the boards' top edge lies there, away from
	// the fight along x and under their own camera; the README gives their pixels.
	public static float BOARD_CAMERA_X = 100f;
	public static float BOARD_CAMERA_Y = -2f;
	public static float BOARD_CAMERA_SIZE = 4.5f;
	public static float BOARD_TOP = 0f;
	/// <summary>
	/// The board camera at x 100 with size 4.5 sees 100 ± 4.5 × 1280/720, from x 92 to 108, and y
	/// from -6.5 to 2.5, so both left edges lie inside it.
	/// </summary>
	public static float[] BOARD_LEFT = { 92.5f, 100.5f };

	/// <summary>
	/// A sound's place in this list is its slot in the Audio array, so reordering changes what each
	/// slot plays. Slots past the 13 named stay null.
	/// </summary>
	static string[] SOUNDS = { "pop1", "pop2", "woosh", "punch1", "punch2", "punch3", "punch4", "punch5", "laser1", "shieldHit", "ok", "getaway", "prelude" };
	static string[] FIGHTER_ANIMATIONS = { "idle_", "punch_", "punchtwo_", "kick_", "kicktwo_", "hit_", "hittwo_", "dodge_", "specialgather_",
		"specialone_", "specialtwo_", "block_", "victorystart_", "victoryloop_", "deathstart_", "deathloop_" };
	/// <summary>
	/// The order must match Host.LETTERS, which maps these in turn to P, K, B, D, S and *.
	/// </summary>
	public static string[] CELL_ANIMATIONS = { "Icon_Punch", "Icon_Kcik", "Icon_Sheild", "Icon_Dodge", "Icon_Super", "Icon_Glow" };

	public static void Register() {
		Engine.AddScene("TitleScene", Title);
		Engine.AddScene("GameScene", Game);
	}

	/// <summary>
	/// The parent is set before the position, so _x and _y are world coordinates whatever the
	/// parent.
	/// </summary>
	static GameObject Make(string _name, Transform _parent, float _x, float _y) {
		GameObject go = new GameObject(_name);
		go.transform.parent = _parent;
		go.transform.position = new Vector3(_x, _y, 0);
		return go;
	}

	static SpriteRenderer Picture(GameObject _go, string _sprite, float _w, float _h) {
		SpriteRenderer r = _go.AddComponent<SpriteRenderer>();
		r.sprite = new Sprite(_sprite, _w, _h);
		return r;
	}

	// Each animation is a few blank frames, named after it with the frame number.
	public static SpriteAnimator Animate(GameObject _go, int _frames, float _frameRate, float _size, params string[] _names) {
		// An object that already has an Image, like the block meter, is animated through it and
		// gets no SpriteRenderer.
		if (!_go.GetComponent<SpriteRenderer>() && !_go.GetComponent<Image>())
			_go.AddComponent<SpriteRenderer>();
		SpriteAnimator animator = _go.AddComponent<SpriteAnimator>();
		animator.animations = new SpriteAnimator.VeldetoAnimation[_names.Length];
		for (int i = 0; i < _names.Length; i++) {
			animator.animations[i] = new SpriteAnimator.VeldetoAnimation();
			animator.animations[i].name = _names[i];
			animator.animations[i].frameRate = _frameRate;
			animator.animations[i].frames = new Sprite[_frames];
			for (int f = 0; f < _frames; f++)
				animator.animations[i].frames[f] = new Sprite(_names[i] + (_names[i].EndsWith("_") ? "" : "_") + f, _size, _size);
		}
		return animator;
	}

	static Camera MakeCamera(string _name, float _x, float _y, float _size, string _tag) {
		GameObject go = Make(_name, null, _x, _y);
		go.tag = _tag;
		go.transform.position = new Vector3(_x, _y, -10);
		Camera camera = go.AddComponent<Camera>();
		camera.orthographicSize = _size;
		return camera;
	}

	// Both scenes hold these; the copies that come after the first destroy themselves.
	static void Globals() {
		Audio audio = Make("Audio", null, 0, 0).AddComponent<Audio>();
		audio.m_sounds = new AudioClip[32];
		for (int i = 0; i < SOUNDS.Length; i++)
			audio.m_sounds[i] = new AudioClip(SOUNDS[i]);
		Make("GameSettings", null, 0, 0).AddComponent<GameSettings>();
	}

	static void Title() {
		MakeCamera("Main Camera", 0, 0, 5, "MainCamera");
		Globals();
		// The fade cover starts fully transparent.
		Picture(Make("Fade", null, 0, 0), "fade", 20, 12).color = new Color(0, 0, 0, 0);
		TitleScreenController title = Make("TitleScreen", null, 0, 0).AddComponent<TitleScreenController>();
		// Host.Show tells which item is chosen by comparing these two objects' x scales.
		title.SinglePlayerSprite = Make("SinglePlayer", null, 0, 1);
		Picture(title.SinglePlayerSprite, "singleplayer", 4, 1);
		title.VersusSprite = Make("Versus", null, 0, -1);
		Picture(title.VersusSprite, "versus", 4, 1);
	}

	static void Game() {
		Globals();

		Camera main = MakeCamera("Main Camera", 0, 0, 5, "MainCamera");
		main.gameObject.AddComponent<Shake>();
		BasicCamera follow = main.gameObject.AddComponent<BasicCamera>();
		follow.LeftLevelEdgeX = -20;
		follow.RightLevelEdgeX = 20;
		GameObject hud = Make("BattleHud", main.transform, 0, 0);
		hud.AddComponent<BattleHud>();
		for (int p = 0; p < 2; p++) {
			// Each HUD side is named "0" or "1", which is how Show looks them up.
			GameObject side = Make(p.ToString(), hud.transform, p == 0 ? -5 : 5, 4);
			Make("HealthBar", side.transform, p == 0 ? -5 : 5, 4).AddComponent<Image>();
			Make("PowerupBar", side.transform, p == 0 ? -5 : 5, 3.5f).AddComponent<Image>();
			GameObject meter = Make("BlockMeter", side.transform, p == 0 ? -7 : 7, 3);
			meter.AddComponent<Image>();
			// There is one meter frame per block, named shield_0 upward, and Show turns that name
			// back into a count.
			Animate(meter, AvatarController.MAX_BLOCKS, 1, 0.5f, "shield_");
		}

		// Left untagged, so Camera.main still finds the fight camera.
		MakeCamera("BoardCamera", BOARD_CAMERA_X, BOARD_CAMERA_Y, BOARD_CAMERA_SIZE, "Untagged");
		// The prefab is off the object list, so it is never found or updated and its scripts do
		// not wake; only copies of it take part.
		GameObject cell = Engine.Prefab("Cell");
		cell.AddComponent<Cell>();
		Animate(cell, 4, 12, 0.8f, CELL_ANIMATIONS);
		cell.AddComponent<Shake>();

		PuzzleController puzzle = Make("PuzzleController", null, 0, 0).AddComponent<PuzzleController>();
		GameObject[] pools = new GameObject[2];
		GameObject[] boards = new GameObject[2];
		for (int p = 0; p < 2; p++) {
			pools[p] = Make("CellPool" + (p + 1), null, 0, 0);
			pools[p].AddComponent<CellPool>().cellPrefab = cell;
			float left = BOARD_LEFT[p];
			boards[p] = Make("Board" + (p + 1), null, left, BOARD_TOP);
			boards[p].AddComponent<Board>();
			// The flash is centred on its board: WIDTH/2 right of the left edge and HEIGHT/2 below
			// the top.
			GameObject flash = Make("Flash", boards[p].transform, left + Board.WIDTH / 2, BOARD_TOP - Board.HEIGHT / 2);
			Picture(flash, "flash", Board.WIDTH, Board.HEIGHT).color = new Color(1, 1, 1, 0);
			flash.AddComponent<SpriteAnimator>();
			// The queue slot sits 0.45 right of the board's right edge, level with its top.
			Make("QueuePos", boards[p].transform, left + Board.WIDTH + 0.45f, BOARD_TOP);
			Animate(Make("Cursor", boards[p].transform, left, BOARD_TOP), 4, 12, 0.8f, "Icon_Glow");
		}
		puzzle.cellPool1 = pools[0];
		puzzle.cellPool2 = pools[1];
		puzzle.board1 = boards[0];
		puzzle.board2 = boards[1];
		puzzle.player1IsAI = false;
		// Only player 2 is set as AI.
		puzzle.player2IsAI = true;

		GameObject flow = Make("BattleFlow", null, 0, 0);
		flow.AddComponent<BattleFlow>().puzzleController = puzzle.gameObject;
		// BattleFlow and the puzzle controller each hold the other's object.
		puzzle.battleFlow = flow;
		GameObject avatars = Make("Avatars", flow.transform, 0, 0);
		for (int p = 0; p < 2; p++) {
			float x = p == 0 ? -3 : 3;
			GameObject fighter = Make(p.ToString(), avatars.transform, x, -2);
			// Fighter 1 faces left through a negative x scale, and Show reads the facing from this
			// sign.
			fighter.transform.localScale = new Vector3(p == 0 ? 1 : -1, 1, 1);
			fighter.AddComponent<AvatarController>().mParticleSystem = fighter.AddComponent<ParticleSystem>();
			fighter.AddComponent<Flippable>();
			// The sprite child sits at the fighter's own position; since Make sets world
			// positions, its local offset is zero.
			Animate(Make("Sprite", fighter.transform, x, -2), 4, 12, 2, FIGHTER_ANIMATIONS);
			// The win and lose banners, two frames each, sit four units above the fighter.
			Animate(Make("GameOver", fighter.transform, x, 2), 2, 4, 3, "youwin", "youlose");
		}

		GameObject hills = Make("Hills", null, 0, 1);
		hills.AddComponent<ParalaxLayer>().paralaxFactor = 0.5f;
		Picture(hills, "hills", 30, 6);
		RepeatingBackground ground = Make("Ground", null, 0, -3).AddComponent<RepeatingBackground>();
		ground.bgSprite = new Sprite("ground", 20, 2);
		Make("BG1", ground.transform, 0, -3).AddComponent<SpriteRenderer>();
		Make("BG2", ground.transform, 0, -3).AddComponent<SpriteRenderer>();
		Picture(Make("Dust", null, 0, 0), "dust", 20, 10).gameObject.AddComponent<DustMover>();
		Make("GameFlow", null, 0, 0).AddComponent<GameFlow>();
	}
}
