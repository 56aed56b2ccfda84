/*
 * Keeps the first GameSettings alive across scene loads as the static Instance and destroys any
 * later copies. It holds the chosen game mode, which starts at SinglePlayer.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour {
	public static GameSettings Instance;

	public enum GameMode
	{
		SinglePlayer,
		Versus
	}

	public GameMode SeletedGameMode;

	void Awake()
	{
		if (Instance == null)
		{
			// Dont delete me
			DontDestroyOnLoad(this.gameObject);

			// Make Settings global
			Instance = this;

			SeletedGameMode = GameMode.SinglePlayer;
		}
		else if (Instance != this)
		{
			// Destroy me
			Destroy(this.gameObject);
		}
	}

	
}
