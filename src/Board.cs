/*
 * Runs one player's 7 by 6 match-three grid: it fills the board with weighted random cell types,
 * takes mouse, cursor or AI swaps, pops lines of three or more, and sends each chain of pops to
 * the battle flow as moves. A per-frame update() drives a small state machine (Falling, Swapping,
 * Playing, PlayingAI), and transitions are requested through m_nextState and applied only at the
 * start of the next update, where m_stateTimer resets to 0. construct() must run once before
 * init(), and init() before update(). m_cells is the live grid, and m_cellsCopy is a snapshot that
 * swaps and AI trial swaps restore from. postUpdate() then advances the queue HUD, cursor and
 * flash.
 */
using UnityEngine;

public class Board : MonoBehaviour {
	/// <summary>
	/// Pixels per world unit, so the sizes below are in world units; for example, WIDTH is 576 /
	/// 100 = 5.76.
	/// </summary>
	private static float PPU = 100f;
	public static float WIDTH = 576f / PPU;
	public static float HEIGHT = 475f / PPU;
	public static int COLS = 7;
	public static int ROWS = 6;
	/// <summary>
	/// Static and therefore shared by every Board; construct() lowers it to 3 when line matching is
	/// on, which changes it for all boards.
	/// </summary>
	private static int COMBO_MIN = 4;
	/// <summary>
	/// How far above its slot a new cell starts before falling, here 800 / 100 = 8 units.
	/// </summary>
	private static float FALL_HEIGHT = 800f / PPU;

	public static int MAX_COMBO_CHAIN = 32;
	public static int QUEUE_HUD_MAX = 128;

	/// <summary>
	/// Indexed [col, row], where row 0 is the top row because cellY decreases as row grows.
	/// </summary>
	private Cell[,] m_cells;
	/// <summary>
	/// Snapshot taken by copyCells() before a real or AI trial swap, so restoreCells() can undo it.
	/// </summary>
	private Cell[,] m_cellsCopy;
	private Vector2 m_topLeft;

	private Cell m_grabbedCell;
	private Dir m_swapDir;

	/// <summary>
	/// Flood-fill marks: 0 means not visited, 1 means part of the match, and -1 means visited but
	/// of a different type.
	/// </summary>
	private int[,] m_didCheck;
	private int m_checkComboSize;
	private int m_checkSteps;
	/// <summary>
	/// Horizontal and vertical mark grids used in line-match mode; popMatches pops any cell marked
	/// 1 in either grid.
	/// </summary>
	private int[,] m_didCheckH;
	private int m_checkComboSizeH;
	private int m_checkStepsH;
	private int[,] m_didCheckV;
	private int m_checkComboSizeV;
	private int m_checkStepsV;

	private State m_state;
	private int m_stateTimer;
	/// <summary>
	/// Pending transition; State.None means no transition, and update() applies any other value at
	/// the start of the next frame.
	/// </summary>
	private State m_nextState;

	/// <summary>
	/// Cumulative weights per cell type, filled by initCellChances and read by randCellType.
	/// </summary>
	private int[] m_cellChances;
	private int m_cellChanceTotal;
	private bool m_lineMatch;

	/// <summary>
	/// Counts pop passes in the current chain and is capped at 7; it is reset when the player
	/// starts dragging a cell.
	/// </summary>
	private int m_popCombo;

	/// <summary>
	/// Parallel arrays that collect the moves of the current chain until submitCombo sends them.
	/// </summary>
	private int[] m_currentComboType;
	private int[] m_currentComboValue;
	private int m_currentComboSize;

	private bool constructed = false;

	private int m_playerIndex;

	private PuzzleController m_controller;
	private CellPool m_cellPool;

	private SpriteAnimator m_flash;
	private Color m_flashColor;

	private Vector2 m_queueTop;
	/// <summary>
	/// Cells shown in the queue HUD; index 0 is the next one to pop.
	/// </summary>
	private Cell[] m_queueCells;
	private int m_queueSize;
	/// <summary>
	/// Frame countdown before a requested queue pop takes effect.
	/// </summary>
	private int m_queuePopWait;
	private bool m_queueIsFresh;

	/// <summary>
	/// The cursor stays hidden until it has moved once or the AI has taken over.
	/// </summary>
	private bool m_usedCursor;
	private int m_cursorX;
	private int m_cursorY;
	private SpriteAnimator m_cursorSprite;

	private int m_aiLevel;
	/// <summary>
	/// Best swap found for each cell: the direction, and the largest match that swap would produce.
	/// </summary>
	private AIMove[,] m_aiMoves;
	private int[] m_aiBuffer;
	private int m_aiStep;
	private int m_aiStartX;
	private int m_aiStartY;

	public enum State {
		None = -1,
		Falling = 0,
		Swapping = 1,
		Playing = 2, //waiting for player to input swap
		PlayingAI = 3, //waiting for ai to input swap
		Gameover = 4
	}

	public Board() {}

