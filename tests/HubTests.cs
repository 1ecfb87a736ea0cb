using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using SimpleJSON;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Tests
{
	// The hub as a player lives in it: each test starts the game with the intro done and plays one job.
	public static class HubProfiles
	{
		// A pet past the intro, its profile saved hoursAgo; gates names more progress gates open.
		public static string Pet(float energy, float happiness, float health, float hunger, float weight, double hoursAgo = 0, string extra = "", params string[] gates)
		{
			// Placeholders are {0} the save time, {1}–{5} energy, happiness, health, hunger and
			// weight, {6} extra raw JSON, and {7} the extra gates. For example, gates
			// "food-selection-machine" yields "intro":"true","food-selection-machine":"true".
			// InvariantCulture keeps a dot as the decimal separator, and every value is written as
			// a JSON string.
			return string.Format(CultureInfo.InvariantCulture,
				"{{\"version\":\"1\",\"progressGates\":{{\"intro\":\"true\"{7}}},\"meta\":{{\"sessions\":\"1\",\"modifiedTimestamp\":\"{0:o}\"}},"
				+ "\"pet\":{{\"evolutionLevel\":\"0\",\"xp\":\"0\",\"skin\":\"sand\",\"pattern\":\"spots\",\"patternColor\":\"red\","
				+ "\"energy\":\"{1}\",\"happiness\":\"{2}\",\"health\":\"{3}\",\"hunger\":\"{4}\",\"weight\":\"{5}\"}}{6}}}",
				DateTime.UtcNow.AddHours(-hoursAgo), energy, happiness, health, hunger, weight, extra,
				string.Concat(Array.ConvertAll(gates, gate => ",\"" + gate + "\":\"true\"")));
		}

		public static GameRun Start(string profile)
		{
			// The profile is written before any Play so the host finds it. The caller owns the run
			// and must dispose it to delete the folder.
			GameRun run = new GameRun();
			File.WriteAllText(run.profilePath, profile);
			return run;
		}

		// What the game printed after the given command, up to the next one.
		public static string After(string output, string command, int occurrence = 1)
		{
			// Each search starts at at + 1, past the previous match, so occurrence 2 finds the
			// second run of the command. The trailing "\n" stops "wait 1" from matching "wait 1.5"
			// and "look" from matching "look HubPet".
			int at = -1;
			for (int i = 0; i < occurrence; i++)
			{
				at = output.IndexOf("> " + command + "\n", at + 1, StringComparison.Ordinal);
				Assert.True(at >= 0, "the command '" + command + "' ran");
			}
			// The end search starts past this command's own "> ". The slice keeps the newline
			// before the next "> " or runs to the end, so "> status\nroom: Hub\n> wait 4\n" gives
			// "> status\nroom: Hub\n".
			int end = output.IndexOf("\n> ", at + 1, StringComparison.Ordinal);
			return output.Substring(at, (end < 0 ? output.Length : end + 1) - at);
		}
	}

	public class HubArrivalTests
	{
		[Fact]
		public void ArrivingAfterTenHoursAwayCatchesUpWakesAndRoamsAndQuitSaves()
		{
			// Profile is energy 0.5, happiness 0.5, health 0.5, hunger 0.9, weight 0.5, saved ten
			// hours ago.
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.5f, 0.5f, 0.5f, 0.9f, 0.5f, hoursAgo: 10)))
			{
				string output = run.Play("wait 6", "status", "wait 4", "status");

				// Parentheses are escaped because Assert.Matches reads the text as a regex.
				Assert.Matches("Room 'Hub' loaded \\(reset\\)\nHubPet: state sleeping\nHubPet: animation Sleep", output);
				string first = HubProfiles.After(output, "status");
				Assert.Contains("room: Hub", first);
				// Over ten hours away the expected catch-up is energy 0.5→1.00, happiness
				// 0.5→0.60, health 0.5→0.70, hunger 0.9→0.50 and weight 0.5→0.40.
				Assert.Contains("energy 1.00, happiness 0.60, health 0.70, hunger 0.50, weight 0.40", first);
				Assert.Contains("pet state: sleeping (INTRO) at (-3.0, 0.0, 5.0)", first);
				Assert.Contains("avatar at (0.0, 0.0, 0.0)", first);
				Assert.Matches("animation WakeUp\nHubPet: state roaming\nHubPet: heads for", HubProfiles.After(output, "wait 4"));
				Assert.Contains("pet state: roaming", HubProfiles.After(output, "status", 2));

				JSONNode profile = JSONNode.Parse(File.ReadAllText(run.profilePath));
				// No teleporter was used, so the saved teleporterID is empty, and the ball still
				// sits in rack slot 0.
				Assert.Equal("", profile["hub"]["teleporterID"].Value);
				Assert.Equal(0, profile["toys"]["ball"]["rackSlot"].AsInt);
				Assert.Equal(0.6f, profile["pet"]["happiness"].AsFloat, 2);
				// The saved timestamp is parsed with InvariantCulture and turned to UTC before it
				// is compared with now.
				Assert.True((DateTime.UtcNow - DateTime.Parse(profile["meta"]["modifiedTimestamp"].Value, CultureInfo.InvariantCulture).ToUniversalTime()).TotalMinutes < 1, "quitting marks the profile modified now");
			}
		}

		[Fact]
		public void OfflineCatchUpStopsAtItsCapsAndFloorsAndLeavesStatsBeyondThem()
		{
			// A thousand hours away: health rises only to its cap, weight falls only to its floor; happiness
			// above its cap and hunger below its floor are left as they were.
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.2f, 0.9f, 0.5f, 0.1f, 0.9f, hoursAgo: 1000)))
			{
				string output = run.Play("wait 5", "status");
				// Starting from energy 0.2, happiness 0.9, health 0.5, hunger 0.1, weight 0.9:
				// energy reaches 1.00, health stops at 0.80, weight stops at 0.30, and happiness
				// and hunger are unchanged.
				Assert.Contains("energy 1.00, happiness 0.90, health 0.80, hunger 0.10, weight 0.30", output);
			}
		}
	}

	public class HubPetCallTests
	{
		[Fact]
		public void CalledPetComesAndFollowsAndPettingRaisesHappiness()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.9f, 0.5f)))
			{
				// The first "look HubPet" then "look" calls the pet. The second is held through
				// "wait 4", which pets it, before the bare "look".
				string output = run.Play("wait 8", "look HubPet", "wait 1.2", "look", "wait 6", "status",
					"look HubPet", "wait 4", "status", "look", "wait 3", "status");

				// "(.|\n)*" spans lines, since "." alone stops at a newline. The two slices are
				// joined because the states can print during either wait.
				Assert.Matches("state moving(.|\n)*state following(.|\n)*animation Sitting", HubProfiles.After(output, "wait 1.2") + HubProfiles.After(output, "wait 6"));
				Assert.Contains("pet state: following", HubProfiles.After(output, "status"));

				string petting = HubProfiles.After(output, "wait 4");
				Assert.Matches("state petting\nHubPet: animation Petted2?\n", petting);
				string stats = HubProfiles.After(output, "status", 2);
				// Petting raises happiness from 0.5 to somewhere between 0.65 and 0.69.
				Assert.Matches("happiness 0\\.6[5-9]", stats);

				Assert.Matches("animation Happy[24](.|\n)*state following", HubProfiles.After(output, "wait 3"));
			}
		}
	}

	public class HubToyTests
	{
		[Fact]
		public void GrabbedToyIsThrownFetchedPlayedWithAndPutBackOnTheRack()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.9f, 0.5f)))
			{
				// Looking at the ball grabs it, "press" throws it, and after a long wait the
				// player looks at ToyRackTarget to put it back.
				string output = run.Play("wait 8", "look Ball", "wait 1.1", "look", "wait 4", "status",
					"press", "wait 14", "status", "wait 25", "look ToyRackTarget", "wait 1.5", "look");

				string holding = HubProfiles.After(output, "status");
				Assert.Contains("holding Ball", holding);
				Assert.Contains("pet state: following", holding);

				string fetch = HubProfiles.After(output, "press") + HubProfiles.After(output, "wait 14");
				Assert.Matches("state moving(.|\n)*state fetching\nHubPet: animation Grabbing(.|\n)*animation Dropping\nHubPet: animation Happy3?\n(.|\n)*state following", fetch);
				string after = HubProfiles.After(output, "status", 2);
				// One throw and fetch: energy 0.9→0.88, happiness 0.5→0.60, weight 0.5→0.49, with
				// health and hunger unchanged.
				Assert.Contains("energy 0.88, happiness 0.60, health 0.90, hunger 0.90, weight 0.49", after);
				Assert.DoesNotContain("holding", after);

				// Bored of following, the roaming pet finds the loose ball and plays with it on its own.
				Assert.Matches("state roaming(.|\n)*state playing\nHubPet: animation Grabbing", HubProfiles.After(output, "wait 25"));

				// After the rack and quitting, the saved ball is back in slot 0 at height 0.5 with
				// status "seen".
				JSONNode ball = JSONNode.Parse(File.ReadAllText(run.profilePath))["toys"]["ball"];
				Assert.Equal(0, ball["rackSlot"].AsInt);
				Assert.Equal(0.5f, ball["position"]["y"].AsFloat, 2);
				Assert.Equal("seen", ball["status"].Value);
			}
		}
	}

	public class HubBedTests
	{
		[Fact]
		public void PetSentToBedSleepsThereRegainingEnergyAndWakesWhenSelected()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.9f, 0.5f)))
			{
				string output = run.Play("wait 8", "look Bed", "wait 1.2", "look", "wait 8", "status", "look HubPet", "wait 1.2", "look");

				Assert.Matches("state moving(.|\n)*state sleeping\nHubPet: animation Enter_Bed\nHubPet: animation Sleep", HubProfiles.After(output, "wait 1.2") + HubProfiles.After(output, "wait 8", 2));
				// (-3.0, 0.0, 5.0) is the same spot where the pet of HubArrivalTests lies asleep
				// on arrival.
				Assert.Contains("pet state: sleeping (SLEEPING) at (-3.0, 0.0, 5.0)", HubProfiles.After(output, "status"));
				Assert.Contains("animation WakeUp", HubProfiles.After(output, "wait 1.2", 2));

				Assert.True(JSONNode.Parse(File.ReadAllText(run.profilePath))["pet"]["energy"].AsFloat > 0.9f, "energy rises while it sleeps");
			}
		}
	}

	public class HubTeleportTests
	{
		[Fact]
		public void TeleportMovesTheAvatarAndTheFollowingPetAndIsRemembered()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.9f, 0.5f)))
			{
				string output = run.Play("wait 8", "look HubPet", "wait 1.2", "look", "wait 5",
					"look FoodTeleporter", "wait 1.5", "look", "wait 5", "status", "look FoodTeleporter", "wait 1.5", "status");

				// The teleport fades out over 0.15 s and back in over 0.35 s.
				Assert.Matches("Fader: fading out over 0.15s\nFader: fading in over 0.35s", HubProfiles.After(output, "wait 1.5"));
				string there = HubProfiles.After(output, "status");
				Assert.Contains("avatar at (3.0, 0.0, 2.0)", there);
				Match pet = Regex.Match(there, "pet state: following at \\((-?[0-9.]+), 0.0, (-?[0-9.]+)\\)");
				Assert.True(pet.Success, there);
				// Only x is checked: the following pet must end within 2 units of the avatar's
				// 3.0.
				Assert.True(Math.Abs(float.Parse(pet.Groups[1].Value, CultureInfo.InvariantCulture) - 3.0f) < 2.0f, "the pet came along");

				// The teleporter the player stands on is hidden: looking at it again does nothing.
				Assert.DoesNotContain("Fader", HubProfiles.After(output, "wait 1.5", 2));
				Assert.DoesNotContain("looking at: FoodTeleporter", HubProfiles.After(output, "status", 2));

				Assert.Equal("FoodTeleporter", JSONNode.Parse(File.ReadAllText(run.profilePath))["hub"]["teleporterID"].Value);
			}
		}
	}

	public class HubNeedsTests
	{
		[Theory]
		[InlineData("hunger", "hungry (WAITING) at (2.5, 0.0, 4.5)", "HubPetFeedbackUI: HUNGER", "HubPetFeedbackUI: HUNGER")]
		[InlineData("energy", "tired (WAITING) at (-3.0, 0.0, 5.0)", "HubPet: state sleeping", null)]
		[InlineData("happiness", "sad (WAITING)", "HubPetFeedbackUI: HAPPINESS", "HubPet: state petting")]
		[InlineData("health", "unhealthy (WAITING) at (2.5, 0.0, 4.5)", "HubPetFeedbackUI: HEALTH", "HubPetFeedbackUI: HEALTH")]
		public void PetInNeedGoesForItsFixAndRefusesOtherRequests(string stat, string state, string onBed, string onPet)
		{
			// Each row lowers one stat to 0.1 and keeps the others at the usual values. onPet is
			// null for energy, so that row skips the second check.
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(stat == "energy" ? 0.1f : 0.9f, stat == "happiness" ? 0.1f : 0.5f,
				stat == "health" ? 0.1f : 0.9f, stat == "hunger" ? 0.1f : 0.9f, 0.5f)))
			{
				string output = run.Play("wait 14", "status", "look Bed", "wait 1.2", "look", "look HubPet", "wait 1.2", "status");

				// After 14 seconds, hunger and health wait at (2.5, 0.0, 4.5) and energy waits at
				// the bed spot (-3.0, 0.0, 5.0).
				Assert.Contains("pet state: " + state, HubProfiles.After(output, "status"));
				Assert.Contains(onBed, HubProfiles.After(output, "wait 1.2"));
				if (onPet != null)
				{
					Assert.Contains(onPet, HubProfiles.After(output, "wait 1.2", 2));
				}
			}
		}
	}

	public class HubFeedingTests
	{
		[Fact]
		public void ChosenFoodIsServedEatenAndTakenFromTheStock()
		{
			// Hunger is 0.1 and one fish is in stock.
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.1f, 0.5f, extra: ",\"foodItems\":{\"fish\":\"1\"}")))
			{
				string output = run.Play("wait 8", "look FoodTeleporter", "wait 1.5",
					"look NextButton", "wait 1.5", "look", "wait 1", "status",
					"look NextButton", "wait 1.5", "look", "wait 1", "status",
					"look SelectButton", "wait 1.5", "look", "wait 10", "status",
					"look SelectButton", "wait 1.5", "look", "status");

				// The first press only opens the machine's gate.
				Assert.Contains("food machine: kibble, stock 0", HubProfiles.After(output, "status"));
				Assert.Contains("food machine: fish, stock 1", HubProfiles.After(output, "status", 2));

				// The fourth "wait 1.5" follows the Select press on the fish; the eating then runs
				// on into "wait 10".
				string meal = HubProfiles.After(output, "wait 1.5", 4) + HubProfiles.After(output, "wait 10");
				Assert.Matches("FoodBowl: filled with 'fish'\nHubPet: state eating\nHubPet: animation Eat(.|\n)*animation Happy2?\nFoodItem: 'fish' eaten(.|\n)*state following", meal);
				string fed = HubProfiles.After(output, "status", 3);
				// Eating one fish takes hunger from 0.1 to 0.35.
				Assert.Contains("hunger 0.35", fed);
				Assert.Contains("bowl: empty", fed);
				Assert.Contains("food machine: fish, stock 0", fed);

				// None left: Select does nothing.
				Assert.DoesNotContain("FoodBowl: filled", HubProfiles.After(output, "wait 1.5", 5));

				JSONNode profile = JSONNode.Parse(File.ReadAllText(run.profilePath));
				Assert.Equal(0, profile["foodItems"]["fish"].AsInt);
				Assert.True(profile["progressGates"]["food-selection-machine"].AsBool);
			}
		}
	}

	// The pet's states on their own, driven as the animation clips' events drive them in the game.
	[Collection("Game statics")]
	public class HubPetStateRuleTests
	{
		private class Other : State<HubPet>
		{
			private readonly string m_id;
			public Other(string id) { m_id = id; }
			public override string id { get { return m_id; } }
		}

		/// <summary>
		/// Exposes the protected RotateToward through Turn, with an update that does nothing.
		/// </summary>
		private class Turning : HubPetState
		{
			public override string id { get { return "turning"; } }
			public void Turn(Vector3 pos) { RotateToward(pos, 1.0f); }
			protected override void OnUpdate(float dt) { }
		}

		// The tested state, the others standing in for the rest.
		private class Machine : StateMachine<HubPet>
		{
			/// <summary>
			/// Static because the base constructor is given tested.id as its starting state. It
			/// must be set before each new Machine.
			/// </summary>
			public static HubPetState tested;
			public Machine(HubPet pet, object param) : base(pet, tested.id, param) { }

			protected override void CreateStates()
			{
				AddState(tested);
				foreach (string id in new[] { "roaming", "moving", "fetching" })
				{
					if (id != tested.id)
					{
						AddState(new Other(id));
					}
				}
			}

			public string current
			{
				// Reads the private m_current field of the base machine by reflection and returns
				// its id.
				get { return ((State<HubPet>)typeof(StateMachine<HubPet>).GetField("m_current", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this)).id; }
			}
		}

		/// <summary>
		/// Loads Config, then wires animation and visual into HubPet's private fields, with a bare
		/// ToyLocator, so no scene is needed.
		/// </summary>
		private static HubPet Pet()
		{
			Config.instance.Load("XML/Config.xml");
			GameObject go = new GameObject("HubPet");
			go.AddComponent<NavMeshAgent>();
			go.AddComponent<Animator>();
			HubPet pet = go.AddComponent<HubPet>();
			PetAnimation animation = go.AddComponent<PetAnimation>();
			animation.Init(0);
			PetVisual visual = go.AddComponent<PetVisual>();
			Engine.SetField(visual, "m_toyLocator", new GameObject("ToyLocator").transform);
			Engine.SetField(pet, "m_animation", animation);
			Engine.SetField(pet, "m_visual", visual);
			return pet;
		}

		private static Toy Ball()
		{
			XmlDocument xml = new XmlDocument();
			// The ball's playHappiness is 5 and its throwHappiness is 10.
			xml.LoadXml("<Toy id=\"ball\" playHappiness=\"5\" throwHappiness=\"10\"/>");
			GameObject go = new GameObject("Ball");
			go.AddComponent<Rigidbody>();
			go.AddComponent<SphereCollider>();
			Toy toy = go.AddComponent<Toy>();
			toy.Init(new ToyProperties(xml.DocumentElement));
			return toy;
		}

		private static void SetState(object state, string substate)
		{
			// Looks up SetState on the state's runtime type and parses the name into that method's
			// enum parameter type. Enum.Parse throws on an unknown name.
			MethodInfo set = state.GetType().GetMethod("SetState", BindingFlags.Instance | BindingFlags.NonPublic);
			set.Invoke(state, new[] { Enum.Parse(set.GetParameters()[0].ParameterType, substate) });
		}

		[Fact]
		public void PetTurnsTowardARaisedTargetOnTheGround()
		{
			HubPet pet = Pet();
			Turning turning = new Turning();
			turning.Init(null, pet);
			// The target is 2 units up, yet forward.y must stay 0 to 3 places: the pet turns only
			// on the ground plane.
			turning.Turn(new Vector3(0, 2, 2));
			Assert.Equal(0.0f, pet.transform.forward.y, 3);
			UnityEngine.Object.DestroyImmediate(pet.gameObject);
		}

		[Fact]
		public void RoamingPetWithALonePointOfInterestGoesOnRoaming()
		{
			HubPet pet = Pet();
			Profile.instance.pet.hunger = 0.9f;
			GameObject point = new GameObject("PointOfInterest") { tag = "PointOfInterest" };
			Machine.tested = new HubPetStateRoaming();
			Machine machine = new Machine(pet, null);
			// Wait(5000) returns false after five seconds, so the test fails instead of hanging if
			// entering MOVING with one point of interest never returns.
			Assert.True(Task.Run(() => SetState(Machine.tested, "MOVING")).Wait(5000), "the pet picks its next point");
			machine.Dispose();
			UnityEngine.Object.DestroyImmediate(point);
			UnityEngine.Object.DestroyImmediate(pet.gameObject);
		}

		[Fact]
		public void PlayingPetAwardsTheToysHappinessThenPicksWhatToDoNext()
		{
			HubPet pet = Pet();
			Toy ball = Ball();
			Profile.instance.pet.happiness = 0.5f;
			HubPetStatePlaying playing = new HubPetStatePlaying();
			Machine.tested = playing;
			Machine machine = new Machine(pet, ball);
			// Replaces the private next-state table with fetching at 1.0, so the choice after
			// playing is fixed.
			Dictionary<string, float> chances = (Dictionary<string, float>)typeof(HubPetStatePlaying).GetField("m_nextStateProbabilities", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(playing);
			chances.Clear();
			chances.Add("fetching", 1.0f);

			// Fires grab, then throw, in the order the clips' events come.
			pet.petAnimation.AnimationEvent("grab");
			SetState(playing, "THROWING_TOY");
			pet.petAnimation.AnimationEvent("throw");
			SetState(playing, "HAPPY_ANIMATION");
			// Happiness rises from 0.5 to 0.55 once the throw and the happy animation have passed.
			Assert.Equal(0.55f, Profile.instance.pet.happiness, 3);
			SetState(playing, "DONE");
			// Picking fetching leaves the machine in "moving".
			Assert.Equal("moving", machine.current);

			machine.Dispose();
			UnityEngine.Object.DestroyImmediate(ball.gameObject);
			UnityEngine.Object.DestroyImmediate(pet.gameObject);
		}

		[Fact]
		public void FetchingPetBlockedOnItsWayBackDropsTheToy()
		{
			HubPet pet = Pet();
			Toy ball = Ball();
			// A main camera and an avatar at (0, 0, 10), with an InteractionLocator child and an
			// Avatar component, set up for the trip back.
			GameObject camera = new GameObject("Camera", typeof(Camera)) { tag = "MainCamera" };
			GameObject avatar = new GameObject("Avatar");
			avatar.transform.position = new Vector3(0, 0, 10);
			new GameObject("InteractionLocator").transform.SetParent(avatar.transform, false);
			avatar.AddComponent<Avatar>();
			Machine.tested = new HubPetStateFetching();
			Machine machine = new Machine(pet, ball);

			SetState(Machine.tested, "PICKING_UP_TOY");
			pet.petAnimation.AnimationEvent("grab");
			Assert.True(ball.attached);
			SetState(Machine.tested, "MOVING_TO_AVATAR");
			// A single 4-second update on the way to the avatar must end in roaming with the ball
			// detached.
			machine.Update(4.0f);
			Assert.Equal("roaming", machine.current);
			Assert.False(ball.attached, "the toy is dropped");

			machine.Dispose();
			foreach (GameObject go in new[] { ball.gameObject, pet.gameObject, camera, avatar })
			{
				UnityEngine.Object.DestroyImmediate(go);
			}
		}
	}
}
