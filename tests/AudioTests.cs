/*
 * Tests the Audio singleton after the title scene starts, through the AudioSource components in
 * the scene and AudioSource.started, the list of clip names that began playing. The tests cover
 * reuse of the sound players, the random pick among numbered clips, the cases that play nothing,
 * and the song player's looping and stopping.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AudioTests {
	static AudioSource[] Players() { return Object.FindObjectsOfType<AudioSource>(); }

	[Fact]
	public void SoundPlayersAreReusedInTurnAndRandomPicksANeighbouringClip() {
		Host.Start("TitleScene", 1);
		Play.Run(1);
		// After 32 pop1 plays, one woosh leaves only 31 players holding pop1, so woosh took over a
		// pop1 player instead of the pool growing.
		for (int i = 0; i < 32; i++)
			Audio.playSound("pop1");
		// The third argument becomes the player's volume.
		Audio.playSound("woosh", 0, 0.5f);
		Assert.Equal(31, Players().Count(p => p.clip && p.clip.name == "pop1"));
		Assert.Equal(0.5f, Players().Single(p => p.clip && p.clip.name == "woosh").volume);

		AudioSource.started.Clear();
		// 40 random picks from punch1 with a count of 5 give every name from punch1 to punch5 and
		// no others.
		for (int i = 0; i < 40; i++)
			Audio.playSoundRandom("punch1", 5);
		Assert.Equal(new[] { "punch1", "punch2", "punch3", "punch4", "punch5" }, AudioSource.started.Distinct().OrderBy(n => n));
	}

	[Fact]
	public void UnknownOrOutOfRangeSoundsAndTheMuteSwitchPlayNothing() {
		Host.Start("TitleScene", 1);
		Play.Run(1);
		AudioSource.started.Clear();
		Audio.playSound("nothing");
		Audio.playSound("prelude", 20);
		Audio.playSong("nothing");
		Assert.Empty(AudioSource.started);

		// With m_enabled cleared, neither sounds nor songs start.
		Audio.Instance.m_enabled = false;
		Audio.playSound("pop1");
		Audio.playSong("getaway");
		Assert.Empty(AudioSource.started);
	}

	[Fact]
	public void SongPlayerLoopsOneSongUntilStopped() {
		Host.Start("TitleScene", 1);
		Play.Run(1);
		// The title scene starts prelude on a looping player.
		Assert.Equal("prelude", Players().Single(p => p.isPlaying && p.loop).clip.name);
		Audio.playSong("getaway", false);
		Assert.Equal("getaway", Players().Single(p => p.isPlaying && p.clip.name == "getaway").clip.name);
		Audio.playSong("getaway");
		Assert.Equal("getaway", Players().Single(p => p.isPlaying && p.loop).clip.name);
		// After stopSong no looping player is still playing.
		Audio.stopSong();
		Assert.DoesNotContain(Players(), p => p.loop && p.isPlaying);
	}
}