	/// <summary>
	/// The constructed flag makes repeat calls do nothing, so it can be called from several places.
	/// The child objects Flash, QueuePos and Cursor, and a PuzzleController object in the scene,
	/// must exist.
	/// </summary>
	public void construct() {
		if (constructed)
			return;

		m_controller = GameObject.Find("PuzzleController").GetComponent<PuzzleController>();
		m_cellPool = null;

		m_cells = new Cell[COLS, ROWS];
		m_cellsCopy = new Cell[COLS, ROWS];

		m_didCheck = new int[COLS, ROWS];
		m_didCheckH = new int[COLS, ROWS];
		m_didCheckV = new int[COLS, ROWS];
		m_cellChances = new int[Cell.NUM_TYPES];
		m_cellChanceTotal = 0;

		m_currentComboType = new int[MAX_COMBO_CHAIN];
		m_currentComboValue = new int[MAX_COMBO_CHAIN];
		m_currentComboSize = 0;

		m_flash = transform.FindChild("Flash").GetComponent<SpriteAnimator>();
		m_flashColor = new Color(1f, 1f, 1f, 0f);

		m_queueTop = transform.FindChild("QueuePos").position;
		m_queueCells = new Cell[QUEUE_HUD_MAX];
		m_queueSize = 0;
		m_queuePopWait = 0;
		m_queueIsFresh = false;

		m_cursorSprite = transform.FindChild("Cursor").GetComponent<SpriteAnimator>();

		m_aiMoves = new AIMove[COLS, ROWS];
		for (int col = 0; col < COLS; col++) {
			for (int row = 0; row < ROWS; row++) {
				m_aiMoves[col, row] = new AIMove();
				m_aiMoves[col, row].clear();
			}
		}
		m_aiBuffer = new int[(int)Dir.Total];

		// Line matching is switched on here, so matches are straight runs; the flood-fill mode is
		// used only when this flag is false.
		m_lineMatch = true;
		if (m_lineMatch)
			COMBO_MIN = 3;

		constructed = true;
		print(name + " has been constructed");
	}

	public void setTopLeft(Vector2 _topLeft) {
		m_topLeft = _topLeft;
	}

	/// <summary>
	/// Resets the board for a new round and queues a transition to Falling, so the first update()
	/// lets the starting cells drop in.
	/// </summary>
	public void init(int _playerIndex, CellPool _cellPool) {
		m_cellPool = _cellPool;
		m_playerIndex = _playerIndex;

		m_aiLevel = 0;

		initCellChances();
		clearCells(false);
		clearQueue();
		resetCombo();

		m_usedCursor = false;
		m_cursorX = COLS / 2;
		m_cursorY = ROWS / 2;
		m_cursorSprite.Play("Icon_Glow", true);
		float scale = Cell.BASE_SCALE + 0.1f;
		m_cursorSprite.transform.localScale = new Vector2(scale, scale);

		// Up to 500 layouts are generated until one has no ready-made match. Every failed attempt
		// except the last is cleared, so after 500 failures the 500th layout is kept even though
		// it has matches.
		for (int i = 0; i < 500; i++) {
			generate();
			if (checkAllMatches(false) == 0) {
				print(name + " took " + i + " tries to find good initial layout!");
				break;
			}
			if (i < 499)
				clearCells(true);
		}

		m_grabbedCell = null;
		m_swapDir = Dir.None;
		m_checkSteps = 0;
		m_checkComboSize = 0;
		m_checkStepsH = 0;
		m_checkComboSizeH = 0;
		m_checkStepsV = 0;
		m_checkComboSizeV = 0;
		m_popCombo = 0;
		m_state = State.None;
		m_nextState = State.Falling;
	}

	/// <summary>
	/// Builds running totals. For example, weights 30, 30, 20, 10 and 10 give 30, 60, 80, 90 and
	/// 100, and any type that is not one of the five named ones gets weight 0.
	/// </summary>
	private void initCellChances() {
		m_cellChanceTotal = 0;
		for (int i = 0; i < Cell.NUM_TYPES; i++) {
			m_cellChances[i] = 0;
		}
		for (int i = 0; i < Cell.NUM_TYPES; i++) {
			int chance = 100;
			if (i == Cell.TYPE_PUNCH)
				chance = m_controller.PunchChance;
			else if (i == Cell.TYPE_KICK)
				chance = m_controller.KickChance;
			else if (i == Cell.TYPE_BLOCK)
				chance = m_controller.BlockChance;
			else if (i == Cell.TYPE_DODGE)
				chance = m_controller.DodgeChance;
			else if (i == Cell.TYPE_SUPER)
				chance = m_controller.SuperChance;
			else
				chance = 0;

			m_cellChanceTotal += chance;
			m_cellChances[i] = m_cellChanceTotal;
		}
	}

	/* =============== INTERFACE ================= */
	private void clearCells(bool _deleteCells) {
		for (int col = 0; col < COLS; col++) {
			for (int row = 0; row < ROWS; row++) {
				if (_deleteCells && m_cells[col, row] != null) {
					Cell c = m_cells[col, row];
					c.deactivate();
				}
				m_cells[col, row] = null;
			}
		}
		m_cellPool.collect();
	}

	private void clearCopy() {
		for (int col = 0; col < COLS; col++) {
			for (int row = 0; row < ROWS; row++) {
				m_cellsCopy[col, row] = null;
			}
		}
	}

	private void copyCells() {
		for (int col = 0; col < COLS; col++) {
			for (int row = 0; row < ROWS; row++) {
				m_cellsCopy[col, row] = m_cells[col, row];
			}
		}
	}

	/// <summary>
	/// Also rewrites each cell's m_col and m_row, because swapCells changed those indices but did
	/// not move the cell positions.
	/// </summary>
	private void restoreCells() {
		for (int col = 0; col < COLS; col++) {
			for (int row = 0; row < ROWS; row++) {
				m_cells[col, row] = m_cellsCopy[col, row];
				if (m_cells[col, row] != null) {
					Cell cell = m_cells[col, row];
					cell.m_col = col;
					cell.m_row = row;
				}
			}
		}
	}

	/* helper functions */
	public Vector2 topLeft() { //topleft of cell lane 0,0
		return m_topLeft;
	}
	public float cellX(int _col) { //screen coords of the center of cell at col
		return m_topLeft.x + Cell.W * _col + Cell.W / 2f;
	}
	public float cellY(int _row) { //screen coords of the center of cell at row
		return m_topLeft.y - Cell.H * _row - Cell.H / 2f;
	}
	public Vector2 cellPos(int _col, int _row) {
		return new Vector2(cellX(_col), cellY(_row));
	}
	/// <summary>
	/// Floors the result, so a point left of or above the board gives a negative index; callers
	/// check it with isValidCell.
	/// </summary>
	public int getCol(float _screenX) { //get integer col of screen coordinate x
		return Mathf.FloorToInt((_screenX - m_topLeft.x) / Cell.W);
	}
	public int getRow(float _screenY) { //get integer row of screen coordinate y
		return Mathf.FloorToInt((m_topLeft.y - _screenY) / Cell.H);
	}
	private bool isValidCell(int _col, int _row) {
		if (_col < 0 || _col >= COLS || _row < 0 || _row >= ROWS)
			return false;
		return true;
	}

