/*
 * Plays the engine's part from a console. The arguments pick the scene and the random seed, and
 * then each input line is one command that sets input, runs frames or prints the screen. Start
 * resets the engine, registers the scene builders and loads the scene. Command turns words into
 * Input and Run calls. Show reads the live objects back as text through Grid, Queue and the cell
 * letters, and empties the list of started sounds each time it prints.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: plays the engine's part for this game. Loads a scene, runs frames, feeds the input
/// typed one command a line, and prints as text what the screen shows.
/// </summary>
public static class Host {
	// A letter for each of the cell animations, in their order.
	public static string LETTERS = "PKBDS*";

	public static int Main(string[] _args) {
		string scene = "TitleScene";
		// With no number among the arguments the seed comes from the clock, so runs differ. The
		// last number given wins, and any other word is the scene, as in "GameScene 42".
		int seed = Environment.TickCount;
		foreach (string arg in _args) {
			int number;
			if (int.TryParse(arg, out number))
				seed = number;
			else
				scene = arg;
		}
		Start(scene, seed);
		string line;
		// Reading stops at the end of input or once the game has called Application.Quit; Main
		// then returns 0.
		while (!Application.hasQuit && (line = Console.ReadLine()) != null) {
			if (Console.IsInputRedirected && line.Trim().Length > 0)
				Console.WriteLine("> " + line);
			// A bad number, an unknown key name or a missing second value prints the exception's
			// message, and the loop goes on.
			try {
				if (!Command(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)))
					break;
			} catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) {
				Console.WriteLine(e.Message);
			}
		}
		return 0;
	}

	public static void Start(string _scene, int _seed) {
		Engine.Reset();
		Scenes.Register();
		UnityEngine.Random.InitState(_seed);
		// LoadScene only records the name; the EndFrame call below builds the scene and wakes its
		// scripts before any frame runs.
		SceneManager.LoadScene(_scene);
		Engine.EndFrame();
	}

	// Runs frames, of 0.02 s unless told, until Application.Quit is called.
	public static void Run(int _frames, float _seconds = 0.02f) {
		for (int i = 0; i < _frames && !Application.hasQuit; i++)
			Engine.Frame(_seconds);
	}

	static bool Command(string[] _words) {
		if (_words.Length == 0 || _words[0].StartsWith("#"))
			return true;
		string arg = _words.Length > 1 ? _words[1] : "";
		switch (_words[0]) {
			case "run": Run(_words.Length > 1 ? int.Parse(arg) : 1); break;
			// The key stays down only for the one frame run here, since the end of each frame
			// clears keys pressed.
			case "key": Input.PressKey(Enum.Parse<KeyCode>(arg)); Run(1); break;
			// The button is down for exactly one frame, which GetButtonDown and GetButton both
			// see.
			case "press": Input.SetButton(arg, true); Run(1); Input.SetButton(arg, false); break;
			case "hold": Input.SetButton(arg, true); break;
			case "release": Input.SetButton(arg, false); break;
			case "axis": Input.SetAxis(arg, float.Parse(_words[2])); break;
			case "mouse": Input.mousePosition = new Vector3(float.Parse(arg), float.Parse(_words[2]), 0); break;
			case "mousedown": Input.SetMouseButton(0, true); break;
			case "mouseup": Input.SetMouseButton(0, false); break;
			case "show": Console.Write(Show()); break;
			case "quit": return false;
			default:
				Console.WriteLine("commands: run [N], key NAME, press NAME, hold NAME, release NAME, axis NAME VALUE, mouse X Y, mousedown, mouseup, show, quit");
				break;
		}
		return true;
	}

	static string Animation(SpriteRenderer _r) {
		// Trims the frame number and then an underscore, so "Icon_Punch_3" gives "Icon_Punch" and
		// "idle_0" gives "idle"; no sprite gives "none".
		return _r.sprite ? _r.sprite.name.TrimEnd("0123456789".ToCharArray()).TrimEnd('_') : "none";
	}

	static char Letter(SpriteRenderer _r) {
		int i = Array.IndexOf(Scenes.CELL_ANIMATIONS, Animation(_r));
		// The index into the cell animations picks the letter, so "Icon_Glow" at index 5 shows as
		// '*'; any other name shows as '?'.
		return i < 0 ? '?' : LETTERS[i];
	}

	static SpriteRenderer[] VisibleCells() {
		// false sorts before true, so foreground cells come last; Grid writes later cells over
		// earlier ones, so the topmost wins.
		return UnityEngine.Object.FindObjectsOfType<Cell>().Select(c => c.GetComponent<SpriteRenderer>())
			.Where(r => r.enabled && r.sprite && r.color.a > 0f)
			.OrderBy(r => r.sortingLayerName == "PuzzleForeground").ThenBy(r => r.sortingOrder).ToArray();
	}

	/// <summary>
	/// The letters of the visible cells placed by the board's own getCol and getRow, '.' where none
	/// shows; a popping cell shows as '*', drawn over whatever lies below it.
	/// </summary>
	public static char[,] Grid(Board _board) {
		char[,] grid = new char[Board.COLS, Board.ROWS];
		for (int col = 0; col < Board.COLS; col++)
			for (int row = 0; row < Board.ROWS; row++)
				grid[col, row] = '.';
		foreach (SpriteRenderer r in VisibleCells()) {
			Vector3 at = r.transform.position;
			// Cells above the top edge or left of the left edge are skipped; column or row values
			// at or past the board's size are dropped below.
			if (at.x < _board.topLeft().x || at.y > _board.topLeft().y)
				continue;
			int col = _board.getCol(at.x);
			int row = _board.getRow(at.y);
			if (col < Board.COLS && row < Board.ROWS)
				grid[col, row] = Letter(r);
		}
		return grid;
	}

	// The queued moves shown beside the board, first to be played first.
	public static string Queue(Board _board) {
		// The queue is the visible cells within 0.01 of the first queue slot's x, read from the
		// highest down.
		return new string(VisibleCells().Where(r => Mathf.Abs(r.transform.position.x - _board.queueX(0)) < 0.01f)
			.OrderByDescending(r => r.transform.position.y).Select(Letter).ToArray());
	}

	public static string Show() {
		StringBuilder text = new StringBuilder("== " + Engine.sceneName + " ==\n");
		if (Engine.sceneName == "TitleScene") {
			float single = GameObject.Find("SinglePlayer").transform.localScale.x, versus = GameObject.Find("Versus").transform.localScale.x;
			text.Append(single > versus ? "[Single Player]  Versus\n" : single < versus ? " Single Player  [Versus]\n" : " Single Player   Versus\n");
		} else {
			Board[] boards = { GameObject.Find("Board1").GetComponent<Board>(), GameObject.Find("Board2").GetComponent<Board>() };
			char[][,] grids = boards.Select(Grid).ToArray();
			int[][] cursors = boards.Select(b => {
				SpriteRenderer r = b.transform.Find("Cursor").GetComponent<SpriteRenderer>();
				Vector3 at = r.transform.position;
				return r.enabled ? new[] { b.getCol(at.x), b.getRow(at.y) } : new[] { -1, -1 };
			}).ToArray();
			text.Append(" board 1                  board 2\n");
			for (int row = 0; row < Board.ROWS; row++) {
				for (int b = 0; b < 2; b++) {
					for (int col = 0; col < Board.COLS; col++) {
						bool cursor = cursors[b][0] == col && cursors[b][1] == row;
						text.Append(cursor ? "[" : " ").Append(grids[b][col, row]).Append(cursor ? "]" : " ");
					}
					text.Append("    ");
				}
				text.Append('\n');
			}
			// The first queue is padded to 21 characters so that the second lines up under board
			// 2.
			text.AppendFormat(" queue: {0,-21}  queue: {1}\n", Queue(boards[0]), Queue(boards[1]));
			Transform hud = Camera.main.transform.Find("BattleHud");
			for (int p = 0; p < 2; p++) {
				Transform fighter = GameObject.Find("BattleFlow").transform.Find("Avatars/" + p);
				Transform side = hud.Find(p.ToString());
				Image meter = side.Find("BlockMeter").GetComponent<Image>();
				// The block count is the meter sprite's name after its first seven characters,
				// plus one: "shield_2" shows 3. A hidden meter or a missing sprite shows 0.
				text.AppendFormat("fighter {0}: {1,-14} x {2,6:0.00} facing {3,-5}  health {4:0.00} special {5:0.00} block {6}\n",
					p, Animation(fighter.Find("Sprite").GetComponent<SpriteRenderer>()), fighter.position.x,
					fighter.localScale.x > 0 ? "right" : "left", side.Find("HealthBar").GetComponent<Image>().fillAmount,
					side.Find("PowerupBar").GetComponent<Image>().fillAmount, meter.enabled && meter.sprite ? int.Parse(meter.sprite.name.Substring(7)) + 1 : 0);
			}
			foreach (SpriteRenderer banner in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name == "GameOver" && r.enabled && r.sprite))
				text.Append("banner: " + Animation(banner) + "\n");
		}
		AudioSource song = UnityEngine.Object.FindObjectsOfType<AudioSource>().FirstOrDefault(s => s.loop && s.isPlaying);
		text.Append("song: " + (song ? song.clip.name : "none") + "; sounds: " + string.Join(" ", AudioSource.started) + "\n");
		// Emptying the list makes each show name only the sounds started since the previous one.
		AudioSource.started.Clear();
		return string.Join("\n", text.ToString().Split('\n').Select(l => l.TrimEnd()));
	}
}
