/*
 * Plays sounds through a fresh sound manager to check tag limits and end callbacks, and music
 * through a music manager after the config loads.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	[Collection("Game statics")]
	public class SoundEffectTests
	{
		[Fact]
		public void TaggedSoundsStopAtTheTagsLimitUntilOneStops()
		{
			SoundEffectManager sounds = new GameObject("SoundEffectManager").AddComponent<SoundEffectManager>();
			sounds.Init();

			SoundEffect first = sounds.Play("pet-panting-1", Vector3.zero, null, true);
			Assert.NotNull(first);
			Assert.NotNull(sounds.Play("pet-yawn-1", Vector3.zero, null, true));
			// The third tagged sound is refused while two are playing, yet an untagged one still
			// plays.
			Assert.Null(sounds.Play("pet-footstep", Vector3.zero, null, true));
			Assert.NotNull(sounds.Play("teleport"));

			first.Stop();
			SoundEffect next = null;
			// The callback plays another footstep when this one ends.
			SoundEffect footstep = sounds.Play("pet-footstep", Vector3.zero, null, false, false, 1, 1, effect => next = sounds.Play("pet-footstep"));
			Assert.NotNull(footstep);
			Assert.Null(sounds.Play("no-such-sound"));

			footstep.GetComponent<AudioSource>().Stop();
			// Update after the source has stopped fires that callback.
			footstep.Update();
			Assert.NotNull(next);
		}

		[Fact]
		public void MusicPlaysAtItsVolumeAfterAStop()
		{
			Assert.True(Config.instance.Load());
			MusicManager music = new GameObject("MusicManager").AddComponent<MusicManager>();
			music.Init();
			music.volume = 1.0f;

			music.Stop();
			music.Play("intro");
			Assert.Equal(0.6f, music.transform.Find("intro").GetComponent<AudioSource>().volume, 3);
		}
	}
}