	/// <summary>
	/// Puts a cell in every slot, then lifts each one FALL_HEIGHT above its slot so startFall
	/// animates it dropping into place.
	/// </summary>
	private void generate() {
		for (int col = 0; col < COLS; col++) {
			for (int row = 0; row < ROWS; row++) {
				Cell c = m_cellPool.create(randCellType(), col, row, this);
				setCell(c, col, row);
				c.m_position.y += FALL_HEIGHT;
				c.startFall();
			}
		}
	}

	/// <summary>
	/// Fills only the empty slots, which after fall() are the top rows of each column, and tags
	/// each new cell so finalizeNewCells can adjust it.
	/// </summary>
	private void generateFill() {
		for (int col = 0; col < COLS; col++) {
			for (int row = 0; row < ROWS; row++) {
				if (m_cells[col, row] != null)
					continue;
				Cell c = m_cellPool.create(randCellType(), col, row, this);
				setCell(c, col, row);
				c.m_position.y += FALL_HEIGHT;
				c.m_newCell = true;
				c.startFall();
			}
		}
	}

	/// <summary>
	/// Picks a value in [0, total) and returns the first type whose running total is above it. With
	/// totals 30, 60, 100, a value of 45 gives type 1. If nothing matches, TYPE_NONE is returned.
	/// </summary>
	private int randCellType() {
		int val = Random.Range(0, m_cellChanceTotal);
		for (int i = 0; i < Cell.NUM_TYPES; i++) {
			if (val < m_cellChances[i])
				return i;
		}
		return Cell.TYPE_NONE;
	}

	/// <summary>
	/// Moves every tagged new cell down by the same amount, so the lowest of them ends at y equal
	/// to Cell.H while their spacing is kept. It then clears the tag and, if _delete is set, also
	/// removes the cells.
	/// </summary>
	private void finalizeNewCells(bool _delete) {
		//find lowest new cell
		float lowestNewCell = 99999f;
		for (int col = 0; col < COLS; col++) {
			for (int row = 0; row < ROWS; row++) {
				if (m_cells[col, row] == null)
					continue;
				Cell c = m_cells[col, row];
				if (!c.m_newCell)
					continue;
				if (c.m_position.y < lowestNewCell)
					lowestNewCell = c.m_position.y;
			}
		}
		float deltaPos = lowestNewCell - Cell.H;

		//shift new cells down, remove their newCell tag, optionally delete them
		for (int col = 0; col < COLS; col++) {
			for (int row = 0; row < ROWS; row++) {
				if (m_cells[col, row] == null)
					continue;
				Cell c = m_cells[col, row];
				if (!c.m_newCell)
					continue;
				c.m_position.y -= deltaPos;
				c.m_newCell = false;
				if (_delete) {
					c.deactivate();
					m_cells[col, row] = null;
				}
			}
		}
		m_cellPool.collect();
	}

	private void doFill() {
		generateFill();
		finalizeNewCells(false);
	}

	/// <summary>
	/// Unlike swapCells, this also snaps the cell's screen position to the center of the slot.
	/// </summary>
	private void setCell(Cell _c, int _col, int _row) { //sets cell and also its position
		m_cells[_col, _row] = _c;
		_c.m_position = cellPos(_col, _row);
		_c.m_col = _col;
		_c.m_row = _row;
	}
	/// <summary>
	/// Swaps the grid entries and the cells' indices only; the cells' positions are left alone so
	/// they can animate.
	/// </summary>
	private void swapCells(int _col1, int _row1, int _col2, int _row2) { //sets cells in both spaces!
		Cell cCopy1 = m_cells[_col1, _row1]; //different pointer
		Cell cCopy2 = m_cells[_col2, _row2];

		m_cells[_col1, _row1] = cCopy2; //set cell
		m_cells[_col2, _row2] = cCopy1;
		if (cCopy1 != null) {
			cCopy1.m_col = _col2; //set cell index (not position)
			cCopy1.m_row = _row2;
		}
		if (cCopy2 != null) {
			cCopy2.m_col = _col1; //set cell index (not position)
			cCopy2.m_row = _row1;
		}
	}

	/* returns true if all cells are settled for at least _time frames */
	private bool isSettled(int _time) {
		for (int col = 0; col < COLS; col++) {
			for (int row = 0; row < ROWS; row++) {
				if (m_cells[col, row] == null)
					continue;
				Cell l_c = m_cells[col, row];
				if (l_c.m_settleTimer < _time)
					return false;
			}
		}
		return true;
	}

	/* returns true if blocks will fall */
	private bool fall() {
		bool willFall = false;

		for (int colIter = 0; colIter < COLS; colIter++) {
			for (int rowIter = ROWS-1; rowIter >= 1; rowIter--) { //starts from bottom row (lowest height possible, highest index)
				//should fall if cell is EMPTY and has non-empty cell in row above
				if (m_cells[colIter, rowIter] != null) //lower cell is filled
					continue;

				if (m_cells[colIter, rowIter-1] == null) //upper cell is empty
					continue;

				Cell upper = m_cells[colIter, rowIter-1];
				m_cells[colIter, rowIter] = upper;
				m_cells[colIter, rowIter-1] = null;
				upper.m_col = colIter;
				upper.m_row = rowIter;
				upper.startFall();

				willFall = true;
				// Set to ROWS because the loop's decrement follows straight away, so the next
				// check begins at row ROWS-1.
				rowIter = ROWS; //restart this column from the bottom
			}
		}
		return willFall;
	}

