/*
 * Drives two puzzle boards from one place. It wires up the boards, cell pools and battle flow
 * once, starts a match, and then updates both boards and both pools in a fixed order on every
 * physics tick. Input is sampled in Update into a table indexed by action and player, and
 * FixedUpdate consumes it. After each tick the table is shifted into a previous copy, so the
 * pressed and held queries compare this tick with the last one. Mouse button and world position
 * follow the same sample-then-tick scheme, and match setup reads the game mode from GameSettings,
 * when it exists, to decide which player is AI.
 */
using UnityEngine;

public class PuzzleController : MonoBehaviour {

	public GameObject battleFlow;
	public GameObject cellPool1;
	public GameObject cellPool2;
	public GameObject board1;
	public GameObject board2;

	public bool player1IsAI;
	public bool player2IsAI;

	private Board[]			m_boards;
	private CellPool[]		m_cellPools;
	private BattleFlow		m_battleFlow;
	private Camera			m_camera;
	private int				m_timer;
	/// <summary>
	/// Set at the end of construct; it makes any later call to construct return at once.
	/// </summary>
	private bool			constructed;

	private bool			m_mouseCheck;
	private bool			m_mouseDown;
	private bool			m_mousePress;
	private bool			m_inputSampled;
	private Vector2			m_mousePos;
	private Vector2			m_mouseLastPos;

	public int PunchChance = 100;
	public int KickChance = 100;
	public int BlockChance = 75;
	public int DodgeChance = 75;
	public int SuperChance = 50;

	/// <summary>
	/// Sizes the board, pool and input arrays. The code addresses indices 0 and 1 directly, so this
	/// value has to stay 2.
	/// </summary>
	public static int MAX_PLAYERS = 2;

	/// <summary>
	/// Indexed [action, player]. An entry is true if the action was seen in any Update since the
	/// last tick, and m_inputsPrev holds the same table for the tick before.
	/// </summary>
	private bool[,] m_inputs;
	private bool[,] m_inputsPrev;

	private void construct() {
		// cannot re-construct
		if (constructed) {
			return;
		}

		print("doing puzzlecontroller construct");

		m_boards = new Board [MAX_PLAYERS];
		m_boards[0] = board1.GetComponent<Board>();
		m_boards[1] = board2.GetComponent<Board>();

		m_cellPools = new CellPool [MAX_PLAYERS];
		m_cellPools[0] = cellPool1.GetComponent<CellPool>();
		m_cellPools[1] = cellPool2.GetComponent<CellPool>();

		m_battleFlow = battleFlow.GetComponent<BattleFlow>();

		// Needs a scene object named BoardCamera that has a Camera; Update uses it to convert the
		// mouse position to world space.
		m_camera = GameObject.Find("BoardCamera").GetComponent<Camera>();

		m_cellPools[0].construct( 100 );
		m_cellPools[1].construct( 100 );

		m_boards[0].construct();
		m_boards[1].construct();

		m_boards[0].setTopLeft( board1.transform.position );
		m_boards[1].setTopLeft( board2.transform.position );

		// The input tables are allocated only here, so clearInputs and getInputs depend on
		// construct having run.
		m_inputs = new bool[(int)PlayerInput.NUM_INPUT_ACTIONS,MAX_PLAYERS];
		m_inputsPrev = new bool[(int)PlayerInput.NUM_INPUT_ACTIONS,MAX_PLAYERS];

		constructed = true;

		print( name + " has been constructed" );
	}

	private void Start() {
		// construct controller before board componenets (boards reference controller)
		if (!constructed) {
			construct();
		}

		// StartMatch uses the pools and boards, so it has to come after construct.
		StartMatch();
	}

