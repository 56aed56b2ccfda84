/*
 * Tests the 7 by 6 puzzle boards: how they fill and settle, cursor, stick and mouse swaps, line
 * pops that queue moves, and the AI's cursor. Play.Swap and Play.MatchingSwap find swaps in player
 * 0's cell types. Host.Grid gives a character per cell, '.' when settled and '*' when part of a
 * popped line. Host.Queue gives the text of the moves a board has queued.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PuzzleTests {
	/// <summary>
	/// Maps a cell's world position to screen pixels for the orthographic board camera: the offset
	/// from the camera centre divided by the half width or height gives -1 to 1, which is shifted
	/// to 0 to 2 and scaled by half the screen size, so a cell at the camera centre lands
	/// mid-screen.
	/// </summary>
	static Vector3 Pixel(int _col, int _row) {
		Camera camera = GameObject.Find("BoardCamera").GetComponent<Camera>();
		Vector2 at = Play.Board(0).cellPos(_col, _row);
		return new Vector3(
			((at.x - camera.transform.position.x) / (camera.orthographicSize * camera.aspect) + 1) * Screen.width / 2,
			((at.y - camera.transform.position.y) / camera.orthographicSize + 1) * Screen.height / 2, 0);
	}

	// Runs until the board's queue shows the combo that a pop gave.
	static string PopFrame() {
		// Gives up after 20 frames and returns "" if nothing has been queued.
		for (int i = 0; i < 20 && Host.Queue(Play.Board(0)) == ""; i++)
			Play.Run(1);
		return Host.Queue(Play.Board(0));
	}

	[Fact]
	public void BoardsFillWithoutLinesFallInAndSettleBeforeTakingMoves() {
		Host.Start("GameScene", 3);
		Play.Run(1);
		for (int p = 0; p < 2; p++) {
			// Each board has 42 active cells, no three-in-a-row line, and every cell is settled.
			Assert.Equal(42, Object.FindObjectsOfType<Cell>().Count(c => c.m_active && c.m_board == Play.Board(p)));
			Assert.Empty(Play.Lines(Play.Types(p)));
			Assert.All(Host.Grid(Play.Board(p)).Cast<char>(), c => Assert.Equal('.', c));
		}
		int[,] falling = Play.Types(0);
		// A swap made while the cells are still falling in changes nothing.
		Play.CursorSwap(0, 0, 1, 0);
		Assert.Equal(falling, Play.Types(0));

		// Once settled, each grid character is the LETTERS entry for the cell's type.
		Play.Run(120);
		int[,] types = Play.Types(0);
		char[,] grid = Host.Grid(Play.Board(0));
		for (int col = 0; col < 7; col++)
			for (int row = 0; row < 6; row++)
				Assert.Equal(Host.LETTERS[types[col, row]], grid[col, row]);
	}

	[Fact]
	public void CursorSwapWithoutALineSwapsBack() {
		Play.Versus(5);
		Play.Run(120);
		// Takes the first swap that makes no line.
		var swap = Play.Swap((s, lines) => lines.Count == 0);
		int[,] before = Play.Types(0);
		Play.CursorTo(swap.col, swap.row);
		Transform cursor = Play.Board(0).transform.Find("Cursor");
		Assert.True(cursor.GetComponent<SpriteRenderer>().enabled);
		Assert.Equal((Vector3)Play.Board(0).cellPos(swap.col, swap.row), cursor.position);

		Play.CursorSwap(swap.col, swap.row, swap.dx, swap.dy);
		// After 4 frames the two cells have traded places, and 30 frames later they are back, with
		// a woosh and no queued move.
		Play.Run(4);
		Assert.Equal(before[swap.col, swap.row], Play.Types(0)[swap.col + swap.dx, swap.row + swap.dy]);
		Play.Run(30);
		Assert.Equal(before, Play.Types(0));
		Assert.Contains("woosh", AudioSource.started);
		Assert.Equal("", Host.Queue(Play.Board(0)));
	}

	[Fact]
	public void CursorStickAndMouseEachSwapIntoALine() {
		// Each way once at 50 frames a second, then at 25, two fixed steps a frame.
		for (int how = 0; how < 6; how++) {
			float seconds = how < 3 ? 0.02f : 0.04f;
			// Seeds 1, 11 and 21 give each way its own board, and the same one at both rates.
			var swap = Play.MatchingSwap(10 * (how % 3) + 1, (type, count) => true, false);
			if (how % 3 == 0) {
				Play.CursorSwap(swap.col, swap.row, swap.dx, swap.dy, seconds);
			} else if (how % 3 == 1) {
				Play.CursorTo(swap.col, swap.row);
				Play.Pulse(swap.dx == 1 ? "RSHorizontal0" : "RSVertical0", swap.dx == 1 ? 1 : -1, seconds);
			} else {
				// Drags with the mouse from the cell to its neighbour: hover, press, move,
				// release, two frames apart.
				Input.mousePosition = Pixel(swap.col, swap.row);
				Play.Run(2, seconds);
				Input.SetMouseButton(0, true);
				Play.Run(2, seconds);
				Input.mousePosition = Pixel(swap.col + swap.dx, swap.row + swap.dy);
				Play.Run(2, seconds);
				Input.SetMouseButton(0, false);
			}
			Assert.NotEqual("", PopFrame());
			char[,] grid = Host.Grid(Play.Board(0));
			// Every cell of the line shows as popped.
			Assert.All(swap.lines, p => Assert.Equal('*', grid[p.col, p.row]));
		}
	}

	[Fact]
	public void LineOfFourPunchesOrKicksPopsRefillsAndBecomesTwoHits() {
		// Horizontal lines below the top row only, so at least one row above falls in.
		var swap = Play.MatchingSwap(1, (type, count) => type <= Cell.TYPE_KICK && count == 4, true);
		int[,] before = Play.Types(0);
		(before[swap.col, swap.row], before[swap.col + swap.dx, swap.row + swap.dy]) = (before[swap.col + swap.dx, swap.row + swap.dy], before[swap.col, swap.row]);
		int type = before[swap.lines[0].col, swap.lines[0].row];
		Play.CursorSwap(swap.col, swap.row, swap.dx, swap.dy);

		string queue = PopFrame();
		Assert.Equal(new string(Host.LETTERS[type], 2), queue);
		int[,] after = Play.Types(0);
		Assert.Equal(42, Object.FindObjectsOfType<Cell>().Count(c => c.m_active && c.m_board == Play.Board(0) && c.m_col >= 0));
		// Each cell above a popped one has moved down one row: before[col, row - 1] is now at row.
		foreach (var p in swap.lines)
			for (int row = 1; row <= p.row; row++)
				Assert.Equal(before[p.col, row - 1], after[p.col, row]);

		Assert.Equal(0.95f, Play.Hud(1, "HealthBar").fillAmount, 3);
		Play.Run(11);
		// 11 frames later the queue reads '*' plus the letter, while health still shows only the
		// first hit; 3 frames more, the second hit brings it to 0.9.
		Assert.Equal("*" + Host.LETTERS[type], Host.Queue(Play.Board(0)));
		Assert.Equal(0.95f, Play.Hud(1, "HealthBar").fillAmount, 3);
		Play.Run(3);
		Assert.Equal(0.9f, Play.Hud(1, "HealthBar").fillAmount, 3);
	}

	[Fact]
	public void LineOfFourBlocksBecomesOneBlockOfTwo() {
		// Four blocks in a line queue a single "B" but give two block points, shown as shield_1.
		var swap = Play.MatchingSwap(1, (type, count) => type == Cell.TYPE_BLOCK && count == 4, false);
		Play.CursorSwap(swap.col, swap.row, swap.dx, swap.dy);
		Assert.Equal("B", PopFrame());
		Play.Run(2);
		Assert.Equal("shield_1", Play.Hud(0, "BlockMeter").sprite.name);
	}

	[Fact]
	public void AIWalksItsCursorToASwapAndMakesALine() {
		Host.Start("GameScene", 2);
		Play.Run(120);
		Transform cursor = Play.Board(1).transform.Find("Cursor");
		Vector3 last = cursor.position;
		bool queued = false;
		// Over up to 400 frames, each frame's cursor move must be nothing or exactly one cell's
		// width or height, until the AI's board queues a move.
		for (int i = 0; i < 400 && !queued; i++) {
			Play.Run(1);
			float step = Mathf.Abs(cursor.position.x - last.x) + Mathf.Abs(cursor.position.y - last.y);
			Assert.True(step < 0.01f || Mathf.Abs(step - Cell.W) < 0.01f || Mathf.Abs(step - Cell.H) < 0.01f);
			last = cursor.position;
			queued = Host.Queue(Play.Board(1)) != "";
		}
		Assert.True(cursor.GetComponent<SpriteRenderer>().enabled);
		Assert.True(queued);
	}
}
