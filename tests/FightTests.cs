/*
 * Tests the fighting half of a versus match. Match starts one through Play.Versus and runs 120
 * frames, and Play.Moves then hands combos straight to BattleFlow, skipping the puzzle boards.
 * Results are read from fighter positions and scales, animation names and the HUD images' fill and
 * sprites. The tests cover hits and knockback, combo order, blocking, dodging, the special beam,
 * death and restarting or leaving.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static BattleMove.MoveType;

public class FightTests {
	/// <summary>
	/// Fill runs from 0 to 1, and each strength-1 hit in these tests takes 0.05.
	/// </summary>
	static float Health(int _player) { return Play.Hud(_player, "HealthBar").fillAmount; }

	static string Shield(int _player) {
		UnityEngine.UI.Image meter = Play.Hud(_player, "BlockMeter");
		// A hidden meter reads "none", so tests can tell it apart from frame 0.
		return meter.enabled ? meter.sprite.name : "none";
	}

	static void Match() {
		Play.Versus(1);
		Play.Run(120);
	}

	[Fact]
	public void PunchAndKickHitWithKnockbackAndCombosPlayOneAtATimeInOrder() {
		Match();
		// Only the first move of each combo shows after 2 frames, and player 1 is knocked from 3
		// to 5.
		Play.Moves(0, 1, Punch, Kick);
		Play.Moves(1, 1, Punch);
		Play.Run(2);
		Assert.Equal("punch_", Play.Animation(0));
		Assert.Equal("hit_", Play.Animation(1));
		Assert.Equal(0.95f, Health(1), 3);
		Assert.Equal(1f, Play.Fighter(0).position.x);
		Assert.Equal(5f, Play.Fighter(1).position.x);

		bool kicked = false;
		// Waits up to 100 frames for player 1's punch to start, noting whether player 0's kick
		// played first, which shows the combos run one at a time in order.
		for (int i = 0; i < 100 && Play.Animation(1) != "punch_"; i++) {
			Play.Run(1);
			kicked |= Play.Animation(0) == "kicktwo_";
		}
		Assert.True(kicked);
		Play.Run(1);
		Assert.Equal(0.9f, Health(1), 3);
		Assert.Equal(0.95f, Health(0), 3);
	}

	[Fact]
	public void BlockPointsCapAtMaxAndAbsorbAHitWithLessKnockback() {
		Match();
		// Strength 12 still shows the frame for MAX_BLOCKS points, so block points are capped
		// there.
		Play.Moves(1, 12, Block);
		Play.Run(2);
		Assert.Equal("shield_" + (AvatarController.MAX_BLOCKS - 1), Shield(1));
		Assert.True(Play.Fighter(1).GetComponent<ParticleSystem>().isPlaying);

		// The punch is absorbed: health stays full, one block point goes, and the knockback is
		// only to 4 instead of 5.
		Play.Moves(0, 1, Punch);
		Play.Run(2);
		Assert.Equal(1f, Health(1));
		Assert.Equal("shield_" + (AvatarController.MAX_BLOCKS - 2), Shield(1));
		Assert.Equal("block_", Play.Animation(1));
		Assert.Equal(4f, Play.Fighter(1).position.x);
	}

	[Fact]
	public void HudShowsBlockMeterFrameAndHidesItAtZero() {
		Match();
		Assert.Equal("none", Shield(0));
		// Two block points show frame shield_1, one less than the points held.
		Play.Moves(0, 2, Block);
		Play.Run(2);
		Assert.Equal("shield_1", Shield(0));
		// Two punches use up both points, which hides the meter, and health stays full.
		Play.Moves(1, 1, Punch, Punch);
		Play.Run(30);
		Assert.Equal("none", Shield(0));
		Assert.Equal(1f, Health(0));
		Play.Moves(0, 2, Special);
		Play.Run(2);
		Assert.Equal(0.4f, Play.Hud(0, "PowerupBar").fillAmount, 3);
	}

	[Fact]
	public void DodgeJumpsPastAndMakesTheEnemyMissUntilItsComboWithAnAttackEnds() {
		Match();
		// The dodge moves player 1 from 3 to -7, past player 0, and flips it to face back.
		Play.Moves(1, 1, Dodge);
		Play.Run(2);
		Assert.Equal("dodge_", Play.Animation(1));
		Assert.Equal(-7f, Play.Fighter(1).position.x);
		Assert.True(Play.Fighter(1).localScale.x > 0);
		Play.Run(30);

		// This first punch misses and turns player 0 around, and only the next combo hits, taking
		// 0.05.
		Play.Moves(0, 1, Punch);
		Play.Run(30);
		Assert.Equal(1f, Health(1));
		Assert.True(Play.Fighter(0).localScale.x < 0);
		Play.Moves(0, 1, Punch);
		Play.Run(2);
		Assert.Equal(0.95f, Health(1), 3);
	}

	[Fact]
	public void SpecialFillsTheMeterAndAtCapacityLaunchesAnUnblockableBeam() {
		Match();
		Play.Moves(1, 5, Block);
		// Strength 2 fills the power meter to 0.4 and the fighter stays idle.
		Play.Moves(0, 2, Special);
		Play.Run(40);
		Assert.Equal(0.4f, Play.Hud(0, "PowerupBar").fillAmount, 3);
		Assert.Equal("idle_", Play.Animation(0));

		// Three more points reach full, which starts the gather; 20 frames later the beam empties
		// the meter and starts laser1.
		Play.Moves(0, 3, Special);
		Play.Run(2);
		Assert.Equal("specialgather_", Play.Animation(0));
		Assert.Equal(1f, Play.Hud(0, "PowerupBar").fillAmount, 3);
		AudioSource.started.Clear();
		Play.Run(20);
		Assert.Equal("specialone_", Play.Animation(0));
		Assert.Equal(0f, Play.Hud(0, "PowerupBar").fillAmount);
		Assert.Contains("laser1", AudioSource.started);
		Play.Run(30);
		Assert.Equal("specialtwo_", Play.Animation(0));
		// The beam takes 0.1 through player 1's block, and the meter still shows shield_4 for its
		// 5 points, so no block point is spent.
		Assert.Equal(0.9f, Health(1), 3);
		Assert.Equal("shield_4", Shield(1));
	}

	[Fact]
	public void NoHealthLeftGivesDeadAndWinBannersAndBoardsStopTakingMoves() {
		Match();
		// Twenty strength-1 punches at 0.05 each remove all of player 1's health.
		Play.Moves(0, 1, Enumerable.Repeat(Punch, 20).ToArray());
		Play.Run(400);
		Assert.Equal(0f, Health(1));
		Assert.Equal("deathloop_", Play.Animation(1));
		Assert.Equal("victoryloop_", Play.Animation(0));
		Assert.Equal(new[] { "youwin_0", "youlose_0" }, Object.FindObjectsOfType<SpriteRenderer>()
			.Where(r => r.name == "GameOver" && r.enabled).Select(r => r.sprite.name).ToArray());

		// Any swap will do; once the match is over it leaves player 0's board unchanged.
		var swap = Play.Swap((s, lines) => true);
		int[,] before = Play.Types(0);
		Play.CursorSwap(swap.col, swap.row, swap.dx, swap.dy);
		Play.Run(4);
		Assert.Equal(before, Play.Types(0));
	}

	[Fact]
	public void RAndStartRestartTheMatchAndEscapeLeavesForTheTitle() {
		Match();
		Audio audio = Audio.Instance;
		Play.Moves(0, 1, Punch);
		Play.Moves(1, 1, Punch);
		Play.Moves(1, 1, Dodge);
		Play.Run(90);
		// R resets both health bars and puts the fighters back at -3 and 3.
		Input.PressKey(KeyCode.R);
		Play.Run(3);
		Assert.Equal(1f, Health(0));
		Assert.Equal(1f, Health(1));
		Assert.Equal(-3f, Play.Fighter(0).position.x);
		Assert.Equal(3f, Play.Fighter(1).position.x);

		Play.Moves(0, 1, Punch);
		Play.Run(2);
		Assert.Equal(0.95f, Health(1), 3);
		Input.SetButton("Start", true);
		Play.Run(3);
		Assert.Equal(1f, Health(1));

		// Escape goes to the title while the same Audio instance and the Versus mode are kept.
		Input.PressKey(KeyCode.Escape);
		Play.Run(2);
		Assert.Equal("TitleScene", Engine.sceneName);
		Assert.Same(audio, Audio.Instance);
		Assert.Equal(GameSettings.GameMode.Versus, GameSettings.Instance.SeletedGameMode);
	}
}