	/// <summary>
	/// Can be called again to restart, because it hard-clears both pools and re-inits both boards.
	/// Without GameSettings, the inspector values of player1IsAI and player2IsAI are kept.
	/// </summary>
	public void StartMatch() {
		// If games settings exists
		if (GameSettings.Instance)
		{
			if (GameSettings.Instance.SeletedGameMode == GameSettings.GameMode.SinglePlayer)
			{
				player1IsAI = false;
				player2IsAI = true;
			}
			else if (GameSettings.Instance.SeletedGameMode == GameSettings.GameMode.Versus)
			{
				player1IsAI = false;
				player2IsAI = false;
			}
		}

		// clear existing cells from cell pools
		m_cellPools[0].hardClear();
		m_cellPools[1].hardClear();

		// init boards
		m_boards[0].init( 0, m_cellPools[0] );
		m_boards[1].init( 1, m_cellPools[1] );

		// set to default AI
		if (player1IsAI) {
			m_boards[0].setAILevel( 1 );
		}
		if (player2IsAI) {
			m_boards[1].setAILevel( 1 );
		}

		// clear inputs
		clearInputs();

		// clear timer
		m_timer = 0;

		// clear mouse states
		m_mouseCheck = false;
		m_mouseDown = false;
		m_mousePress = false;
		m_mousePos = Vector2.zero;
		m_mouseLastPos = Vector2.zero;

		// music
		Audio.playSong( "getaway", true );
	}

	/// <summary>
	/// Each physics tick makes sure input was sampled, latches the mouse state, updates both
	/// boards, then post-updates both boards, then updates both pools, and finally rolls the input
	/// tables. Both boards finish update before either one runs postUpdate.
	/// </summary>
	private void FixedUpdate() {

		// a second tick in one frame follows no Update, so it samples the input itself
		if (!m_inputSampled) {
			Update();
		}
		// Cleared so that a further tick in the same frame samples input itself; the next Update
		// sets the flag again.
		m_inputSampled = false;

		// increment timer for board updator
		m_timer++;

		// update mouse press states
		m_mouseDown = m_mouseCheck;

		// update boards
		m_boards[0].update();
		m_boards[1].update();

		// update post battle
		m_boards[0].postUpdate();
		m_boards[1].postUpdate();

		// update cell pools
		m_cellPools[0].updateAll();
		m_cellPools[1].updateAll();

		// update mouse
		m_mouseLastPos = m_mousePos;

		// clear per-update state
		m_mouseCheck = false;
		// Both flags last a single tick.
		m_mousePress = false;

		// refresh inputs once every physics tick
		clearInputs();
	}

	/// <summary>
	/// Only sets flags and never clears them. A button held in any frame between two ticks
	/// therefore counts for the next tick, even if it was released before that tick.
	/// </summary>
	private void Update() {
		if (Input.GetMouseButton(0)) {
			
			// A press is the button held while it was not down at the last tick. Once a tick
			// latches m_mouseDown as true, later frames no longer set m_mousePress until the
			// button is released for a whole tick.
			if (!m_mouseDown) {
				m_mousePress = true;
			}

			m_mouseCheck = true;
		}

		// update mouse position in world space
		m_mousePos = m_camera.ScreenToWorldPoint( new Vector3( Input.mousePosition.x , Input.mousePosition.y , Camera.main.nearClipPlane ) );

		// get inputs per-update
		getInputs();
		m_inputSampled = true;
	}

	public BattleFlow getBattleFlow() {
		return m_battleFlow;
	}

	/// <summary>
	/// _index must be 0 or 1; any other value throws IndexOutOfRangeException.
	/// </summary>
	public Board getBoard( int _index ) {
		return m_boards[_index];
	}

	public bool mouseDown() {
		return m_mouseDown;
	}

	public bool mousePress() {
		return m_mousePress;
	}

	public Vector2 mousePos() { 
		return m_mousePos;
	}

	public float mouseX() {
		return m_mousePos.x;
	}

	public float mouseY() {
		return m_mousePos.y;
	}

	/// <summary>
	/// The change since the last tick. For example, a position of 3.0 now and 2.5 at the end of the
	/// last tick gives 0.5.
	/// </summary>
	public float mouseDX() {
		return m_mousePos.x - m_mouseLastPos.x;
	}

	public float mouseDY() {
		return m_mousePos.y - m_mouseLastPos.y;
	}

	/// <summary>
	/// Each call copies the current table into the previous one, then resets the current one. For
	/// example, with the stick held up before ticks 1 and 2, tick 1 reports pressedUp, and tick 2
	/// reports heldUp because tick 1's value was shifted into m_inputsPrev.
	/// </summary>
	private void clearInputs() {
		for (int p = 0; p < MAX_PLAYERS; p++) {
			for (int a = 0; a < (int)PlayerInput.NUM_INPUT_ACTIONS; a++) {
				// save last update state
				m_inputsPrev[a, p] = m_inputs[a, p];

				// reset current state
				m_inputs[a, p] = false;
			}
		}
	}

