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
			Assert.Null(sounds.Play("pet-footstep", Vector3.zero, null, true));
			Assert.NotNull(sounds.Play("teleport"));

			first.Stop();
			Assert.NotNull(sounds.Play("pet-footstep", Vector3.zero, null, true));
			Assert.Null(sounds.Play("no-such-sound"));
		}
	}
}