	/* =============== POP LOGIC ================= */
	private void clearChecks() {
		m_checkComboSize = 0;
		m_checkSteps = 0;
		for (int col = 0; col < COLS; col++) {
			for (int row = 0; row < ROWS; row++) {
				m_didCheck[col, row] = 0;
			}
		}
	}
	private void clearChecksH() {
		m_checkComboSizeH = 0;
		m_checkStepsH = 0;
		for (int col = 0; col < COLS; col++) {
			for (int row = 0; row < ROWS; row++) {
				m_didCheckH[col, row] = 0;
			}
		}
	}
	private void clearChecksV() {
		m_checkComboSizeV = 0;
		m_checkStepsV = 0;
		for (int col = 0; col < COLS; col++) {
			for (int row = 0; row < ROWS; row++) {
				m_didCheckV[col, row] = 0;
			}
		}
	}

	/* returns the size of the largest combo found
	 * 
	 * if _doPop is true this will pop any matches that are found */
	private int checkAllMatches(bool _doPop) {
		return checkAllMatches(_doPop, 0, 0, false);
	}
	/// <summary>
	/// Visits every cell once, starting at (_startCol, _startRow) and wrapping around. _reverse
	/// mirrors the order. With _doPop set, each match is popped as soon as it is found, so later
	/// checks see the emptied slots. The result is the size of the largest match found.
	/// </summary>
	private int checkAllMatches(bool _doPop, int _startCol, int _startRow, bool _reverse = false) {
		//starting at _startCol and _startRow,
		//iterate over every position until board finished;
		//do not repeat the same cell twice

		bool popped = false;
		int stepStack = 0;
		int comboStack = 0;
		int bestComboSize = 0;

		for (int idx = 0; idx < COLS; idx++) {
			for (int idy = 0; idy < ROWS; idy++) {
				int i = (idx + _startCol) % COLS;
				int j = (idy + _startRow) % ROWS;

				int ik = !_reverse ? i : COLS-1-i;
				int jk = !_reverse ? j : ROWS-1-j;

				if (m_cells[ik, jk] == null)
					continue;

				comboStack = checkMatches(ik, jk);
				if (comboStack > 0) {
					if (comboStack > bestComboSize)
						bestComboSize = comboStack;
					popped = true;
					if (_doPop) {
						popMatches();
					}
				}
			}
		}
		if (popped) {
			if (_doPop) {
				// Counted once per call that popped something, not once per match.
				m_popCombo++;
				if (m_popCombo > 7)
					m_popCombo = 7;
			}
		}
		return bestComboSize;
	}

	/// <summary>
	/// Resets all three mark grids, then measures the horizontal and vertical runs through the
	/// cell. A run shorter than COMBO_MIN is wiped, so popMatches only sees real lines. The
	/// horizontal size is returned first: a 3-long row crossing a 2-long column returns 3 and pops
	/// only the row.
	/// </summary>
	private int checkMatches(int _x, int _y) {
		clearChecks();
		clearChecksH();
		clearChecksV();
		if (m_cells[_x, _y] == null)
			return 0;
		Cell c = m_cells[_x, _y];
		if (m_lineMatch) {
			recursiveCheckH(c.m_type, _x, _y);
			recursiveCheckV(c.m_type, _x, _y);
			if (m_checkComboSizeH < COMBO_MIN)
				clearChecksH();
			if (m_checkComboSizeV < COMBO_MIN)
				clearChecksV();
			if (m_checkComboSizeH >= COMBO_MIN)
				return m_checkComboSizeH;
			if (m_checkComboSizeV >= COMBO_MIN)
				return m_checkComboSizeV;
		}
		else {
			recursiveCheck(c.m_type, _x, _y);
			if (m_checkComboSize >= COMBO_MIN)
				return m_checkComboSize;
		}
		return 0;
	}

	/* pops based on which cell are marked didCheck */
	private int popMatches() {
		int val = -1;
		int popCount = 0;
		for (int colIter = 0; colIter < COLS; colIter++) {
			for (int rowIter = 0; rowIter < ROWS; rowIter++) {
				if (m_lineMatch) {
					if (m_didCheckH[colIter, rowIter] != 1 && m_didCheckV[colIter, rowIter] != 1)
						continue;
				} else {
					if (m_didCheck[colIter, rowIter] != 1)
						continue;
				}
				Cell c = m_cells[colIter, rowIter];
				val = c.m_type; //start pop anim
				popCount++;
				c.m_col = -1;
				c.m_row = -1;
				m_cells[colIter, rowIter] = null;

				c.startPop();
			}
		}
		doPopReward(val, popCount);
		return popCount;
	}

	/* assigns didCheck */
	private void recursiveCheck(int _type, int _x, int _y) {
		m_checkSteps++;
		Cell c = m_cells[_x, _y];
		if (c.m_type != _type) {
			m_didCheck[_x, _y] = -1;
			return;
		}
		m_checkComboSize++;
		m_didCheck[_x, _y] = 1;

		//from here, check in all 4 ajacent cells to see if we need to check them as well
		//for each direction, if (1. it is in bounds 2. its a cell 3. has not been iterated over)...
		//check it.
		if (isValidCell(_x, _y-1) && m_cells[_x, _y-1] != null && m_didCheck[_x, _y-1] == 0)
			recursiveCheck(_type, _x, _y-1);
		if (isValidCell(_x+1, _y) && m_cells[_x+1, _y] != null && m_didCheck[_x+1, _y] == 0)
			recursiveCheck(_type, _x+1, _y);
		if (isValidCell(_x, _y+1) && m_cells[_x, _y+1] != null && m_didCheck[_x, _y+1] == 0)
			recursiveCheck(_type, _x, _y+1);
		if (isValidCell(_x-1, _y) && m_cells[_x-1, _y] != null && m_didCheck[_x-1, _y] == 0)
			recursiveCheck(_type, _x-1, _y);
	}

