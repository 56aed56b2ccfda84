/*
 * Tests the title menu by pressing keys, moving the stick and pressing Accept0, then reading which
 * label is larger, the loaded scene, the settings and Host.Show's text. The tests cover toggling
 * the selection, starting Versus or Single Player, the single GameSettings and Audio objects
 * surviving the load, returning with Escape and quitting.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleTests {
	static bool VersusSelected() {
		// The selected option is drawn larger than the other one.
		return GameObject.Find("Versus").transform.localScale.x > GameObject.Find("SinglePlayer").transform.localScale.x;
	}

	[Fact]
	public void ArrowsToggleAndReturnStartsVersusWithTwoHumanBoards() {
		Host.Start("TitleScene", 1);
		Play.Run(1);
		Assert.False(VersusSelected());
		Input.PressKey(KeyCode.DownArrow);
		Play.Run(1);
		Assert.True(VersusSelected());
		Input.PressKey(KeyCode.UpArrow);
		Play.Run(1);
		Assert.False(VersusSelected());
		Input.PressKey(KeyCode.DownArrow);
		Play.Run(1);
		// Holds the instances from before the load to check they are the only ones afterwards.
		GameSettings settings = GameSettings.Instance;
		Audio audio = Audio.Instance;
		Input.PressKey(KeyCode.Return);
		Play.Run(1);
		// One frame after Return, the screen text is already the game scene's, with no banner.
		string screen = Host.Show();
		Assert.StartsWith("== GameScene ==", screen);
		Assert.DoesNotContain("banner", screen);
		Play.Run(1);

		Assert.Equal("GameScene", Engine.sceneName);
		Assert.Equal(GameSettings.GameMode.Versus, settings.SeletedGameMode);
		Assert.Same(settings, Object.FindObjectsOfType<GameSettings>().Single());
		Assert.Same(audio, Object.FindObjectsOfType<Audio>().Single());
		// In Versus, board 1 has no AI, so its cursor stays hidden and its cells stay as they were
		// for 400 frames.
		int[,] before = Play.Types(1);
		Play.Run(400);
		Assert.False(Play.Board(1).transform.Find("Cursor").GetComponent<SpriteRenderer>().enabled);
		Assert.Equal(before, Play.Types(1));
		Input.PressKey(KeyCode.Escape);
		Play.Run(1);
		// The second line of the title screen lists both options.
		Assert.Equal(" Single Player   Versus", Host.Show().Split('\n')[1]);
	}

	[Fact]
	public void StickTogglesOncePastHalfAndAcceptStartsSinglePlayerAgainstTheAI() {
		Host.Start("TitleScene", 1);
		Play.Run(1);
		// 0.4 is under the half-way point and does not toggle, and 0.6 does.
		Input.SetAxis("Vertical0", 0.4f);
		Play.Run(1);
		Assert.False(VersusSelected());
		Input.SetAxis("Vertical0", 0.6f);
		Play.Run(1);
		Assert.True(VersusSelected());
		// Holding the stick does not toggle again; it must go back to 0 before -0.6 toggles back.
		Play.Run(1);
		Assert.True(VersusSelected());
		Input.SetAxis("Vertical0", 0);
		Play.Run(1);
		Input.SetAxis("Vertical0", -0.6f);
		Play.Run(1);
		Assert.False(VersusSelected());
		Input.SetAxis("Vertical0", 0);
		Input.SetButton("Accept0", true);
		Play.Run(2);

		Assert.Equal("GameScene", Engine.sceneName);
		Assert.Equal(GameSettings.GameMode.SinglePlayer, GameSettings.Instance.SeletedGameMode);
		Play.Run(200);
		// Single Player gives board 1 an AI, whose cursor shows.
		Assert.True(Play.Board(1).transform.Find("Cursor").GetComponent<SpriteRenderer>().enabled);
	}

	[Fact]
	public void EscapeQuits() {
		Host.Start("TitleScene", 1);
		Play.Run(1);
		Input.PressKey(KeyCode.Escape);
		Play.Run(1);
		Assert.True(Application.hasQuit);
	}
}