	private void getInputs() {
		// An axis value of 0.5 sets MOVE_UP, -0.5 sets MOVE_DOWN, and any value between -0.2 and
		// 0.2 sets nothing.
		const float threshold = 0.2f;

		if (Input.GetAxis("Vertical0") > threshold) {
			m_inputs[(int)PlayerInput.MOVE_UP, 0] = true;
		}
		if (Input.GetAxis("Vertical1") > threshold) {
			m_inputs[(int)PlayerInput.MOVE_UP, 1] = true;
		}
		if (Input.GetAxis("Vertical0") < -threshold) {
			m_inputs[(int)PlayerInput.MOVE_DOWN, 0] = true;
		}
		if (Input.GetAxis("Vertical1") < -threshold) {
			m_inputs[(int)PlayerInput.MOVE_DOWN, 1] = true;
		}
		if (Input.GetAxis("Horizontal0") > threshold) {
			m_inputs[(int)PlayerInput.MOVE_RIGHT, 0] = true;
		}
		if (Input.GetAxis("Horizontal1") > threshold) {
			m_inputs[(int)PlayerInput.MOVE_RIGHT, 1] = true;
		}
		if (Input.GetAxis("Horizontal0") < -threshold) {
			m_inputs[(int)PlayerInput.MOVE_LEFT, 0] = true;
		}
		if (Input.GetAxis("Horizontal1") < -threshold) {
			m_inputs[(int)PlayerInput.MOVE_LEFT, 1] = true;
		}

		if (Input.GetAxis("RSVertical0") > threshold) {
			m_inputs[(int)PlayerInput.SWIPE_UP, 0] = true;
		}
		if (Input.GetAxis("RSVertical1") > threshold) {
			m_inputs[(int)PlayerInput.SWIPE_UP, 1] = true;
		}
		if (Input.GetAxis("RSVertical0") < -threshold) {
			m_inputs[(int)PlayerInput.SWIPE_DOWN, 0] = true;
		}
		if (Input.GetAxis("RSVertical1") < -threshold) {
			m_inputs[(int)PlayerInput.SWIPE_DOWN, 1] = true;
		}
		if (Input.GetAxis("RSHorizontal0") > threshold) {
			m_inputs[(int)PlayerInput.SWIPE_RIGHT, 0] = true;
		}
		if (Input.GetAxis("RSHorizontal1") > threshold) {
			m_inputs[(int)PlayerInput.SWIPE_RIGHT, 1] = true;
		}
		if (Input.GetAxis("RSHorizontal0") < -threshold) {
			m_inputs[(int)PlayerInput.SWIPE_LEFT, 0] = true;
		}
		if (Input.GetAxis("RSHorizontal1") < -threshold) {
			m_inputs[(int)PlayerInput.SWIPE_LEFT, 1] = true;
		}

		if (Input.GetButton("Accept0")) {
			m_inputs[(int)PlayerInput.ACCEPT, 0] = true;
		}

		if (Input.GetButton("Accept1")) {
			m_inputs[(int)PlayerInput.ACCEPT, 1] = true;
		}

		// Start is one shared button, so it sets START for both players.
		if (Input.GetButton("Start")) {
			m_inputs[(int)PlayerInput.START, 0] = true;
		}

		if (Input.GetButton("Start")) {
			m_inputs[(int)PlayerInput.START, 1] = true;
		}
	}

	/// <summary>
	/// The pressed queries are true only on the first tick of a hold: the action is set now and was
	/// not set at the previous tick.
	/// </summary>
	public bool pressedUp(int _player) {
		return m_inputs[(int)PlayerInput.MOVE_UP, _player] && !m_inputsPrev[(int)PlayerInput.MOVE_UP, _player];
	}

	public bool pressedDown(int _player) {
		return m_inputs[(int)PlayerInput.MOVE_DOWN, _player] && !m_inputsPrev[(int)PlayerInput.MOVE_DOWN, _player];
	}

	public bool pressedLeft(int _player) {
		return m_inputs[(int)PlayerInput.MOVE_LEFT, _player] && !m_inputsPrev[(int)PlayerInput.MOVE_LEFT, _player];
	}