	/* assigns didCheck */
	private void recursiveCheckH(int _type, int _x, int _y) {
		m_checkStepsH++;
		Cell c = m_cells[_x, _y];
		if (c.m_type != _type) {
			m_didCheckH[_x, _y] = -1;
			return;
		}
		m_checkComboSizeH++;
		m_didCheckH[_x, _y] = 1;

		//from here, check the 2 horizontally ajacent cells to see if we need to check them as well
		//for each direction, if (1. it is in bounds 2. its a cell 3. has not been iterated over)...
		//check it.
		if (isValidCell(_x+1, _y) && m_cells[_x+1, _y] != null && m_didCheckH[_x+1, _y] == 0)
			recursiveCheckH(_type, _x+1, _y);
		if (isValidCell(_x-1, _y) && m_cells[_x-1, _y] != null && m_didCheckH[_x-1, _y] == 0)
			recursiveCheckH(_type, _x-1, _y);
	}
	/* assigns didCheck */
	private void recursiveCheckV(int _type, int _x, int _y) {
		m_checkStepsV++;
		Cell c = m_cells[_x, _y];
		if (c.m_type != _type) {
			m_didCheckV[_x, _y] = -1;
			return;
		}
		m_checkComboSizeV++;
		m_didCheckV[_x, _y] = 1;

		//from here, check the 2 vertically ajacent cells to see if we need to check them as well
		//for each direction, if (1. it is in bounds 2. its a cell 3. has not been iterated over)...
		//check it.
		if (isValidCell(_x, _y-1) && m_cells[_x, _y-1] != null && m_didCheckV[_x, _y-1] == 0)
			recursiveCheckV(_type, _x, _y-1);
		if (isValidCell(_x, _y+1) && m_cells[_x, _y+1] != null && m_didCheckV[_x, _y+1] == 0)
			recursiveCheckV(_type, _x, _y+1);
	}

	/// <summary>
	/// popMult is the number of cells beyond the minimum plus one; with COMBO_MIN 3, popping 5
	/// cells gives 3. Dodge, block and super add one entry of value 3, while other types add three
	/// entries of value 1.
	/// </summary>
	private void doPopReward(int _type, int _comboSize) {
		int popMult = _comboSize - COMBO_MIN + 1;
		if (_type == Cell.TYPE_DODGE || _type == Cell.TYPE_BLOCK || _type == Cell.TYPE_SUPER)
			addToCombo(_type, popMult);
		else {
			for (int i = 0; i < popMult; i++) {
				addToCombo(_type, 1);
			}
		}
		Audio.playSound("pop1", 0, 0.25f);
	}

	/* =============== COMBO LOGIC ================= */
	private void resetCombo() {
		m_currentComboSize = 0;
	}
	/// <summary>
	/// Appends to the current chain at m_currentComboSize; resetCombo empties it.
	/// </summary>
	private void addToCombo(int _type, int _value) {
		m_currentComboType[m_currentComboSize] = _type;
		m_currentComboValue[m_currentComboSize] = _value;
		m_currentComboSize++;
	}
	/// <summary>
	/// Turns each collected entry into a BattleMove for this player, sends them as one combo, and
	/// empties the chain. Nothing is sent if the chain is empty.
	/// </summary>
	private void submitCombo() {
		if (m_currentComboSize <= 0)
			return;
		BattleMove[] moves = new BattleMove[m_currentComboSize];
		for (int i = 0; i < m_currentComboSize; i++) {
			moves[i] = new BattleMove(
				m_playerIndex,
				getMoveType(m_currentComboType[i]),
				m_currentComboValue[i]);
		}
		m_controller.getBattleFlow().AddMoveCombo(moves);
		resetCombo();
	}
	/// <summary>
	/// Both Special and LaunchSpecial map back to TYPE_SUPER in getCellType, so this mapping and
	/// the one below are not exact inverses.
	/// </summary>
	public BattleMove.MoveType getMoveType(int _cellType) {
		if (_cellType == Cell.TYPE_PUNCH)
			return BattleMove.MoveType.Punch;
		if (_cellType == Cell.TYPE_KICK)
			return BattleMove.MoveType.Kick;
		if (_cellType == Cell.TYPE_BLOCK)
			return BattleMove.MoveType.Block;
		if (_cellType == Cell.TYPE_DODGE)
			return BattleMove.MoveType.Dodge;
		if (_cellType == Cell.TYPE_SUPER)
			return BattleMove.MoveType.Special;
		return BattleMove.MoveType.End;
	}
	public int getCellType(BattleMove.MoveType _type) {
		if (_type == BattleMove.MoveType.Punch)
			return Cell.TYPE_PUNCH;
		if (_type == BattleMove.MoveType.Kick)
			return Cell.TYPE_KICK;
		if (_type == BattleMove.MoveType.Block)
			return Cell.TYPE_BLOCK;
		if (_type == BattleMove.MoveType.Dodge)
			return Cell.TYPE_DODGE;
		if (_type == BattleMove.MoveType.Special)
			return Cell.TYPE_SUPER;
		if (_type == BattleMove.MoveType.LaunchSpecial)
			return Cell.TYPE_SUPER;
		return Cell.TYPE_NONE;
	}

