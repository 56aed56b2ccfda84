using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is global, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the scenes as host/ does: loads them, runs frames, and sets the input between frames.
/// </summary>
static class Play {
	public static void Run(int _frames, float _seconds = 0.02f) { Host.Run(_frames, _seconds); }

	public static void Versus(int _seed) {
		Host.Start("TitleScene", _seed);
		Run(1);
		Input.PressKey(KeyCode.DownArrow);
		Run(1);
		Input.PressKey(KeyCode.Return);
		Run(2);
	}

	public static Board Board(int _player) { return GameObject.Find("Board" + (_player + 1)).GetComponent<Board>(); }

	public static Transform Fighter(int _player) { return GameObject.Find("BattleFlow").transform.Find("Avatars/" + _player); }

	public static string Animation(int _player) {
		return Fighter(_player).Find("Sprite").GetComponent<SpriteAnimator>().GetCurrentAnimation();
	}

	public static Image Hud(int _player, string _part) {
		return Camera.main.transform.Find("BattleHud/" + _player + "/" + _part).GetComponent<Image>();
	}

	// One combo for a player, as a board submits it.
	public static void Moves(int _player, int _strength, params BattleMove.MoveType[] _types) {
		GameObject.Find("BattleFlow").GetComponent<BattleFlow>().AddMoveCombo(_types.Select(t => new BattleMove(_player, t, _strength)).ToArray());
	}

	public static void Pulse(string _axis, float _value, float _seconds = 0.02f) {
		Input.SetAxis(_axis, _value);
		Run(1, _seconds);
		Input.SetAxis(_axis, 0);
		Run(1, _seconds);
	}

	// Walks the cursor of player 0 to a cell, one step a pulse.
	public static void CursorTo(int _col, int _row) {
		Pulse("Horizontal0", _col >= 3 ? -1 : 1);
		Pulse("Horizontal0", _col >= 3 ? 1 : -1);
		for (int c = 3; c != _col; c += System.Math.Sign(_col - c))
			Pulse("Horizontal0", _col - c);
		for (int r = 3; r != _row; r += System.Math.Sign(_row - r))
			Pulse("Vertical0", r - _row);
	}

	// Holds Accept0 and pushes right (_dx 1) or down, to swap the cell at the cursor.
	public static void CursorSwap(int _col, int _row, int _dx, int _dy, float _seconds = 0.02f) {
		CursorTo(_col, _row);
		Input.SetButton("Accept0", true);
		Run(2, _seconds);
		Pulse(_dx == 1 ? "Horizontal0" : "Vertical0", _dx == 1 ? 1 : -1, _seconds);
		Input.SetButton("Accept0", false);
	}

	// The cell types each board holds, from the cells' own placing.
	public static int[,] Types(int _player) {
		int[,] types = new int[7, 6];
		foreach (Cell c in Object.FindObjectsOfType<Cell>().Where(c => c.m_active && c.m_board == Board(_player) && c.m_col >= 0))
			types[c.m_col, c.m_row] = c.m_type;
		return types;
	}

	public static List<(int col, int row)> Lines(int[,] _t) {
		HashSet<(int, int)> found = new HashSet<(int, int)>();
		for (int c = 0; c < 7; c++) {
			for (int r = 0; r < 6; r++) {
				if (c < 5 && _t[c, r] == _t[c + 1, r] && _t[c, r] == _t[c + 2, r])
					found.UnionWith(new[] { (c, r), (c + 1, r), (c + 2, r) });
				if (r < 4 && _t[c, r] == _t[c, r + 1] && _t[c, r] == _t[c, r + 2])
					found.UnionWith(new[] { (c, r), (c, r + 1), (c, r + 2) });
			}
		}
		return found.ToList();
	}

	/// <summary>
	/// The first swap of a cell with its right or lower neighbour on player 0's board whose lines
	/// fit the test; the direction is (1, 0) or (0, 1).
	/// </summary>
	public static (int col, int row, int dx, int dy, List<(int col, int row)> lines) Swap(System.Func<int[,], List<(int col, int row)>, bool> _fits) {
		int[,] t = Types(0);
		for (int c = 0; c < 7; c++) {
			for (int r = 0; r < 6; r++) {
				for (int d = 0; d < 2; d++) {
					int c2 = c + 1 - d, r2 = r + d;
					if (c2 > 6 || r2 > 5)
						continue;
					int[,] s = (int[,])t.Clone();
					(s[c, r], s[c2, r2]) = (s[c2, r2], s[c, r]);
					List<(int col, int row)> lines = Lines(s);
					if (_fits(s, lines))
						return (c, r, 1 - d, d, lines);
				}
			}
		}
		return (-1, -1, 0, 0, null);
	}

	// A swap making one line of one type, on the first seed from _seed that has one; then the cells settle.
	public static (int col, int row, int dx, int dy, List<(int col, int row)> lines) MatchingSwap(int _seed, System.Func<int, int, bool> _kind, bool _rowBelowTop) {
		for (int seed = _seed; ; seed++) {
			Versus(seed);
			var swap = Swap((s, lines) => lines.Count > 0 && lines.All(p => s[p.col, p.row] == s[lines[0].col, lines[0].row])
				&& (lines.All(p => p.col == lines[0].col && !_rowBelowTop) || lines.All(p => p.row == lines[0].row && (p.row > 0 || !_rowBelowTop)))
				&& _kind(s[lines[0].col, lines[0].row], lines.Count));
			if (swap.lines != null) {
				Run(120);
				return swap;
			}
		}
	}
}
