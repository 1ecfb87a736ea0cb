/*
 * Drives the game with the ad server to check the time machine's 3D ad and the SDK sample scene,
 * reading the game log, the saved profile and the events the server recorded. The placement rule
 * tests skip the game run and call the placement code directly. They build boxes and models in the
 * scene and reach private members through reflection. They share the 'Game statics' collection,
 * which xUnit runs one test at a time, and destroy what they make.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Quarafen;
using Quarafen.Interface;
using Quarafen.Internal;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The time machine's 3D ad object in the hub, against the ad server stand-in on a free port: its first
	// model is gift-box, and the revolve when the machine opens brings toy-crate.
	public class TimeMachineTests
	{
		// Visits the time machine and goes back, which opens its gate; the ad is due 10 s after the start.
		private static readonly string[] OPEN_GATE = { "wait 8", "look TimeMachineTeleporter", "wait 1.5", "look HubTeleporter", "wait 1.5", "look", "wait 12", "status" };

		[Fact]
		public void LookingAtTheAdObjectClaimsItsHappinessAndIsMeasured()
		{
			using (AdRun run = new AdRun())
			{
				// After the gate opens, the player walks to the time machine and back, then looks
				// at the ad object twice, the second gaze lasting 1.6 s before the final status.
				string output = run.game.Play(OPEN_GATE.Concat(new[] { "look TimeMachineTeleporter", "wait 1.5", "look", "wait 0.5",
					"look toy-crate(Clone)", "wait 0.5", "look", "wait 0.5", "look toy-crate(Clone)", "wait 1.6", "status" }).ToArray());

				// Splitting on the line and subtracting one counts its occurrences: two loads, one
				// per model, give three pieces.
				Assert.Equal(2, output.Split("[Quarafen] Asset bundle loaded for placement: time-machine").Length - 1);
				Assert.Contains("TimeMachine: animation Open", output);
				Assert.Contains("time machine: READY, ad object ACTIVE toy-crate(Clone)", HubProfiles.After(output, "status"));
				string after = HubProfiles.After(output, "status", 2);
				Assert.Contains("happiness 0.60", after);
				Assert.Contains("ad object HIDDEN", after);

				JSONNode profile = JSONNode.Parse(File.ReadAllText(run.game.profilePath));
				Assert.InRange(profile["pet"]["happiness"].AsFloat, 0.59f, 0.61f);
				// AdjustToUniversal keeps the parsed time in UTC so it can be subtracted from
				// UtcNow; a claimed ad sets the next one 50 to 61 s ahead.
				DateTime next = DateTime.Parse(profile["hub"]["nextAdTimestamp"].Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
				Assert.InRange((next - DateTime.UtcNow).TotalSeconds, 50, 61);

				// Only events whose body names the time-machine placement are kept, in the order
				// Events lists them.
				JSONNode[] events = run.server.Events.Where(e => e.Body != null && e.Body.Contains("\"time-machine\"")).Select(e => JSONNode.Parse(e.Body)).ToArray();
				string[] types = events.Select(e => e["eventType"].Value).ToArray();
				Assert.Equal(new[] { "EnterView", "Request", "Impression", "StartGaze" }, types.Take(4));
				// This passes vacuously with no EndGaze at all, hence the separate Contains below.
				Assert.True(events.Where(e => e["eventType"].Value == "EndGaze").All(e => e["timeMeasured"].AsFloat > 0), "gaze time measured");
				Assert.Contains("EndGaze", types);
				// Every event but Request must name the model the revolve brought, not the first
				// one.
				Assert.All(events.Where(e => e["eventType"].Value != "Request"), e => Assert.Equal("toy-crate", e["adId"].Value));
			}
		}

		[Fact]
		public void AnAdObjectLeftAloneDisappearsWithNoBonus()
		{
			using (AdRun run = new AdRun())
			{
				// The player never looks at the ad, which is still there at the first status and
				// gone 14 s later, with the next ad 15 to 31 s away.
				string output = run.game.Play(OPEN_GATE.Concat(new[] { "wait 14", "status" }).ToArray());

				Assert.Contains("ad object ACTIVE", HubProfiles.After(output, "status"));
				string after = HubProfiles.After(output, "status", 2);
				Assert.Contains("happiness 0.50", after);
				Assert.Contains("time machine: CLOSED, ad object HIDDEN", after);
				DateTime next = DateTime.Parse(JSONNode.Parse(File.ReadAllText(run.game.profilePath))["hub"]["nextAdTimestamp"].Value,
					CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
				Assert.InRange((next - DateTime.UtcNow).TotalSeconds, 15, 31);
			}
		}
	}

	// The SDK's sample scene, started on its own.
	public class QuarafenSampleTests
	{
		[Fact]
		public void TriggersRevolveTheModelOnceAndPlayTheVideoWhileTheConsoleShowsTheSdkLog()
		{
			using (AdRun run = new AdRun())
			{
				run.game.arguments += " --scene QuarafenSample";
				string output = run.game.Play("wait 6", "status", "look RevolveTrigger", "wait 3.3", "status", "look", "wait 0.5",
					"look InterstitialTrigger", "wait 1.7", "wait 8", "status");

				string ready = HubProfiles.After(output, "status");
				Assert.Contains("trigger InterstitialTrigger: Look Here To Play Video", ready);
				Assert.Contains("3D ad: gift-box(Clone)", ready);
				// The console shows the newest SDK line first.
				string lastLine = output.Substring(0, output.IndexOf("> status")).Split('\n').Last(line => line.StartsWith("[Quarafen] "));
				// Only the log before the first status command is searched, and Last throws if no
				// SDK line came by then; the console must show that message without its prefix,
				// followed by a separator.
				Assert.Contains("debug console: " + lastLine.Substring("[Quarafen] ".Length) + " | ", ready);

				// One revolve, however long the player keeps looking.
				Assert.Equal(1, HubProfiles.After(output, "wait 3.3").Split("Asset bundle loaded for placement: sample-object3d").Length - 1);
				Assert.Contains("3D ad: toy-crate(Clone)", HubProfiles.After(output, "status", 2));

				// The interstitial trigger leaves for the player scene, a file is deleted, and the
				// sample scene loads again, in that order.
				Assert.Matches("Loading scene 'QuarafenPlayer'(.|\n)*Deleted file at location(.|\n)*Loading scene 'QuarafenSample'", output);
				// Back in the sample scene, the first model's bundle loads again.
				Assert.Contains("3D ad: gift-box(Clone)", HubProfiles.After(output, "status", 3));
				Assert.DoesNotContain("Exception", output);
			}
		}
	}

	// The rules under the 3D placements: placements may not overlap, and a model is fitted into its placement's box.
	[Collection("Game statics")]
	public class Object3dPlacementRuleTests
	{
		private static Transform Box(Vector3 position, Vector3 scale)
		{
			Transform box = new GameObject("Placement").transform;
			box.position = position;
			box.localScale = scale;
			return box;
		}

		[Fact]
		public void APlacementOverlappingALiveOneIsRefused()
		{
			Transform first = Box(new Vector3(100, 0, 0), Vector3.one);
			Assert.True(AdManager.TryRegisterObject3dPlacement(first));
			// Reading each box as its scale centred on its position, the first spans x 99.5 to
			// 100.5; one at 100.9 spans 100.4 to 101.4 and overlaps it, while one at 101.1 starts
			// at 100.6 and does not.
			Assert.False(AdManager.TryRegisterObject3dPlacement(Box(new Vector3(100.9f, 0.5f, 0), Vector3.one)));
			Assert.True(AdManager.TryRegisterObject3dPlacement(Box(new Vector3(101.1f, 0, 0), Vector3.one)));

			UnityEngine.Object.DestroyImmediate(first.gameObject);
			// Once the first is destroyed its space counts as free; the half-size box at 100
			// reaches only 100.25, short of the box at 101.1.
			Assert.True(AdManager.TryRegisterObject3dPlacement(Box(new Vector3(100, 0, 0), new Vector3(0.5f, 0.5f, 0.5f))));
		}

		[Theory]
		[InlineData(Object3dAlignment.Center, 0.0f, false)]
		[InlineData(Object3dAlignment.Bottom, -0.375f, false)]
		[InlineData(Object3dAlignment.Center, 0.0f, true)]
		public void AModelIsScaledIntoItsBoxAndAligned(Object3dAlignment alignment, float centerOffsetY, bool skinned)
		{
			GameObject camera = new GameObject("Camera", typeof(Camera)) { tag = "MainCamera" };
			Transform box = Box(new Vector3(200, 2, 0), new Vector3(0.5f, 1, 2));
			Object3dPlacement placement = box.gameObject.AddComponent<Object3dPlacement>();
			placement.modelAlignment = alignment;
			Transform contents = new GameObject("Contents").transform;
			contents.SetParent(box, false);
			Object3dPlacementTracker tracker = box.gameObject.AddComponent<Object3dPlacementTracker>();
			tracker.Initialize("rule", contents);
			Set(placement, "tracker", tracker);
			Set(placement, "contentContainer", contents);

			// A model 2 x 1 x 4 whose mesh sits clear above its origin: the width limits it to a quarter.
			GameObject model = new GameObject("Model");
			// Per-axis factors into the 0.5 x 1 x 2 box are 0.5/2 = 0.25, 1/1 = 1 and 2/4 = 0.5;
			// the smallest gives 0.5 x 0.25 x 1, and the raised mesh centre must not shift it.
			model.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(new Vector3(0, 1, 0), new Vector3(2, 1, 4)) };
			model.AddComponent<MeshRenderer>().material = new Material();
			if (skinned)
			{
				// A skinned part inside the same box.
				SkinnedMeshRenderer skin = new GameObject("Skin").AddComponent<SkinnedMeshRenderer>();
				// It shares the mesh, so the expected fit is the same as without it.
				skin.sharedMesh = model.GetComponent<MeshFilter>().sharedMesh;
				skin.transform.SetParent(model.transform, false);
			}
			// The unit is made without running its constructor, so the prefab set next is its only
			// filled field.
			Object3dAdUnit unit = (Object3dAdUnit)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(Object3dAdUnit));
			typeof(Object3dAdUnit).GetField("_prefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(unit, model);
			typeof(Object3dPlacement).GetMethod("ActivateAdUnit", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(placement, new object[] { unit });

			Bounds fitted = contents.GetComponentInChildren<MeshRenderer>().bounds;
			Assert.Equal(0.5f, fitted.size.x, 3);
			Assert.Equal(0.25f, fitted.size.y, 3);
			Assert.Equal(1.0f, fitted.size.z, 3);
			Assert.Equal(200.0f, fitted.center.x, 3);
			// For Bottom, the box floor is at 2 - 0.5 = 1.5 and the fitted model is 0.25 high, so
			// its centre lands at 1.625, an offset of -0.375.
			Assert.Equal(2.0f + centerOffsetY, fitted.center.y, 3);

			UnityEngine.Object.DestroyImmediate(box.gameObject);
			UnityEngine.Object.DestroyImmediate(model);
			UnityEngine.Object.DestroyImmediate(camera);
		}

		private static void Set(object target, string field, object value)
		{
			// GetField returns null for an unknown name, so a renamed field fails here with a
			// NullReferenceException.
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}
	}
}
