/*
 * Runs a two-player match: it queues combos of BattleMoves, plays them one move at a time on the
 * attacking avatar, and keeps the camera centred between the avatars. Update drives three states:
 * StartMatch wires avatars, boards and puzzle controller then moves to Idle, Idle takes the next
 * combo, and ProcessingCombo waits for each move to finish before starting the next. AddMoveCombo
 * pushes each move's cell type onto a board queue, and a board entry is popped as each move
 * starts. Restart requests set a flag that LateUpdate turns back into StartMatch.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;



public class BattleFlow : MonoBehaviour {



    //
    // Combo moves
    //

    Queue<BattleMove[]> mComboQueue;
    /// <summary>
    /// Combo being played and the position of the current move within it.
    /// </summary>
    BattleMove[] mComboInProgress;
    int mMoveIndex;



    //
    // State machine
    //

    public enum FlowState
    {
        StartMatch,
        Idle,
        ProcessingCombo
    }

    FlowState mState;
    /// <summary>
    /// Seconds since the last state change; reset on every transition.
    /// </summary>
    float mStateTimer;



    //
    // Avatars
    //

    AvatarController[] mAvatars;
    int mAttackingAvatarIndex; // player whose move we're processing
    int mDodgingAvatarIndex; // opponent whose move we're processing



    //
    // Puzzle
    //

    public GameObject puzzleController;
    PuzzleController mPuzzleController;
    /// <summary>
    /// Filled only in StartMatch, so AddMoveCombo before the first match setup finds null boards.
    /// </summary>
    Board[] mBoards;



    //
    // Debug!
    //

    bool mDoRestart;



    /// <summary>
    /// Only builds containers; the first Update performs match setup because the state starts at
    /// StartMatch.
    /// </summary>
    void Start ()
    {
        mComboQueue = new Queue<BattleMove[]>();

        mAvatars = new AvatarController[2];
        mAvatars[0] = transform.Find("Avatars/0").GetComponent<AvatarController>();
        mAvatars[1] = transform.Find("Avatars/1").GetComponent<AvatarController>();

        mPuzzleController = puzzleController.GetComponent<PuzzleController>();

        mBoards = new Board[2];

        mDoRestart = false;

        mState = FlowState.StartMatch;
        mStateTimer = 0.0f;
    }



    /// <summary>
    /// Links avatars to each other, their player indices and boards before calling each avatar's
    /// StartMatch, and clears queued combos so a restart does not replay them.
    /// </summary>
    public void StartMatch()
    {
        mState = FlowState.Idle;
        mStateTimer = 0.0f;

        mBoards[0] = mPuzzleController.getBoard(0);
        mBoards[1] = mPuzzleController.getBoard(1);

        mAvatars[0].SetEnemy(mAvatars[1]);
        mAvatars[1].SetEnemy(mAvatars[0]);

        mAvatars[0].SetPlayerIndex(0);
        mAvatars[1].SetPlayerIndex(1);

        mAvatars[0].SetBoard(mBoards[0]);
        mAvatars[1].SetBoard(mBoards[1]);

        mComboQueue.Clear();
        mAvatars[0].StartMatch();
        mAvatars[1].StartMatch();

        mPuzzleController.StartMatch();

        mAttackingAvatarIndex = 0;

        mDoRestart = false;
    }
	


	void Update ()
    {
        // DEBUGGING

        if( Input.GetKeyDown(KeyCode.Escape) )
        {
            SceneManager.LoadScene("TitleScene");
        }

        // Restart is only flagged here; LateUpdate applies it so the rest of this frame finishes
        // in the current state.
        if ( Input.GetKeyDown(KeyCode.R) || Input.GetButtonDown("Start") )
        {
            mDoRestart = true;
        }

        mStateTimer += Time.deltaTime;

        if( mState == FlowState.StartMatch )
        {
            StartMatch();
        }
        else if( mState == FlowState.Idle )
        {
            if( mComboQueue.Count > 0 )
            {
                mComboInProgress = mComboQueue.Dequeue();
                mMoveIndex = 0;

                // The whole combo is attributed to the player of its first move; an empty array
                // would throw here.
                BattleMove move = mComboInProgress[0];
                mAttackingAvatarIndex = move.mPlayerIndex;
                mAvatars[mAttackingAvatarIndex].OnComboStart();
                mAvatars[mAttackingAvatarIndex].StartMove(move);

                // Removes the board entry added for this move in AddMoveCombo.
                mBoards[mAttackingAvatarIndex].popQueue();

                mState = FlowState.ProcessingCombo;
                mStateTimer = 0.0f;
            }
        }
        else if( mState == FlowState.ProcessingCombo )
        {
            // wait for attacker to finish a move before starting the next one
            if( mAvatars[mAttackingAvatarIndex].IsDoneMove() )
            {
                // For a 3-move combo, finishing moves 0 and 1 starts the next one, and finishing
                // move 2 makes the index 3, which ends the combo.
                ++mMoveIndex;
                if( mMoveIndex >= mComboInProgress.Length )
                {
                    mAvatars[mAttackingAvatarIndex].OnComboDone();
                    mState = FlowState.Idle;
                    mStateTimer = 0.0f;
                }
                else
                {
                    mAvatars[mAttackingAvatarIndex].StartMove(mComboInProgress[mMoveIndex]);

                    mBoards[mAttackingAvatarIndex].popQueue();
                }
            }
        }

        // Midpoint of the two avatars, e.g. x 0 and 4 give 2; y is forced to 0 so the camera
        // tracks only horizontally.
        Vector2 v2CameraPos = (Vector2)mAvatars[0].transform.position + ((Vector2)mAvatars[1].transform.position - (Vector2)mAvatars[0].transform.position)/2.0f;
        v2CameraPos.y = 0.0f;
        Camera.main.transform.GetComponent<BasicCamera>().SetTarget(v2CameraPos);
    }



    /// <summary>
    /// Runs after every Update, so the new match setup happens in the next frame's Update.
    /// </summary>
    void LateUpdate()
    {
        if( mDoRestart )
        {
            mDoRestart = false;
            mState = FlowState.StartMatch;
            mStateTimer = 0.0f;
        }
    }



    public void AddMoveCombo( BattleMove[] _combo )
    {
        for( int cIndex = 0; cIndex < _combo.Length; ++cIndex )
        {
            int playerIndex = _combo[cIndex].mPlayerIndex;
            // Each move adds its cell type to the board of the player who makes it.
            mBoards[playerIndex].addToQueue(mBoards[playerIndex].getCellType(_combo[cIndex].mMoveType));
        }

        mComboQueue.Enqueue(_combo);
    }



    public AvatarController.AvatarState GetPlayerState( int _playerIndex )
    {
        return mAvatars[_playerIndex].GetState();
    }



}
