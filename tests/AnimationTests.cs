/*
 * Tests the sprite animator's frame stepping, its colour effects and the effect spawner by
 * building objects in a reset engine and stepping whole frames through Play.Run, which lasts 0.02
 * s a frame unless told otherwise. Animator gives each test a fresh animator with "walk" and
 * "jump" clips. The first test traces one animator through one-shot play, looping, queueing,
 * reversing, frame setting and pausing. The second checks the tint the active effects produce. The
 * third checks that spawned effects start playing and are destroyed after one pass unless set to
 * loop.
 */
using UnityEngine;
using Xunit;

public class AnimationTests {
	// Four frames at 10 a second: an animation lasts 20 frames of the game.
	static SpriteAnimator Animator() {
		Engine.Reset();
		SpriteAnimator animator = Scenes.Animate(new GameObject("Animated"), 4, 10, 1, "walk", "jump");
		Play.Run(1);
		return animator;
	}

	/// <summary>
	/// The assertions read the sprite name as "&lt;animation&gt;_&lt;frame&gt;", so "walk_2" means
	/// the third frame of walk is showing.
	/// </summary>
	static string Sprite(SpriteAnimator _animator) { return _animator.GetSpriteRenderer().sprite.name; }

	[Fact]
	public void PlaysLoopsQueuesReversesSetsFramesAndPauses() {
		SpriteAnimator a = Animator();
		a.Play("walk", false);
		// 12 frames of 0.02 s are 0.24 s, and at 0.1 s a frame that lands in frame 2.
		Play.Run(12);
		Assert.Equal("walk_2", Sprite(a));
		// The total is now 22 frames, or 0.44 s, which is past the 0.4 s clip, so the one-shot
		// play pauses on its last frame.
		Play.Run(10);
		Assert.True(a.GetDidLoop());
		Assert.True(a.GetIsPaused());
		Assert.Equal("walk_3", Sprite(a));
		// A hitch that jumps past the end still ends it.
		a.Play("walk", false);
		// 16 frames reach 0.32 s, still on frame 3, and then one 0.2 s frame jumps to 0.52 s.
		Play.Run(16);
		Play.Run(1, 0.2f);
		Assert.True(a.GetIsPaused());
		Assert.Equal("walk_3", Sprite(a));

		a.Play("walk", true);
		// 26 frames are 0.52 s, which wraps once at 0.4 s to 0.12 s: frame 1, with 0.02 s into
		// that frame.
		Play.Run(26);
		Assert.True(a.GetDidLoop());
		Assert.Equal("walk_1", Sprite(a));
		Assert.Equal(0.02f, a.GetFrameTimerValue(), 3);

		// Queued after a loop, it waits for the end of the cycle.
		a.QueueAnimation("jump", false);
		// From 0.12 s, 13 frames reach 0.38 s, still inside the loop's last frame, and 7 more
		// cross the 0.4 s end, where the queued jump takes over.
		Play.Run(13);
		Assert.Equal("walk_3", Sprite(a));
		Play.Run(7);
		Assert.Equal("jump", a.GetCurrentAnimation());
		// 22 frames are longer than jump's 20-frame length, so the one-shot jump ends paused.
		Play.Run(22);
		Assert.True(a.GetIsPaused());
		// An unknown clip name leaves the current animation as it was.
		a.Play("nothing");
		Assert.Equal("jump", a.GetCurrentAnimation());

		a.SetReversed(true);
		a.Play("walk", true);
		// Reversed play starts on the last frame at once, before any frame runs, and 6 frames
		// (0.12 s) step back one frame.
		Assert.Equal("walk_3", Sprite(a));
		Play.Run(6);
		Assert.Equal("walk_2", Sprite(a));
		// Out-of-range frames are clamped: 10 goes to the last frame and -1 to the first.
		a.SetFrame(10);
		Assert.Equal("walk_3", Sprite(a));
		a.SetFrame(-1);
		Assert.Equal("walk_0", Sprite(a));
		a.SetPaused(true);
		Play.Run(10);
		Assert.Equal("walk_0", Sprite(a));
	}

	[Fact]
	public void EffectsTintTheSpriteWithTheAverageOfTheActiveOnes() {
		SpriteAnimator a = Animator();
		// Any colour is overwritten, so with no effect active ApplyEffects sets plain white.
		a.GetSpriteRenderer().color = new Color(0, 0, 0, 0);
		a.ApplyEffects();
		Assert.Equal(new Color(1, 1, 1, 1), a.GetSpriteRenderer().color);

		a.SetEffect(SpriteEffect.ChargeBlue);
		// After 0.5 s and a second SetEffect of the same effect, the tint is halfway to blue.
		a.UpdateEffects(0.5f);
		a.SetEffect(SpriteEffect.ChargeBlue);
		a.ApplyEffects();
		Assert.Equal(new Color(0.5f, 0.5f, 1, 1), a.GetSpriteRenderer().color);
		a.UpdateEffects(2f);
		// With PulseRed added, the expected colour is the per-channel average of the active
		// effects.
		a.SetEffect(SpriteEffect.PulseRed);
		a.ApplyEffects();
		Assert.Equal(new Color(0.5f, 0.25f, 0.75f, 1), a.GetSpriteRenderer().color);

		a.ClearEffects();
		a.ApplyEffects();
		Assert.Equal(new Color(1, 1, 1, 1), a.GetSpriteRenderer().color);
	}

	[Fact]
	public void SpawnedEffectsPlayAndGoAfterOneLoopUnlessLooping() {
		Engine.Reset();
		GameObject prefab = Engine.Prefab("FX");
		prefab.AddComponent<FXController>();
		// Two frames at 10 a second make "boom" last 0.2 s, or 10 game frames.
		SpriteAnimator.VeldetoAnimation boom = Scenes.Animate(prefab, 2, 10, 1, "boom").GetAnimationFromName("boom");
		EffectSpawner spawner = new GameObject("Spawner").AddComponent<EffectSpawner>();
		spawner.transform.position = new Vector3(1, 2, 0);
		spawner.FXPrefab = prefab;

		GameObject once = spawner.SpawnEffect("boom", new Vector3(5, 6, 0));
		// Spawning from the animation object with no position puts the effect at the spawner's own
		// position.
		GameObject looping = spawner.SpawnEffect(boom);
		looping.GetComponent<FXController>().SetDoesLoop(true);
		GameObject unknown = spawner.SpawnEffect("bang");
		Assert.Equal(new Vector3(5, 6, 0), once.transform.position);
		Assert.Equal(new Vector3(1, 2, 0), looping.transform.position);
		Play.Run(1);
		Assert.Equal("boom", once.GetComponent<SpriteAnimator>().GetCurrentAnimation());
		Assert.Equal("boom", looping.GetComponent<SpriteAnimator>().GetCurrentAnimation());
		// A name with no animation, such as "bang", leaves an object that reads false, as Unity
		// objects do once destroyed.
		Assert.False(unknown);
		// 12 frames (0.24 s) run past the 0.2 s clip, so the one-shot effect is gone and the
		// looping one stays.
		Play.Run(12);
		Assert.False(once);
		Assert.True(looping);

		spawner.FXPrefab = null;
		// With no prefab nothing is spawned, and only the looping effect is left.
		Assert.Null(spawner.SpawnEffect("boom"));
		Assert.Single(Object.FindObjectsOfType<FXController>());
	}
}
