/*
 * Checks the player profile without a game run: saving and loading it back, reading a hand-written
 * file with parts missing, and starting a new pet when the file can't be parsed. Each test gets
 * its own temporary data folder, set as the engine's data path before the config loads, and the
 * folder is deleted afterwards.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
	[Collection("Game statics")]
	public class ProfileTests : IDisposable
	{
		/// <summary>
		/// A fresh GUID per instance, and xUnit makes one instance per test, so no test sees
		/// another's files.
		/// </summary>
		private readonly string m_folder = Path.Combine(Path.GetTempPath(), "garbevel-" + Guid.NewGuid().ToString("N"));

		public ProfileTests()
		{
			Engine.persistentDataPath = m_folder;
			Config.instance.Load("XML/Config.xml");
		}

		public void Dispose()
		{
			if (Directory.Exists(m_folder))
			{
				Directory.Delete(m_folder, true);
			}
		}

		[Fact]
		public void SavedProfileIsReadBack()
		{
			// With no file in the fresh folder, Load starts from defaults: no sessions and the
			// ball among the toys.
			Profile profile = Profile.instance;
			profile.Load();
			Assert.Equal(0, profile.meta.sessions);
			Assert.True(profile.toys.Contains("ball"));

			profile.meta.sessions = 3;
			profile.pet.evolutionLevel = 1;
			profile.pet.xp = 40;
			profile.pet.skin = "moss";
			profile.pet.hunger = 0.25f;
			profile.progressGates.SetOpen("intro", true);
			profile.settings.musicVolume = 0.5f;
			profile.battle.enemySkin = "sand";
			profile.toys.GetEntry("ball").rackSlot = 2;
			profile.toys.GetEntry("ball").position = new Vector3(1, 0, 2);
			profile.tutorials.SetStatus("feeding", ProfileTutorials.Status.ACTIVE);
			bool preSaved = false;
			Profile.PreSaveEventHandler onPreSave = () => preSaved = true;
			// The handler is removed right after saving so it can't outlive this test through the
			// static event.
			Profile.OnPreSave += onPreSave;
			DateTime timestamp = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
			profile.Save(timestamp);
			Profile.OnPreSave -= onPreSave;
			Assert.True(preSaved);

			// These changes are never saved, so the second Load must replace them with the saved
			// values.
			profile.pet.hunger = 1.0f;
			profile.progressGates.SetOpen("intro", false);
			profile.Load();

			Assert.Equal(3, profile.meta.sessions);
			Assert.Equal(timestamp, profile.meta.modifiedTimestamp);
			Assert.Equal(1, profile.pet.evolutionLevel);
			Assert.Equal(40, profile.pet.xp);
			Assert.Equal("moss", profile.pet.skin);
			Assert.Equal(0.25f, profile.pet.hunger);
			Assert.True(profile.progressGates.IsOpen("intro"));
			Assert.False(profile.progressGates.IsOpen("battle-arena"));
			Assert.Equal(0.5f, profile.settings.musicVolume);
			Assert.Equal("sand", profile.battle.enemySkin);
			Assert.Equal(2, profile.toys.GetEntry("ball").rackSlot);
			Assert.Equal(new Vector3(1, 0, 2), profile.toys.GetEntry("ball").position);
			Assert.Equal(ProfileTutorials.Status.ACTIVE, profile.tutorials.GetStatus("feeding"));
		}

		[Fact]
		public void FoodStockNeverGoesBelowNoneAndAProfileWithoutTheHubOrTheEnemyLooksKeepsItsResetValues()
		{
			Directory.CreateDirectory(m_folder);
			string saved = Profiles.Pet(xp: 5, introOpen: true);
			// The built profile ends in a closing brace; dropping it and appending two members
			// plus a new brace adds food and battle data, numbers written as strings like the
			// rest.
			File.WriteAllText(Profile.instance.path, saved.Substring(0, saved.Length - 1) + ",\"foodItems\":{\"fish\":\"2\"},\"battle\":{\"enemyPower\":\"3\"}}");
			Profile profile = Profile.instance;
			profile.Load();
			Assert.Equal(5, profile.pet.xp);
			Assert.Equal("", profile.hub.teleporterID);
			// Enemy power comes from the file, while the enemy looks and hub teleporter, absent
			// from it, stay empty.
			Assert.Equal(3.0f, profile.battle.enemyPower);
			Assert.Equal("", profile.battle.enemySkin);
			Assert.Equal("", profile.battle.enemyPatternColor);
			Assert.True((DateTime.UtcNow - profile.pet.birthdate).TotalMinutes < 1);

			Assert.Equal(2, profile.foodItems.GetCount("fish"));
			Assert.Equal(0, profile.foodItems.GetCount("cake"));
			// Consuming 3 fish from a stock of 2 leaves 0, not -1, and the save and load keep it
			// there.
			profile.foodItems.Consume("fish", 3);
			profile.foodItems.Add("cake", 1);
			profile.Save();
			profile.Load();
			Assert.Equal(0, profile.foodItems.GetCount("fish"));
			Assert.Equal(1, profile.foodItems.GetCount("cake"));
		}

		[Fact]
		public void UnreadableProfileStartsANewPetAndStatsStayInRange()
		{
			Directory.CreateDirectory(m_folder);
			// The JSON is cut off mid-value, so it cannot be parsed.
			File.WriteAllText(Profile.instance.path, "{\"version\":\"1\",\"pet\":{\"xp\":");
			Profile.instance.Load();
			Assert.Equal(0, Profile.instance.pet.xp);
			Assert.Equal(1.0f, Profile.instance.pet.health);

			// Health starts at 1.0, so adding 0.5 stays capped at 1.0; taking 2.0 off the weight
			// stops at 0.0.
			Profile.instance.pet.health += 0.5f;
			Profile.instance.pet.weight -= 2.0f;
			Assert.Equal(1.0f, Profile.instance.pet.health);
			Assert.Equal(0.0f, Profile.instance.pet.weight);
		}
	}
}
