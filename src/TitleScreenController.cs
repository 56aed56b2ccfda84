/*
 * Runs the title menu. Up or down toggles between the two mode sprites, Return or Accept0 stores
 * the chosen mode in GameSettings and loads GameScene, and Escape quits. The selected sprite
 * pulses in size every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleScreenController : MonoBehaviour {

	public GameObject SinglePlayerSprite;
	public GameObject VersusSprite;

	GameObject mSelectedSprite;

	// Analogue stick hack
	float lastAnalogueValue;

	SpriteRenderer mFade;



	// Use this for initialization
	void Start ()
	{
		mSelectedSprite = SinglePlayerSprite;

		// Make selected sprite large
		mSelectedSprite.transform.localScale = new Vector3(1.3f, 1.3f, 1f);

		// Analogue imput hack
		lastAnalogueValue = 0;

		mFade = GameObject.Find("Fade").GetComponent<SpriteRenderer>();

		// start music
		Audio.playSong( "prelude", true );
	}
	
	// Update is called once per frame
	void Update () {

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}

		// The stick counts as one step only when its magnitude crosses 0.5. Going from 0.3 last
		// frame to 0.7 now toggles, but holding at 0.7 the next frame does not, because
		// lastAnalogueValue is stored at the end of each Update.
		float axis = Input.GetAxis("Vertical0");

		// Check for button policy
		if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow) ||
			(
			Mathf.Abs(axis) > 0.5f && Mathf.Abs(lastAnalogueValue) < 0.5f))
		{
			Audio.playSound( "pop2" );
			if (mSelectedSprite == SinglePlayerSprite)
			{
				SinglePlayerSprite.transform.localScale = new Vector3(1f,1f,1f);
				mSelectedSprite = VersusSprite;
				mSelectedSprite.transform.localScale = new Vector3(1.5f,1.5f,1f);
			}
			else
			{
				VersusSprite.transform.localScale = new Vector3(1f,1f,1f);
				mSelectedSprite = SinglePlayerSprite;
				mSelectedSprite.transform.localScale = new Vector3(1.5f,1.5f,1f);
			}
		}

		// Check for selection policy
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetButtonDown("Accept0"))
		{
			// GameSettings.Instance must already exist, because it is used here without a null
			// check.
			if (mSelectedSprite == SinglePlayerSprite)
			{
				GameSettings.Instance.SeletedGameMode = GameSettings.GameMode.SinglePlayer;
			}
			else
			{
				GameSettings.Instance.SeletedGameMode = GameSettings.GameMode.Versus;
			}

			Audio.playSound( "ok" );
			SceneManager.LoadScene("GameScene");
		}

		// Animate selected sprite
		float scale = 1.3f + 0.05f * Mathf.Sin(Time.unscaledTime * 10.0f);
		mSelectedSprite.transform.localScale = new Vector3(scale, scale, 1f);

		lastAnalogueValue = axis;
	}

	void SetFade(float _a)
	{
		mFade.color = new Color(mFade.color.r, mFade.color.g, mFade.color.b, _a);
	}
}