	/* =============== QUEUE HUD LOGIC ================= */
	public float queueX(int _index) {
		return m_queueTop.x;
	}
	public float queueY(int _index) {
		// Each queue entry sits half a cell below the one before it, so the icons overlap.
		return m_queueTop.y - Cell.H / 2f - _index * Cell.H * 0.5f;
	}
	public Vector2 queuePos(int _index) {
		return new Vector2(queueX(_index), queueY(_index));
	}
	/// <summary>
	/// Earlier entries get higher sorting orders, so they draw on top of later ones.
	/// </summary>
	public int queueLayerOrder(int _index) {
		return MAX_COMBO_CHAIN - _index;
	}
	public bool isQueueFresh() {
		return m_queueIsFresh;
	}
	/// <summary>
	/// The queue is marked fresh when an entry is added to an empty queue, and stays so until the
	/// first pop.
	/// </summary>
	public void addToQueue(int _type) {
		if (m_queueSize <= 0) {
			m_queueIsFresh = true;
		}
		Cell c = m_cellPool.create(_type, -1, -1, this);
		c.init(this, _type, -1, -1);
		c.startQueue(m_queueSize);
		c.m_spriteAnimator.GetSpriteRenderer().sortingOrder = queueLayerOrder(m_queueSize);
		m_queueCells[m_queueSize] = c;
		m_queueSize++;
	}
	/// <summary>
	/// If a pop is already waiting, it happens at once; then a new 10-frame wait starts. Quick
	/// repeated calls therefore pop all but the last right away.
	/// </summary>
	public void popQueue() {
		if (m_queuePopWait > 0)
			_popQueue();
		m_queuePopWait = 10;
	}
	/// <summary>
	/// Plays the pop on the front cell and shifts the rest forward, updating each one's index and
	/// draw order.
	/// </summary>
	public void _popQueue() { //actually pops once
		if (m_queueSize <= 0)
			return;
		m_queueIsFresh = false;
		Cell c = m_queueCells[0];
		c.startPop();
		for (int i = 0; i < m_queueSize-1; i++) { //move everything one over
			Cell next = m_queueCells[i+1];
			m_queueCells[i] = next;
			next.m_queueIndex = i;
			next.m_spriteAnimator.GetSpriteRenderer().sortingOrder = queueLayerOrder(i);
		}
		m_queueCells[m_queueSize-1] = null;
		m_queueSize--;
	}
	public void updateQueue() {
		if (m_queuePopWait > 0) {
			m_queuePopWait--;
			if (m_queuePopWait == 0)
				_popQueue();
		}
	}
	public void clearQueue() {
		for (int i = 0; i < m_queueSize; i++) {
			m_queueCells[i].deactivate();
		}
		m_queueSize = 0;
		m_queuePopWait = 0;
		m_cellPool.collect();
	}

	/// <summary>
	/// Arrow input moves the cursor only while accept is not held, because while accept is held
	/// update() reads the arrows as a swap direction. The position is then clamped to the grid.
	/// </summary>
	public void updateCursor() {
		int cx = m_cursorX;
		int cy = m_cursorY;

		if (!m_controller.heldAccept(m_playerIndex)) {
			if (m_controller.pressedUp(m_playerIndex))
				m_cursorY -= 1;
			if (m_controller.pressedDown(m_playerIndex))
				m_cursorY += 1;
			if (m_controller.pressedLeft(m_playerIndex))
				m_cursorX -= 1;
			if (m_controller.pressedRight(m_playerIndex))
				m_cursorX += 1;
		}

		if (m_cursorX != cx || m_cursorY != cy)
			m_usedCursor = true;

		m_cursorX = Mathf.Clamp(m_cursorX, 0, COLS-1);
		m_cursorY = Mathf.Clamp(m_cursorY, 0, ROWS-1);

		// Pulses the cursor's alpha between 0.7 and 1.0.
		float cursorAlpha = 0.85f + 0.15f * Mathf.Sin(Time.realtimeSinceStartup * 15f);

		m_cursorSprite.transform.position = cellPos(m_cursorX, m_cursorY);
		m_cursorSprite.GetSpriteRenderer().color = new Color(1f, 1f, 1f, cursorAlpha);
		m_cursorSprite.SetHidden(!m_usedCursor);
	}

