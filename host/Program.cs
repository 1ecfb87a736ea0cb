// The host does Unity's part: it builds the boot scene, runs frames of 1/60 s paced to the clock, and
// reads the player's commands from standard input, one a line, standing for the headset and its button.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Main parses the arguments, registers the scenes, loads the start scene and then runs one
	/// command per input line. Only wait and press advance frames, through Run. look, hold and
	/// release change state that the next frames pick up.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string scene = "Boot";
			// Arguments are read in pairs, so "--scene Hub" selects Hub. A trailing flag with no
			// value is ignored, and an unknown flag is skipped together with its value.
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--ad-server")
				{
					Scenes.AdServerUrl = args[i + 1];
				}
				else if (args[i] == "--scene")
				{
					scene = args[i + 1];
				}
			}
			// Scene builders are registered before LoadScene is called with a scene name.
			Scenes.Register();
			UnityEngine.SceneManagement.SceneManager.LoadScene(scene);

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				// The line splits into at most two parts, so "look A B" keeps "A B" as one
				// argument. A blank line yields no words and is skipped.
				string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
				{
					continue;
				}
				// Echoing the trimmed command keeps the output readable as a transcript, with each
				// command above the lines it caused.
				Console.WriteLine("> " + line.Trim());
				string argument = words.Length > 1 ? words[1] : null;
				switch (words[0])
				{
					case "wait":
						float seconds;
						// The invariant culture makes "0.5" parse the same under any locale. A
						// missing argument is null, so TryParse fails and the usage line prints.
						if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
						{
							Console.WriteLine("wait <seconds>");
							break;
						}
						// Seconds are rounded to whole frames. At 1/60 s, "wait 2" runs 120
						// frames, and anything under half a frame runs none.
						Run(Mathf.RoundToInt(seconds / Engine.FRAME_DURATION));
						break;

					case "look":
						Look(argument);
						break;

					case "press":
						// The button is down for exactly one frame. hold and release instead leave
						// it down across later waits.
						Engine.SetButton("Fire1", true);
						Run(1);
						Engine.SetButton("Fire1", false);
						break;

					case "hold":
						Engine.SetButton("Fire1", true);
						break;

					case "release":
						Engine.SetButton("Fire1", false);
						break;

					case "status":
						Status();
						break;

					case "quit":
						// quit and the end of input (ReadLine returning null) both broadcast the
						// quit message and exit with 0.
						Quit();
						return 0;

					default:
						Console.WriteLine("commands: look [object], press, hold, release, wait <seconds>, status, quit");
						break;
				}
			}
			Quit();
			return 0;
		}

		/// <summary>
		/// Paces frames to the wall clock: frame i is due i × FRAME_DURATION seconds after start.
		/// For example, frame 3 is due at 50 ms; if 40 ms have passed, the loop sleeps 10. When
		/// behind, it skips the sleep and runs frames back to back until caught up.
		/// </summary>
		private static void Run(int frames)
		{
			Stopwatch clock = Stopwatch.StartNew();
			for (int i = 1; i <= frames; i++)
			{
				// Aiming before every frame keeps the head on a target that moves.
				Aim();
				Engine.Frame();
				int ahead = (int)(i * Engine.FRAME_DURATION * 1000 - clock.ElapsedMilliseconds);
				if (ahead > 0)
				{
					Thread.Sleep(ahead);
				}
			}
		}

		// What the head follows, as a player keeps their eyes on a moving object.
		private static GameObject s_lookTarget;

		// Turns the head toward the object, or back to the horizon ahead.
		private static void Look(string name)
		{
			// Tracking is cleared first, so a look with no argument or with an unknown name also
			// stops following.
			s_lookTarget = null;
			if (name == null)
			{
				// With no argument, every camera's local rotation is reset, so it faces forward
				// relative to its parent.
				foreach (Camera camera in UnityEngine.Object.FindObjectsOfType<Camera>())
				{
					camera.transform.localRotation = Quaternion.identity;
				}
				return;
			}
			// Accepts a name or a slash-separated path, as GameObject.Find does.
			GameObject target = GameObject.Find(name);
			if (target == null)
			{
				Console.WriteLine("nothing called '" + name + "' to look at");
				return;
			}
			s_lookTarget = target;
			Aim();
		}

		// The centre of the target's collider, as the gaze would rest on it; its position if it has none.
		private static void Aim()
		{
			if (s_lookTarget == null)
			{
				return;
			}
			Vector3 point = s_lookTarget.transform.position;
			BoxCollider box = s_lookTarget.GetComponent<BoxCollider>();
			SphereCollider sphere = s_lookTarget.GetComponent<SphereCollider>();
			// The box is checked before the sphere, so an object with both colliders is aimed at
			// the box's centre. TransformPoint applies the object's rotation and scale to the
			// local centre.
			if (box != null)
			{
				point = s_lookTarget.transform.TransformPoint(box.center);
			}
			else if (sphere != null)
			{
				point = s_lookTarget.transform.TransformPoint(sphere.center);
			}
			// Head tracking turns every camera.
			foreach (Camera camera in UnityEngine.Object.FindObjectsOfType<Camera>())
			{
				// Unlike the reset in Look, only enabled cameras are turned toward the point.
				if (camera.enabled)
				{
					camera.transform.rotation = Quaternion.LookRotation(point - camera.transform.position);
				}
			}
		}

		/// <summary>
		/// Prints one line per subsystem that is present in the current scene, so the output
		/// differs between scenes. A scene without a RoomManager falls back to SampleStatus.
		/// Private state is read by field name through Field.
		/// </summary>
		private static void Status()
		{
			if (RoomManager.instance == null)
			{
				SampleStatus();
				return;
			}
			Room room = RoomManager.instance.currentRoom;
			Profile profile = Profile.instance;
			ProfilePet pet = profile.pet;
			Console.WriteLine("room: " + (room != null ? room.properties.name : "none"));
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
				"profile: sessions {0}, gate intro {1}", profile.meta.sessions, profile.progressGates.IsOpen("intro") ? "open" : "closed"));
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
				"pet: level {0}, xp {1}, energy {2:F2}, happiness {3:F2}, health {4:F2}, hunger {5:F2}, weight {6:F2}, looks {7}/{8}/{9}",
				pet.evolutionLevel, pet.xp, pet.energy, pet.happiness, pet.health, pet.hunger, pet.weight, pet.skin, pet.pattern, pet.patternColor));
			IntroPet introPet = UnityEngine.Object.FindObjectOfType<IntroPet>();
			if (introPet != null)
			{
				Console.WriteLine("pet state: " + State(introPet) + " at " + introPet.transform.position);
			}
			HubPet hubPet = UnityEngine.Object.FindObjectOfType<HubPet>();
			if (hubPet != null)
			{
				// Reads the state machine's current state by reflection. When there is none, the
				// line shows "none" and no sub-state.
				object state = Field(Field(hubPet, "m_stateMachine"), "m_current");
				object subState = (state != null) ? Field(state, "m_state") : null;
				Console.WriteLine("pet state: " + (state != null ? ((HubPetState)state).id : "none") + (subState != null ? " (" + subState + ")" : string.Empty) + " at " + hubPet.transform.position);
			}
			if (Avatar.instance != null)
			{
				Toy toy = (Toy)Field(Avatar.instance, "m_toy");
				Console.WriteLine("avatar at " + Avatar.instance.transform.position + (toy != null ? ", holding " + toy.name : string.Empty));
			}
			FoodBowl bowl = UnityEngine.Object.FindObjectOfType<FoodBowl>();
			if (bowl != null)
			{
				Console.WriteLine("bowl: " + (bowl.foodItem != null ? bowl.foodItem.properties.id : "empty"));
			}
			FoodSelectionMachine foodMachine = UnityEngine.Object.FindObjectOfType<FoodSelectionMachine>();
			if (foodMachine != null)
			{
				Console.WriteLine("food machine: " + foodMachine.currentItemID + ", stock " + profile.foodItems.GetCount(foodMachine.currentItemID)
					+ ", select " + (((PhysicalButton)Field(foodMachine, "m_selectButton")).isEnabled ? "enabled" : "disabled"));
			}
			HubFoodItemSelectionDisplay foodDisplay = UnityEngine.Object.FindObjectOfType<HubFoodItemSelectionDisplay>();
			if (foodDisplay != null && Shown(foodDisplay, "AnimatingContainer"))
			{
				string counters = string.Empty;
				foreach (HubFoodItemSelectionDisplayElement element in UnityEngine.Object.FindObjectsOfType<HubFoodItemSelectionDisplayElement>())
				{
					// Each element adds its counter text, marked with "*" when its FrameSelected
					// child is active.
					counters += " " + element.transform.Find("CounterText").GetComponent<Text>().text + (Shown(element, "FrameSelected") ? "*" : string.Empty);
				}
				Console.WriteLine("food screen: " + (Shown(foodDisplay, "InstructionsContainer") ? "instructions"
					: foodDisplay.transform.Find("AnimatingContainer/DetailsContainer/ItemTitle").GetComponent<Text>().text + ", counters" + counters));
			}
			StatsMachine statsMachine = UnityEngine.Object.FindObjectOfType<StatsMachine>();
			if (statsMachine != null && Field(statsMachine, "m_tubes") != null)
			{
				string tubes = string.Empty;
				// Each tube's public displayedValue is read by reflection and printed to two
				// decimals.
				foreach (object tube in (Array)Field(statsMachine, "m_tubes"))
				{
					tubes += string.Format(CultureInfo.InvariantCulture, " {0:F2}", tube.GetType().GetField("displayedValue").GetValue(tube));
				}
				HubStatsDisplay statsDisplay = UnityEngine.Object.FindObjectOfType<HubStatsDisplay>();
				Console.WriteLine("stats tubes:" + tubes + ", screen " + (statsDisplay != null && Shown(statsDisplay, "AnimatingContainer") ? "lit" : "dark"));
			}
			HubGameTipsDisplay tipsDisplay = UnityEngine.Object.FindObjectOfType<HubGameTipsDisplay>();
			if (tipsDisplay != null && Shown(tipsDisplay, "AnimatingContainer"))
			{
				Console.WriteLine("tips screen: " + (Shown(tipsDisplay, "InstructionsContainer") ? "instructions"
					: tipsDisplay.transform.Find("AnimatingContainer/ActiveContainer/GameTipText").GetComponent<Text>().text));
			}
			if (UnityEngine.Object.FindObjectOfType<BattleMachine>() != null)
			{
				ProfileBattle battle = profile.battle;
				// A zero or negative time left reads "ready". Otherwise hours are total hours, so
				// 26 h 5 m 3 s prints as "26:05:03".
				TimeSpan left = battle.date - DateTime.UtcNow;
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "battle: {0}, last {1}, pet power {2:F0}, enemy power {3:F0}",
					left <= TimeSpan.Zero ? "ready" : string.Format(CultureInfo.InvariantCulture, "next in {0}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds),
					battle.victory ? "won" : "lost", profile.pet.power, battle.enemyPower));
			}
			HubBattleDisplay battleDisplay = UnityEngine.Object.FindObjectOfType<HubBattleDisplay>();
			if (battleDisplay != null && Shown(battleDisplay, "AnimatingContainer"))
			{
				Console.WriteLine("battle screen: " + (Shown(battleDisplay, "InstructionsContainer") ? "instructions" : Text(battleDisplay, "TitleText")
					+ " " + Text(battleDisplay, "TimerText") + ", powers " + Text(battleDisplay, "PetPowerValue") + " / " + Text(battleDisplay, "EnemyPowerValue")));
			}
			BattleArenaProgressDisplay progress = UnityEngine.Object.FindObjectOfType<BattleArenaProgressDisplay>();
			if (progress != null)
			{
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "arena progress: {0:F2}", Field(progress, "m_currentProgress")));
			}
			if (PrizeMachine.instance != null)
			{
				object prize = Field(PrizeMachine.instance, "m_prize");
				Console.WriteLine("prize machine: " + Field(PrizeMachine.instance, "m_state") + (prize != null ? ", " + ((Prize)prize).name : string.Empty));
			}
			IdleMessage idleMessage = UnityEngine.Object.FindObjectOfType<IdleMessage>();
			if (idleMessage != null && Shown(idleMessage, "Container"))
			{
				Console.WriteLine("idle message: " + idleMessage.transform.Find("Container/Text").GetComponent<Text>().text);
			}
			if (TimeMachine.instance != null)
			{
				AdObjectController adObject = UnityEngine.Object.FindObjectOfType<AdObjectController>();
				// A positive interval prints as whole seconds; zero or less prints "due".
				TimeSpan next = profile.hub.nextAdTimestamp - DateTime.UtcNow;
				Component model = (Component)Field(adObject, "m_gazeTarget");
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "time machine: {0}, ad object {1}{2} ({3:F0} s left), next ad {4}, gate {5}",
					State(TimeMachine.instance), State(adObject), adObject.ready ? " " + model.name : string.Empty, adObject.timeRemaining, next > TimeSpan.Zero ? string.Format(CultureInfo.InvariantCulture, "in {0:F0} s", next.TotalSeconds) : "due",
					profile.progressGates.IsOpen(TimeMachine.PROGRESS_GATE_ID) ? "open" : "closed"));
			}
			// HubInterstitial exists only in the Hub scene. Elsewhere the lookup is null and the
			// video readiness part is left out of the ads line.
			GameObject hubInterstitialObject = GameObject.Find("HubInterstitial");
			Quarafen.Interface.InterstitialPlacement hubInterstitial = hubInterstitialObject != null ? hubInterstitialObject.GetComponent<Quarafen.Interface.InterstitialPlacement>() : null;
			if (Quarafen.Internal.AdManager.Instance != null)
			{
				Console.WriteLine("ads: " + Quarafen.Internal.AdManager.Instance.currentState + (hubInterstitial != null ? ", hub video " + (hubInterstitial.VideoIsReady ? "ready" : "not ready") : string.Empty));
			}
			if (DebugPanelController.instance != null)
			{
				// "carried" is shown when the panel's parent is the main camera's transform.
				Console.WriteLine("debug panel: " + Field(DebugPanelController.instance, "m_state") + (DebugPanelController.instance.transform.parent == Camera.main.transform ? ", carried" : string.Empty)
					+ string.Format(CultureInfo.InvariantCulture, ", time scale {0}", Time.timeScale));
				DebugPanelInfoDisplay info = UnityEngine.Object.FindObjectOfType<DebugPanelInfoDisplay>();
				if (info != null)
				{
					// Blank lines are collapsed and the remaining line breaks become "; ", so
					// "a\n\nb\nc" prints as "a; b; c" on one line.
					Console.WriteLine("debug info: " + Text(info, "InfoText").Trim().Replace("\n\n", "\n").Replace("\n", "; "));
				}
			}
			// The gaze target and its selection progress are always printed last.
			GazeTarget target = VRInputController.instance.currentTarget;
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
				"looking at: {0}", target != null ? target.name + string.Format(CultureInfo.InvariantCulture, " (selection {0:F2})", VRInputController.instance.selectionProgress) : "nothing"));
		}

		// The SDK's sample scene: the ads, the triggers' texts, the 3D ad shown and the debug console.
		private static void SampleStatus()
		{
			if (Quarafen.Internal.AdManager.Instance != null)
			{
				Console.WriteLine("ads: " + Quarafen.Internal.AdManager.Instance.currentState);
			}
			foreach (SampleTrigger trigger in UnityEngine.Object.FindObjectsOfType<SampleTrigger>())
			{
				// Line breaks in a trigger's label become spaces. "(not interactable)" is appended
				// when its Button is not interactable.
				Console.WriteLine("trigger " + trigger.name + ": " + trigger.buttonText.text.Replace("\n", " ") + (trigger.GetComponent<Button>().interactable ? string.Empty : " (not interactable)"));
			}
			GameObject contents = GameObject.Find("SampleObject3d/Contents");
			if (contents != null)
			{
				string models = string.Empty;
				for (int i = 0; i < contents.transform.childCount; i++)
				{
					// Only active children of Contents are listed, each preceded by a space.
					models += contents.transform.GetChild(i).gameObject.activeSelf ? " " + contents.transform.GetChild(i).name : string.Empty;
				}
				Console.WriteLine("3D ad:" + models);
			}
			Quarafen.Internal.DebugUi console = UnityEngine.Object.FindObjectOfType<Quarafen.Internal.DebugUi>();
			if (console != null)
			{
				// The console's lines are joined with " | " so the whole console prints on one
				// line.
				Console.WriteLine("debug console: " + console.transform.Find("Text").GetComponent<Text>().text.Replace("\n", " | "));
			}
		}

		// The private state of a scene object, as Unity's inspector shows it.
		private static object State(MonoBehaviour behaviour)
		{
			// Returns null when no class in the chain declares m_state.
			return Field(behaviour, "m_state");
		}

		private static string Text(Component root, string name)
		{
			// The Text component on the transform that Utils.FindTransform returns for that name
			// under root.
			return Utils.FindTransform(root.transform, name).GetComponent<Text>().text;
		}

		// Whether the descendant of that name is active, as a player would see it shown.
		private static bool Shown(Component root, string name)
		{
			Transform t = Utils.FindTransform(root.transform, name);
			// A missing child counts as hidden rather than throwing. activeInHierarchy is false
			// when any ancestor is inactive.
			return t != null && t.gameObject.activeInHierarchy;
		}

		private static object Field(object target, string name)
		{
			// GetField with NonPublic does not return private fields declared in base classes, so
			// the loop queries each class in the chain with DeclaredOnly. The most derived match
			// wins.
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					return field.GetValue(target);
				}
			}
			// A field that does not exist reads the same as a field holding null.
			return null;
		}

		private static void Quit()
		{
			// Sends OnApplicationQuit through Engine without running another frame.
			Engine.Broadcast("OnApplicationQuit");
		}
	}
}
