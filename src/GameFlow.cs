/*
 * Runs a three-state machine each frame. Intro moves to Gameplay on the first Update, and
 * OnStateChange fires once for each frame whose state differs from the previous frame's.
 */
using UnityEngine;

public class GameFlow : MonoBehaviour {

	public enum GameState
	{
		Intro,
		Gameplay,
		GameOver
	}

	private GameState mState;
	private GameState mLastState;

	private BattleFlow mBattleFlow;

	// Use this for initialization
	void Start () {
		mState = GameState.Intro;
		mLastState = GameState.Intro;
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch (mState)
		{
			case GameState.Intro:
				mState = GameState.Gameplay;
				break;

			case GameState.Gameplay:
				break;

			case GameState.GameOver:
				break;
		}

		
		if (mState != mLastState)
		{
			OnStateChange();
		}

		// Recorded after the check, so each change is seen exactly once.
		mLastState = mState;
	}


	void OnStateChange()
	{
		if (mState == GameState.Gameplay)
		{
		}
	}
}