	/* =============== UPDATE ================= */
	public void update() {
		m_stateTimer++;
		if (m_nextState != State.None) { //set state at beginning of frame
			m_state = m_nextState;
			m_nextState = State.None;
			m_stateTimer = 0;
		}
		
		if (m_state == State.Falling) { //POP routine
			// Pops only after every cell has rested for 4 frames. After a pop, cells are falling
			// again, so the second isSettled check fails and the state stays Falling until a pass
			// with no match has settled. Chains keep resolving this way.
			if (isSettled(4)) { //pop routine at end of swap, or after fill after pop
				if (checkAllMatches(true) > 0) {
					submitCombo();
					fall();
					doFill();
					fall();
					//back to Falling state
				}
				if (isSettled(4)) { //pop didn't happen or recent pop finished falling
					m_nextState = State.Playing;
				}
			}
		}
		else if (m_state == State.Swapping) { //trying to swap, not shown, will swap back if failed
			Cell c = m_grabbedCell;
			int col = c.m_col;
			int row = c.m_row;
			int swapCol = col;
			int swapRow = row;
			if (m_swapDir == Dir.Left)
				swapCol -= 1;
			else if (m_swapDir == Dir.Right)
				swapCol += 1;
			else if (m_swapDir == Dir.Up)
				swapRow -= 1;
			else if (m_swapDir == Dir.Down)
				swapRow += 1;
			bool valid = isValidCell(col, row) && isValidCell(swapCol, swapRow);
			if (m_stateTimer == 0) {
				Audio.playSound("woosh", 0, 1f);
				if (valid) {
					// The copy is taken before swapping, so the restore on frame 10 can undo it.
					copyCells();
					swapCells(col, row, swapCol, swapRow);
					m_swapDir = (Dir)(((int)m_swapDir + 2) % (int)Dir.Total); //opposite direction
				} else {
					m_grabbedCell = null;
					m_swapDir = Dir.None;
					m_nextState = State.Playing; //swap failed; go back to playing
				}
			}
			// On frame 8, if either swapped cell now makes a line, the chain is resolved and
			// Falling is queued. That transition takes effect before frame 10, so the restore
			// below runs only when the swap made no match.
			if (m_stateTimer == 8) {
				if (valid) {
					int c1sz = checkMatches(col, row);
					int c2sz = checkMatches(swapCol, swapRow);
					if (c1sz > 0 || c2sz > 0) {
						m_grabbedCell = null;
						m_swapDir = Dir.None;
						//swap succeded; do the checking!
						checkAllMatches(true, col, row); //do necessary pops
						submitCombo();
						fall();
						doFill();
						fall();
						m_nextState = State.Falling;
					}
				}
			}
			if (m_stateTimer == 10) {
				m_grabbedCell = null;
				m_swapDir = Dir.None;
				restoreCells();
				m_nextState = State.Playing;
			}
		}
		else if (m_state == State.Playing) { //wait for user to swap
			// Any AI level above 0 hands control to PlayingAI for this turn.
			if (m_aiLevel > 0) {
				m_nextState = State.PlayingAI;
				return;
			}
			int col = getCol(m_controller.mouseX());
			int row = getRow(m_controller.mouseY());
			bool validPlayer = canPlay();
			if (validPlayer && m_controller.mousePress() && m_grabbedCell == null) { //grab cell
				if (isValidCell(col, row) && m_cells[col, row] != null)
					m_grabbedCell = m_cells[col, row];
			}
			if (m_controller.mouseDown() && m_grabbedCell != null) { //dragging cell
				m_popCombo = 0;
				Cell c = m_grabbedCell;
				int gCol = c.m_col;
				int gRow = c.m_row;
				bool swapped = true;
				float threshold = 2f;
				// A drag counts as a swap when the pointer enters another column or row, or moves
				// more than 2 units in one frame. Columns are checked first; a positive mouseDY
				// means Up because row indices grow downward.
				if (col < gCol || m_controller.mouseDX() < -threshold)
					m_swapDir = Dir.Left;
				else if (col > gCol || m_controller.mouseDX() > threshold)
					m_swapDir = Dir.Right;
				else if (row < gRow || m_controller.mouseDY() > threshold)
					m_swapDir = Dir.Up;
				else if (row > gRow || m_controller.mouseDY() < -threshold)
					m_swapDir = Dir.Down;
				else
					swapped = false;
				if (swapped) {
					m_nextState = State.Swapping;
				}
			}
			// Releasing the mouse drops the grab, unless a swap has just been queued that still
			// needs m_grabbedCell.
			if (!m_controller.mouseDown() && m_nextState != State.Swapping) {
				m_grabbedCell = null;
			}

			if (validPlayer && m_usedCursor) {
				int cCol = m_cursorX;
				int cRow = m_cursorY;
				// While accept is held, the cell under the cursor is grabbed every frame, and an
				// arrow press picks the swap direction.
				if (m_controller.heldAccept(m_playerIndex)) { //is holding a
					if (isValidCell(cCol, cRow) && m_cells[cCol, cRow] != null)
						m_grabbedCell = m_cells[cCol, cRow];
					else
						m_grabbedCell = null;
					if (m_grabbedCell) {
						bool swapped = true;
						if (m_controller.pressedUp(m_playerIndex))
							m_swapDir = Dir.Up;
						else if (m_controller.pressedDown(m_playerIndex))
							m_swapDir = Dir.Down;
						else if (m_controller.pressedLeft(m_playerIndex))
							m_swapDir = Dir.Left;
						else if (m_controller.pressedRight(m_playerIndex))
							m_swapDir = Dir.Right;
						else
							swapped = false;
						if (swapped) {
							m_nextState = State.Swapping;
						}
					}
				} else { //not holding a
					// Without accept held, a swipe input swaps the cell under the cursor in that
					// direction.
					bool swapped = true;
					if (m_controller.pressedSwipeUp(m_playerIndex))
						m_swapDir = Dir.Up;
					else if (m_controller.pressedSwipeDown(m_playerIndex))
						m_swapDir = Dir.Down;
					else if (m_controller.pressedSwipeLeft(m_playerIndex))
						m_swapDir = Dir.Left;
					else if (m_controller.pressedSwipeRight(m_playerIndex))
						m_swapDir = Dir.Right;
					else
						swapped = false;
					if (swapped) {
						if (isValidCell(cCol, cRow) && m_cells[cCol, cRow] != null)
							m_grabbedCell = m_cells[cCol, cRow];
						else
							m_grabbedCell = null;
					}
					if (swapped && m_grabbedCell) { //need grabbed cell
						m_nextState = State.Swapping;
					}
				}
			}
		}
		else if (m_state == State.PlayingAI) { //wait for ai to input
			// The AI evaluates one cell per frame for COLS * ROWS frames, then picks the best
			// move. After that it walks the cursor toward the chosen cell, one step every 16
			// frames, columns before rows, and queues the swap when the cursor arrives.
			if (m_stateTimer == 0) { //start routine
				aiThinkStart();
			}
			m_usedCursor = true;
			int totalSteps = COLS * ROWS;

			if (canPlay()) {
				if (m_aiStep < totalSteps) { //phase 1: think
					aiThinkStep(m_aiStep);
					m_aiStep++;
					if (m_aiStep == totalSteps) { //done thinking, phase 2
						aiDoBestMove();
					}
				}
				if (m_aiStep >= totalSteps) { //phase 2: move cursor to cell
					int gCol = m_grabbedCell.m_col;
					int gRow = m_grabbedCell.m_row; //col/row of grabbed cell
					if (m_stateTimer % 16 == 0) { //move every 16 frames
						if (gCol < m_cursorX)
							m_cursorX--;
						else if (gCol > m_cursorX)
							m_cursorX++;
						else if (gRow < m_cursorY)
							m_cursorY--;
						else if (gRow > m_cursorY)
							m_cursorY++;

						if (gCol == m_cursorX && gRow == m_cursorY) {
							m_nextState = State.Swapping;
						}
					}
				}
			}
		}
	}
	public void postUpdate() {
		//NOTE: call this ONLY if every other board in the world has updated (so they don't reappear in between)
		updateQueue();
		updateCursor();
		updateFlash();
	}