	public bool pressedRight(int _player) {
		return m_inputs[(int)PlayerInput.MOVE_RIGHT, _player] && !m_inputsPrev[(int)PlayerInput.MOVE_RIGHT, _player];
	}

	public bool pressedSwipeUp(int _player) {
		return m_inputs[(int)PlayerInput.SWIPE_UP, _player] && !m_inputsPrev[(int)PlayerInput.SWIPE_UP, _player];
	}

	public bool pressedSwipeDown(int _player) {
		return m_inputs[(int)PlayerInput.SWIPE_DOWN, _player] && !m_inputsPrev[(int)PlayerInput.SWIPE_DOWN, _player];
	}

	public bool pressedSwipeLeft(int _player) {
		return m_inputs[(int)PlayerInput.SWIPE_LEFT, _player] && !m_inputsPrev[(int)PlayerInput.SWIPE_LEFT, _player];
	}

	public bool pressedSwipeRight(int _player) {
		return m_inputs[(int)PlayerInput.SWIPE_RIGHT, _player] && !m_inputsPrev[(int)PlayerInput.SWIPE_RIGHT, _player];
	}

	public bool pressedAccept(int _player) {
		return m_inputs[(int)PlayerInput.ACCEPT, _player] && !m_inputsPrev[(int)PlayerInput.ACCEPT, _player];
	}

	public bool pressedStart(int _player) {
		return m_inputs[(int)PlayerInput.START, _player] && !m_inputsPrev[(int)PlayerInput.START, _player];
	}

	/// <summary>
	/// The held queries are true from the second consecutive tick onwards, so a pressed query and
	/// the matching held query are never both true on the same tick.
	/// </summary>
	public bool heldUp(int _player) {
		return m_inputs[(int)PlayerInput.MOVE_UP, _player] && m_inputsPrev[(int)PlayerInput.MOVE_UP, _player];
	}

	public bool heldDown(int _player) {
		return m_inputs[(int)PlayerInput.MOVE_DOWN, _player] && m_inputsPrev[(int)PlayerInput.MOVE_DOWN, _player];
	}

	public bool heldLeft(int _player) {
		return m_inputs[(int)PlayerInput.MOVE_LEFT, _player] && m_inputsPrev[(int)PlayerInput.MOVE_LEFT, _player];
	}

	public bool heldRight(int _player) {
		return m_inputs[(int)PlayerInput.MOVE_RIGHT, _player] && m_inputsPrev[(int)PlayerInput.MOVE_RIGHT, _player];
	}

	public bool heldSwipeUp(int _player) {
		return m_inputs[(int)PlayerInput.SWIPE_UP, _player] && m_inputsPrev[(int)PlayerInput.SWIPE_UP, _player];
	}

	public bool heldSwipeDown(int _player) {
		return m_inputs[(int)PlayerInput.SWIPE_DOWN, _player] && m_inputsPrev[(int)PlayerInput.SWIPE_DOWN, _player];
	}

	public bool heldSwipeLeft(int _player) {
		return m_inputs[(int)PlayerInput.SWIPE_LEFT, _player] && m_inputsPrev[(int)PlayerInput.SWIPE_LEFT, _player];
	}

	public bool heldSwipeRight(int _player) {
		return m_inputs[(int)PlayerInput.SWIPE_RIGHT, _player] && m_inputsPrev[(int)PlayerInput.SWIPE_RIGHT, _player];
	}

	public bool heldAccept(int _player) {
		return m_inputs[(int)PlayerInput.ACCEPT, _player] && m_inputsPrev[(int)PlayerInput.ACCEPT, _player];
	}

	public bool heldStart(int _player) {
		return m_inputs[(int)PlayerInput.START, _player] && m_inputsPrev[(int)PlayerInput.START, _player];
	}

	/// <summary>
	/// Prints the name of every action that is currently set, for each player.
	/// </summary>
	private void printInputs() {
		for (int p = 0; p < MAX_PLAYERS; p++) {
			for (int a = 0; a < (int)PlayerInput.NUM_INPUT_ACTIONS; a++) {
				if (m_inputs[a, p]) {
					print( ((PlayerInput)a).ToString() );
				}
			}
		}
	}
}