	/// <summary>
	/// Input and AI play stop once this player's avatar is in the Win or Dead state.
	/// </summary>
	private bool canPlay() {
		AvatarController.AvatarState playerState = m_controller.getBattleFlow().GetPlayerState(m_playerIndex);
		if (playerState == AvatarController.AvatarState.Win
			|| playerState == AvatarController.AvatarState.Dead)
			return false;
		return true;
	}

	public void shake(float _amount) {
		for (int col = 0; col < COLS; col++) {
			for (int row = 0; row < ROWS; row++) {
				m_cells[col, row].m_shake.setShake(_amount);
			}
		}
	}

	/// <summary>
	/// Applies the current flash color and then fades it; a full flash fades out over 20 calls at
	/// 0.05 alpha each.
	/// </summary>
	private void updateFlash() {
		m_flash.GetSpriteRenderer().color = m_flashColor;
		m_flashColor.a -= 0.05f;
		if (m_flashColor.a < 0f)
			m_flashColor.a = 0f;
	}
	private void resetFlash() {
		m_flashColor.r = 1f;
		m_flashColor.g = 1f;
		m_flashColor.b = 1f;
		m_flashColor.a = 0f;
	}
	private void setFlashRGBA(float _r, float _g, float _b, float _a) {
		m_flashColor.r = _r;
		m_flashColor.g = _g;
		m_flashColor.b = _b;
		m_flashColor.a = _a;
	}
	public void FlashDamage() {
		setFlashRGBA(1f, 0f, 0f, 1f);
	}
	public void FlashBlock() {
		setFlashRGBA(0f, 1f, 0f, 1f);
	}

	/* =============== AI ================= */
	public void setAILevel(int _aiLevel) {
		m_aiLevel = _aiLevel;
	}

	/// <summary>
	/// Chooses the first cell, in column-major order, that has the largest stored combo size.
	/// Because bestComboSize starts at -1, some cell is always chosen, even when no swap makes a
	/// match.
	/// </summary>
	private void aiDoBestMove() {
		//reads aiMoves;
		int bCol = -1;
		int bRow = -1;
		int bestComboSize = -1;
		for (int col = 0; col < COLS; col++) {
			for (int row = 0; row < ROWS; row++) {
				if (m_aiMoves[col, row].comboSize > bestComboSize) {
					bCol = col;
					bRow = row;
					bestComboSize = m_aiMoves[col, row].comboSize;
				}
			}
		}
		if (bestComboSize <= 0)
			print("AI: I didn't find any moves to do!?");
		m_grabbedCell = m_cells[bCol, bRow];
		m_swapDir = m_aiMoves[bCol, bRow].dir;
	}

	/* =============== AI ROUTINES ================= */
	private void aiThinkStart() {
		aiClear();
		m_aiStartX = Random.Range(0, COLS);
		m_aiStartY = Random.Range(0, ROWS);
		m_aiStep = 0;
	}
	/// <summary>
	/// Column and row both advance by _step. Since 7 and 6 share no factor, steps 0 to 41 visit
	/// each of the 42 cells exactly once, starting from a random cell.
	/// </summary>
	private void aiThinkStep(int _step) { //call after aiThinkStart
		int col = (m_aiStartX + _step) % COLS;
		int row = (m_aiStartY + _step) % ROWS;
		aiThink(col, row);
	}
	/// <summary>
	/// The buffer order Up, Right, Down, Left is cast straight to Dir through the winning index, so
	/// it must match the numbering of Dir.
	/// </summary>
	private void aiThink(int _x, int _y) {
		m_aiBuffer[0] = aiThink(Dir.Up, _x, _y);
		m_aiBuffer[1] = aiThink(Dir.Right, _x, _y);
		m_aiBuffer[2] = aiThink(Dir.Down, _x, _y);
		m_aiBuffer[3] = aiThink(Dir.Left, _x, _y);
		int larg = Util.largest(m_aiBuffer[0], m_aiBuffer[1], m_aiBuffer[2], m_aiBuffer[3]);
		m_aiMoves[_x, _y].dir = (Dir)larg;
		m_aiMoves[_x, _y].comboSize = m_aiBuffer[larg];
	}
	/// <summary>
	/// Tries the swap on the live grid, measures the largest match without popping, and restores
	/// the grid. A swap off the board scores 0.
	/// </summary>
	private int aiThink(Dir _swapDir, int _x, int _y) {
		int fromCol = _x;
		int fromRow = _y;
		int swapCol = _x;
		int swapRow = _y;
		if (_swapDir == Dir.Left)
			swapCol = fromCol - 1;
		else if (_swapDir == Dir.Right)
			swapCol = fromCol + 1;
		else if (_swapDir == Dir.Up)
			swapRow = fromRow - 1;
		else if (_swapDir == Dir.Down)
			swapRow = fromRow + 1;
		if (!isValidCell(swapCol, swapRow))
			return 0;
		copyCells();
		swapCells(fromCol, fromRow, swapCol, swapRow);
		int sz = checkAllMatches(false, _x, _y);
		restoreCells();
		return sz;
	}
	private void aiClear() {
		for (int col = 0; col < COLS; col++) {
			for (int row = 0; row < ROWS; row++) {
				m_aiMoves[col, row].clear();
			}
		}
	}
}
