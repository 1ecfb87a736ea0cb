// The host's scenes and prefabs: only the objects and components the game's scripts find, bind or read,
// under the names they use. Art is blank.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Scene builders and prefab builders are registered with Engine by name or path, and each
	/// builds its objects from nothing when called. The video player scene loads the Player360 and
	/// Player2d paths through Resources.Load.
	/// </summary>
	public static class Scenes
	{
		// The ad server the scene's AdManager talks to (--ad-server).
		public static string AdServerUrl = "http://127.0.0.1:8642";

		/// <summary>
		/// One bone name per evolution stage: index 0 belongs to PetVisualStage1, index 2 to
		/// PetVisualStage3.
		/// </summary>
		private static readonly string[] PET_BONES = { "tail2_Joint6", "T_joint_02", "tail2_Joint4" };

		public static void Register()
		{
			Engine.RegisterScene("Boot", Boot);
			// Adds the debug panel's prefab builder alongside the others registered here.
			DebugPanel.Register();
			Engine.RegisterScene("Intro", Intro);
			Engine.RegisterScene("Hub", Hub);
			Engine.RegisterScene("BattleArena", BattleArena);
			Engine.RegisterScene("Evolution", Evolution);
			Engine.RegisterScene("InterstitialProxy", InterstitialProxy);
			Engine.RegisterScene("QuarafenPlayer", QuarafenPlayer);
			Engine.RegisterScene("QuarafenSample", QuarafenSample);

			// Player360 is a single screen object, while Player2d wraps a child named Screen.
			Engine.RegisterPrefab("Prefabs/Quarafen/Player360", () => Screen("Player360"));
			Engine.RegisterPrefab("Prefabs/Quarafen/Player2d", () =>
			{
				GameObject player = new GameObject("Player2d");
				Screen("Screen").transform.SetParent(player.transform, false);
				return player;
			});

			// The collection effect is only an object with a ParticleSystem.
			Engine.RegisterPrefab("Prefabs/VisualEffects/AdObjectCollected", () =>
			{
				GameObject effect = new GameObject("AdObjectCollected");
				effect.AddComponent<ParticleSystem>();
				return effect;
			});

			Engine.RegisterPrefab("Prefabs/General/Prize", () =>
			{
				GameObject prize = new GameObject("Prize");
				// A collider of radius 0.2 gives the prize a shape for physics queries.
				prize.AddComponent<SphereCollider>().radius = 0.2f;
				prize.AddComponent<Prize>();
				return prize;
			});

			foreach (string toy in new[] { "Ball", "Bone" })
			{
				// Each lambda captures its own copy, so the Ball path builds an object named Ball
				// and the Bone path one named Bone.
				string name = toy;
				Engine.RegisterPrefab("Prefabs/Toys/" + name, () =>
				{
					GameObject go = new GameObject(name);
					go.layer = LayerMask.NameToLayer("Toy");
					go.AddComponent<Rigidbody>();
					// Each toy gets a Rigidbody and a sphere collider of radius 0.12.
					go.AddComponent<SphereCollider>().radius = 0.12f;
					go.AddComponent<Toy>();
					return go;
				});
			}

			Engine.RegisterPrefab("Prefabs/UI/FoodItemSelectionElement", () =>
			{
				// The RectTransform is given at construction. The children carry the names Status
				// reads, CounterText and FrameSelected.
				GameObject element = new GameObject("FoodItemSelectionElement", typeof(RectTransform));
				Create("FrameNormal", element).AddComponent<Image>();
				Create("FrameSelected", element).AddComponent<Image>();
				Create("Icon", element).AddComponent<RawImage>();
				Create("CounterText", element).AddComponent<Text>();
				return element;
			});

			// Each of the six food paths builds an object named after the food, with a FoodItem
			// component.
			foreach (string food in new[] { "Kibble", "Fish", "Steak", "Carrot", "Cake", "EnergyBar" })
			{
				string name = food;
				Engine.RegisterPrefab("Prefabs/FoodItems/" + name, () =>
				{
					GameObject go = new GameObject(name);
					go.AddComponent<FoodItem>();
					return go;
				});
			}

			for (int i = 0; i < PET_BONES.Length; i++)
			{
				// The for loop's variable is shared across iterations, so without this copy every
				// lambda would see i == 3 and index past the end of PET_BONES.
				int stage = i;
				Engine.RegisterPrefab("Prefabs/Pets/PetVisualStage" + (stage + 1), () =>
				{
					GameObject visual = new GameObject("PetVisualStage" + (stage + 1));
					visual.AddComponent<Animator>();
					// The bone sits 0.3 up and 0.3 back from the visual's origin.
					Create(PET_BONES[stage], visual, new Vector3(0, 0.3f, -0.3f));
					return visual;
				});
			}
		}

		// Loader, the managers under the Game object that outlives the scenes, and the avatar.
		private static void Boot()
		{
			// The managers become children of Game. AnalyticsManager is added only after its two
			// logger children exist.
			GameObject game = Create("Game");
			game.AddComponent<Game>();
			Create("InitializationManager", game).AddComponent<InitializationManager>();
			Create("RoomManager", game).AddComponent<RoomManager>();
			Create("StringManager", game).AddComponent<StringManager>();
			Create("MusicManager", game).AddComponent<MusicManager>();
			Create("SoundEffectManager", game).AddComponent<SoundEffectManager>();
			Create("VisualEffectManager", game).AddComponent<VisualEffectManager>();
			Create("PetVisualManager", game).AddComponent<PetVisualManager>();
			Create("PetAudioManager", game).AddComponent<PetAudioManager>();
			Create("ToyManager", game).AddComponent<ToyManager>();
			Create("FoodItemManager", game).AddComponent<FoodItemManager>();
			Create("RewardManager", game).AddComponent<RewardManager>();
			Create("AttachmentManager", game).AddComponent<AttachmentManager>();
			Create("DecorationManager", game).AddComponent<DecorationManager>();
			GameObject analytics = Create("AnalyticsManager", game);
			Create("ConsoleAnalyticsLogger", analytics).AddComponent<ConsoleAnalyticsLogger>();
			Create("UnityAnalyticsLogger", analytics).AddComponent<UnityAnalyticsLogger>();
			analytics.AddComponent<AnalyticsManager>();

			// The ad manager is a root object of its own, outside Game.
			AdManager();

			GameObject avatar = Create("Avatar");
			avatar.AddComponent<Avatar>();
			// Locators are placed as offsets from the avatar's origin.
			Create("ToyLocator", avatar, new Vector3(0.2f, 1.3f, 0.4f));
			Create("InteractionLocator", avatar);
			Create("ControllerLocator", avatar, new Vector3(0.2f, 1.2f, 0.2f));

			GameObject idleMessage = Create("IdleMessage", avatar);
			idleMessage.AddComponent<IdleMessage>();
			GameObject idleContainer = Create("Container", idleMessage);
			idleContainer.AddComponent<CanvasGroup>();
			Create("Text", idleContainer).AddComponent<Text>();

			// The head is 1.6 up from the avatar. The MainCamera tag makes it Camera.main, which
			// Status compares with the debug panel's parent.
			GameObject head = Create("Camera", avatar, new Vector3(0, 1.6f, 0));
			head.tag = "MainCamera";
			head.AddComponent<Camera>();
			head.AddComponent<AudioListener>();
			// ~0 sets every bit of the mask, so every layer is included. SetField writes the
			// private field directly.
			Engine.SetField(head.AddComponent<VRInputController>(), "m_layerMask", (LayerMask)~0);

			// The fader sits 0.1 in front of the head as its child.
			GameObject fader = Create("Fader", head, new Vector3(0, 0, 0.1f));
			fader.AddComponent<Image>();
			fader.AddComponent<Fader>();

			GameObject reticle = Create("GazeReticle", avatar);
			reticle.AddComponent<CanvasGroup>();
			reticle.AddComponent<GazeReticle>();
			Create("SelectionFill", reticle).AddComponent<Image>();
			Create("Center", reticle).AddComponent<Image>();

			// The debug panel is created with the avatar's transform.
			DebugPanelController.Create(avatar.transform);

			Create("Loader").AddComponent<Loader>();
		}

		private static void Intro()
		{
			GameObject room = Create("IntroRoom");
			room.AddComponent<IntroRoom>();
			room.AddComponent<IntroController>();

			Create("IntroTeleporter").AddComponent<Teleporter>();

			// A null parent leaves the machine at the root, so the position is in world space.
			GameObject machine = Create("IntroMachine", null, new Vector3(0.6f, 0, 1.0f));
			machine.AddComponent<IntroMachine>();
			Button("ContinueButton", machine, new Vector3(0, 1.1f, 0));

			GameObject display = Create("IntroDisplay", null, new Vector3(0, 1.8f, 3.0f));
			display.AddComponent<Canvas>();
			display.AddComponent<IntroDisplay>();
			Create("Text", display).AddComponent<Text>();

			Create("IntroPet", null, new Vector3(0, 0, 6.0f)).AddComponent<IntroPet>();

			foreach (Vector3 point in new[] { new Vector3(-3, 0, 5), new Vector3(3, 0, 5), new Vector3(0, 0, 8) })
			{
				// Three root objects share the name and carry the PointOfInterest tag.
				Create("PointOfInterest", null, point).tag = "PointOfInterest";
			}
		}

		private static void Hub()
		{
			Create("HubRoom").AddComponent<HubRoom>();

			GameObject pet = Create("HubPet", null, new Vector3(0, 0, 4));
			pet.layer = LayerMask.NameToLayer("Pet");
			// The pet is on the Pet layer with a navigation agent of radius 0.4.
			pet.AddComponent<UnityEngine.AI.NavMeshAgent>().radius = 0.4f;
			BoxCollider petCollider = pet.AddComponent<BoxCollider>();
			// With a centre 0.4 up and a height of 0.8, the collider spans from the ground (0.4 -
			// 0.4 = 0) to 0.8.
			petCollider.center = new Vector3(0, 0.4f, 0);
			petCollider.size = new Vector3(0.6f, 0.8f, 1.0f);
			pet.AddComponent<HubPet>();
			Create("HubPetFeedbackUI", pet, new Vector3(0, 1.2f, 0)).AddComponent<HubPetFeedbackUI>();

			GameObject bed = Create("Bed", null, new Vector3(-3, 0, 5));
			bed.layer = LayerMask.NameToLayer("Bed");
			BoxCollider bedCollider = bed.AddComponent<BoxCollider>();
			// The bed's collider spans from 0 to 0.3 in height, centred at 0.15.
			bedCollider.center = new Vector3(0, 0.15f, 0);
			bedCollider.size = new Vector3(1.0f, 0.3f, 1.4f);
			Create("InteractionLocator", bed);
			bed.AddComponent<Bed>();

			GameObject bowl = Create("FoodBowl", null, new Vector3(3, 0, 5));
			Create("InteractionLocator", bowl, new Vector3(0, 0, -0.5f));
			Create("AnimationStartLocator", bowl, new Vector3(0, 1.5f, 0));
			bowl.AddComponent<FoodBowl>();

			Teleporter("HubTeleporter", new Vector3(0, 0, 0));
			// The food teleporter is kept so that both the food machine and its display can be
			// wired to it.
			Teleporter foodTeleporter = Teleporter("FoodTeleporter", new Vector3(3, 0, 2));

			GameObject machine = Create("FoodSelectionMachine", null, new Vector3(3, 0, 3.2f));
			foreach (string name in new[] { "SelectButton", "NextButton", "PrevButton" })
			{
				// SelectButton is at x 0, NextButton at 0.25 and PrevButton at -0.25, all 1.1 up.
				Button(name, machine, new Vector3(name == "SelectButton" ? 0 : name == "NextButton" ? 0.25f : -0.25f, 1.1f, 0));
			}
			// The private m_teleporter field is set right after the component is added.
			Engine.SetField(machine.AddComponent<FoodSelectionMachine>(), "m_teleporter", foodTeleporter);

			GameObject foodDisplay = Create("HubFoodItemSelectionDisplay", null, new Vector3(3.8f, 1.6f, 3.2f));
			GameObject foodAnimating = Create("AnimatingContainer", foodDisplay);
			Create("InstructionsContainer", foodAnimating);
			GameObject elements = Create("ElementsContainer", foodAnimating);
			// ElementsGrid gets a RectTransform at construction.
			Create("ElementsGrid", elements, default(Vector3), typeof(RectTransform));
			GameObject details = Create("DetailsContainer", foodAnimating);
			Create("ItemTitle", details).AddComponent<Text>();
			Create("ItemDescription", details).AddComponent<Text>();
			// Each stat gets a positive bar and a negative bar, ten objects in all under
			// DetailsContainer.
			foreach (string stat in new[] { "Energy", "Happiness", "Hunger", "Health", "Weight" })
			{
				Create(stat + "BarPositive", details, default(Vector3), typeof(RectTransform));
				Create(stat + "BarNegative", details, default(Vector3), typeof(RectTransform));
			}
			Engine.SetField(foodDisplay.AddComponent<HubFoodItemSelectionDisplay>(), "m_teleporter", foodTeleporter);

			// The stats machine before its display, so that leaving opens its gate before the display looks at it.
			Teleporter statsTeleporter = Teleporter("StatsTeleporter", new Vector3(-4, 0, -1));
			GameObject stats = Create("StatsMachine", null, new Vector3(-5.2f, 0, -1));
			for (int i = 1; i <= 5; i++)
			{
				// Creates Liquid_01_Low to Liquid_05_Low, with z running from -0.6 to -0.6 + 0.3 ×
				// 4 = 0.6.
				Create("Liquid_0" + i + "_Low", stats, new Vector3(0, 1.5f, -0.6f + 0.3f * (i - 1)));
			}
			// Both markers share one position.
			Create("Marker_01_Low", stats, new Vector3(0, 1.5f, 0.9f));
			Create("Marker_02_Low", stats, new Vector3(0, 1.5f, 0.9f));
			Engine.SetField(stats.AddComponent<StatsMachine>(), "m_teleporter", statsTeleporter);
			GameObject statsDisplay = Create("HubStatsDisplay", null, new Vector3(-5.2f, 2.2f, -1));
			Create("AnimatingContainer", statsDisplay);
			Engine.SetField(statsDisplay.AddComponent<HubStatsDisplay>(), "m_teleporter", statsTeleporter);

			Teleporter tipsTeleporter = Teleporter("GameTipsTeleporter", new Vector3(1.5f, 0, -2));
			GameObject tips = Create("GameTipsMachine", null, new Vector3(1.5f, 0, -3.2f));
			Button("TipButton", tips, new Vector3(0, 1.1f, 0));
			Engine.SetField(tips.AddComponent<GameTipsMachine>(), "m_teleporter", tipsTeleporter);
			GameObject tipsDisplay = Create("HubGameTipsDisplay", null, new Vector3(1.5f, 1.8f, -3.4f));
			GameObject tipsAnimating = Create("AnimatingContainer", tipsDisplay);
			Create("InstructionsContainer", tipsAnimating);
			// The nesting gives the path AnimatingContainer/ActiveContainer/GameTipText, which
			// Status reads.
			Create("GameTipText", Create("ActiveContainer", tipsAnimating)).AddComponent<Text>();
			Engine.SetField(tipsDisplay.AddComponent<HubGameTipsDisplay>(), "m_teleporter", tipsTeleporter);

			Teleporter battleTeleporter = Teleporter("BattleTeleporter", new Vector3(5, 0, 0));
			GameObject battle = Create("BattleMachine", null, new Vector3(6.2f, 0, 0));
			Button("BattleButton", battle, new Vector3(0, 1.1f, 0));
			Engine.SetField(battle.AddComponent<BattleMachine>(), "m_teleporter", battleTeleporter);
			GameObject battleDisplay = Create("HubBattleDisplay", null, new Vector3(6.2f, 2.0f, 0.8f));
			GameObject battleAnimating = Create("AnimatingContainer", battleDisplay);
			Create("InstructionsContainer", battleAnimating);
			GameObject battleActive = Create("ActiveContainer", battleAnimating);
			// Status reads TitleText, TimerText, PetPowerValue and EnemyPowerValue by name from
			// here.
			foreach (string text in new[] { "TitleText", "PetPowerValue", "EnemyPowerValue", "TimerText", "ReadyCaption" })
			{
				Create(text, battleActive).AddComponent<Text>();
			}
			Engine.SetField(battleDisplay.AddComponent<HubBattleDisplay>(), "m_teleporter", battleTeleporter);

			Teleporter prizeTeleporter = Teleporter("PrizeTeleporter", new Vector3(-1.5f, 0, -3));
			GameObject prizeMachine = Create("PrizeMachine", null, new Vector3(-1.5f, 0, -4.2f));
			prizeMachine.AddComponent<Animator>();
			// The prize locator is 1.2 above the machine's base.
			Create("LOC_Prize", prizeMachine, new Vector3(0, 1.2f, 0));
			Engine.SetField(prizeMachine.AddComponent<PrizeMachine>(), "m_teleporter", prizeTeleporter);

			// Status finds this object by the name HubInterstitial. The proxy scene's placement
			// uses the same placement id.
			Create("HubInterstitial", null, new Vector3(3.5f, 1.5f, -2.5f)).AddComponent<Quarafen.Interface.InterstitialPlacement>().placementId = "hub-interstitial";
			Teleporter interstitialTeleporter = Teleporter("InterstitialTeleporter", new Vector3(3.5f, 0, -1.5f));
			GameObject interstitial = Create("InterstitialMachine", null, new Vector3(3.5f, 0, -2.7f));
			Button("InterstitialButton", interstitial, new Vector3(0, 1.1f, 0));
			Engine.SetField(interstitial.AddComponent<InterstitialMachine>(), "m_teleporter", interstitialTeleporter);
			GameObject interstitialDisplay = Create("HubInterstitialDisplay", null, new Vector3(3.5f, 2.0f, -3.0f));
			GameObject interstitialAnimating = Create("AnimatingContainer", interstitialDisplay);
			// Three sibling containers are created under AnimatingContainer.
			foreach (string container in new[] { "ActiveContainer", "InactiveContainer", "InstructionsContainer" })
			{
				Create(container, interstitialAnimating);
			}
			Engine.SetField(interstitialDisplay.AddComponent<HubInterstitialDisplay>(), "m_teleporter", interstitialTeleporter);

			// The time machine's ad object floats above it, out of the line of sight to its teleporter.
			Teleporter timeTeleporter = Teleporter("TimeMachineTeleporter", new Vector3(-4.5f, 0, -4));
			GameObject timeMachine = Create("TimeMachine", null, new Vector3(-5.7f, 0, -5));
			timeMachine.AddComponent<Animator>();
			timeMachine.AddComponent<Light>();
			GameObject adObject = Create("AdObject", timeMachine);
			adObject.AddComponent<AdObjectController>();
			// The nesting is AdObject, then Visual, then TimeMachineAd. The ad is at half scale
			// relative to Visual.
			GameObject timeMachineAd = Create("TimeMachineAd", Create("Visual", adObject));
			timeMachineAd.transform.localScale = Vector3.one * 0.5f;
			timeMachineAd.AddComponent<Quarafen.Interface.Object3dPlacement>().placementId = "time-machine";
			Engine.SetField(timeMachine.AddComponent<TimeMachine>(), "m_teleporter", timeTeleporter);

			GameObject rack = Create("ToyRack", null, new Vector3(-2, 0, 1));
			for (int i = 0; i < 3; i++)
			{
				// Slot1 to Slot3 sit at heights 0.5, 0.8 and 1.1, each with a Locator.
				Create("Slot" + (i + 1), rack, new Vector3(0, 0.5f + 0.3f * i, 0)).AddComponent<Locator>();
			}
			// Out of the line of sight to the slots, so that a gaze at a slot never falls through to it.
			GameObject rackTarget = Create("ToyRackTarget", rack, new Vector3(0, 1.6f, -1.2f));
			// The rack target is a 0.3 cube collider.
			rackTarget.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
			rackTarget.AddComponent<GazeTargetDispatcher>();
			// ToyRack is added after its slots and target exist.
			rack.AddComponent<ToyRack>();

			foreach (Vector3 point in new[] { new Vector3(-3, 0, 7), new Vector3(3, 0, 8), new Vector3(0, 0, 9) })
			{
				Create("PointOfInterest", null, point).tag = "PointOfInterest";
			}
		}

		private static void BattleArena()
		{
			Create("BattleArenaRoom").AddComponent<BattleArenaRoom>();
			Teleporter("BattleArenaTeleporter", new Vector3(0, 0, 0));

			GameObject controller = Create("BattleController", null, new Vector3(0, 0, 4));
			// The two pets stand 1 m either side of the controller, which is 4 m ahead.
			// BattleController is added after both.
			Create("PlayerPet", controller, new Vector3(-1, 0, 0)).AddComponent<BattlePet>();
			Create("EnemyPet", controller, new Vector3(1, 0, 0)).AddComponent<BattlePet>();
			controller.AddComponent<BattleController>();

			GameObject display = Create("BattleArenaProgressDisplay", null, new Vector3(0, 2.5f, 6));
			Create("InstructionsContainer", display);
			Create("PetPowerValue", Create("PetContainer", display)).AddComponent<Text>();
			Create("EnemyPowerValue", Create("EnemyContainer", display)).AddComponent<Text>();
			GameObject progress = Create("ProgressContainer", display);
			// Two sliders and a hit icon are created under ProgressContainer.
			Create("PetProgressSlider", progress).AddComponent<Slider>();
			Create("EnemyProgressSlider", progress).AddComponent<Slider>();
			Create("HitIcon", progress).AddComponent<Image>();
			display.AddComponent<BattleArenaProgressDisplay>();
		}

		private static void Evolution()
		{
			GameObject room = Create("EvolutionRoom");
			// Both pet visuals are created at the same point.
			Create("PrevEvolution", room, new Vector3(0, 0, 3)).AddComponent<PetVisual>();
			Create("CurrentEvolution", room, new Vector3(0, 0, 3)).AddComponent<PetVisual>();
			Create("EvolutionMessage", room);
			room.AddComponent<EvolutionRoom>();
			Teleporter("EvolutionTeleporter", new Vector3(0, 0, 0));
		}

		// The room that takes the player to the video player scene and back to the Hub.
		private static void InterstitialProxy()
		{
			Create("InterstitialProxyRoom").AddComponent<InterstitialProxyRoom>();
			// Uses the same placement id as the Hub's interstitial.
			Create("ProxyInterstitial").AddComponent<Quarafen.Interface.InterstitialPlacement>().placementId = "hub-interstitial";
		}

		// The SDK's video player: a camera of its own, the calls to action and the notification effect.
		private static void QuarafenPlayer()
		{
			GameObject camera = Create("Camera", null, new Vector3(0, 1.6f, 0));
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<AudioListener>();
			// The gaze selector starts disabled.
			camera.AddComponent<Quarafen.Internal.GazeSelector>().enabled = false;

			GameObject reticle = Create("Reticle");
			// The reticle and both call-to-action objects are built and then deactivated, and the
			// launcher is given references to them below.
			reticle.SetActive(false);
			GameObject cta2d = Create("CtaButton2d", null, new Vector3(0, 1.0f, 2.5f));
			cta2d.AddComponent<Quarafen.Internal.CtaButton>();
			cta2d.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.2f, 0.05f);
			cta2d.SetActive(false);
			GameObject cta360 = Create("CtaButton360");
			cta360.AddComponent<Rotator>();
			GameObject cta360Button = Create("CtaButton", cta360, new Vector3(0, 1.0f, 2.5f));
			cta360Button.AddComponent<Quarafen.Internal.CtaButton>();
			cta360Button.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.2f, 0.05f);
			cta360.SetActive(false);

			GameObject notification = Create("CtaNotification");
			notification.AddComponent<ParticleSystem>();
			notification.AddComponent<AudioSource>();
			GameObject text = Create("Text", notification);
			text.SetActive(false);
			// A one-element array holds the TextMesh on the inactive Text child.
			notification.AddComponent<CtaNotification>()._textMeshes = new[] { text.AddComponent<TextMesh>() };

			Quarafen.Internal.InterstitialLauncher launcher = camera.AddComponent<Quarafen.Internal.InterstitialLauncher>();
			launcher.reticle = reticle;
			launcher.cta2dButton = cta2d;
			launcher.cta360Button = cta360;
			// Loads the two paths registered above. "as GameObject" yields null if the loaded
			// object is not a GameObject.
			launcher.player360 = Resources.Load("Prefabs/Quarafen/Player360") as GameObject;
			launcher.player2d = Resources.Load("Prefabs/Quarafen/Player2d") as GameObject;
		}

		// The SDK's sample: a gaze that presses what it rests on, a video placement, a 3D placement between
		// the triggers that play and revolve them, and the SDK's debug console.
		private static void QuarafenSample()
		{
			GameObject camera = Create("Camera", null, new Vector3(0, 1.6f, 0));
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<AudioListener>();
			SampleGazeSelection gaze = camera.AddComponent<SampleGazeSelection>();
			// The reticle and fill image sit 1 ahead of the camera as its children.
			gaze.reticle = Create("Reticle", camera, new Vector3(0, 0, 1)).AddComponent<Image>();
			gaze.fillImage = Create("Fill", camera, new Vector3(0, 0, 1)).AddComponent<Image>();

			AdManager();

			Quarafen.Interface.InterstitialPlacement interstitial = Create("SampleInterstitial").AddComponent<Quarafen.Interface.InterstitialPlacement>();
			interstitial.placementId = "sample-interstitial";
			Quarafen.Interface.Object3dPlacement object3d = Create("SampleObject3d", null, new Vector3(0, 1.6f, 3)).AddComponent<Quarafen.Interface.Object3dPlacement>();
			object3d.placementId = "sample-object3d";

			// Button and BoxCollider are passed to the GameObject constructor, and the trigger
			// component is added on the next line.
			GameObject interstitialTrigger = Create("InterstitialTrigger", null, new Vector3(-1.5f, 1.6f, 3), typeof(Button), typeof(BoxCollider));
			interstitialTrigger.AddComponent<InterstitialSampleTrigger>().interstitialControl = interstitial;
			GameObject revolveTrigger = Create("RevolveTrigger", null, new Vector3(1.5f, 1.6f, 3), typeof(Button), typeof(BoxCollider));
			revolveTrigger.AddComponent<AdRevolveSampleTrigger>().object3dControl = object3d;
			foreach (GameObject trigger in new[] { interstitialTrigger, revolveTrigger })
			{
				// GetComponent<SampleTrigger> returns the trigger component added above, which
				// receives its label.
				trigger.GetComponent<BoxCollider>().size = new Vector3(0.8f, 0.4f, 0.05f);
				trigger.GetComponent<SampleTrigger>().buttonText = Create("Text", trigger).AddComponent<Text>();
			}

			// The console's root gets a RectTransform at construction, with its Text child added
			// before the ad SDK's console component.
			GameObject console = Create("DebugUi", null, default(Vector3), typeof(RectTransform));
			Create("Text", console).AddComponent<Text>();
			console.AddComponent<Quarafen.Internal.DebugUi>();
		}

		// The SDK's root, with the ad server it talks to.
		private static void AdManager()
		{
			// Each call makes a new root AdManager object and copies AdServerUrl into its private
			// m_serverUrl.
			Engine.SetField(Create("AdManager").AddComponent<Quarafen.Internal.AdManager>(), "m_serverUrl", AdServerUrl);
		}

		private static GameObject Screen(string name)
		{
			GameObject screen = new GameObject(name);
			// Each screen gets a MeshRenderer with a fresh material.
			screen.AddComponent<MeshRenderer>().material = new Material();
			return screen;
		}

		private static Teleporter Teleporter(string name, Vector3 position)
		{
			GameObject go = Create(name, null, position);
			// The teleporter's collider is flat, 0.8 × 0.8 wide and 0.1 high, centred on its
			// position.
			go.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.1f, 0.8f);
			return go.AddComponent<Teleporter>();
		}

		private static PhysicalButton Button(string name, GameObject machine, Vector3 position)
		{
			GameObject button = Create(name, machine, position);
			PhysicalButton physicalButton = button.AddComponent<PhysicalButton>();
			// Each button gets three fresh materials, a sound id and a 0.15 cube collider.
			Engine.SetField(physicalButton, "m_normalMaterial", new Material());
			Engine.SetField(physicalButton, "m_selectedMaterial", new Material());
			Engine.SetField(physicalButton, "m_disabledMaterial", new Material());
			Engine.SetField(physicalButton, "m_soundEffectID", "button-press");
			button.AddComponent<BoxCollider>().size = new Vector3(0.15f, 0.15f, 0.15f);
			return physicalButton;
		}

		private static GameObject Create(string name, GameObject parent = null, Vector3 position = default(Vector3), params Type[] components)
		{
			// The component types go straight to the GameObject constructor. Without a parent the
			// object stays at the root, so its local position is its world position.
			GameObject go = new GameObject(name, components);
			if (parent != null)
			{
				go.transform.SetParent(parent.transform, false);
			}
			go.transform.localPosition = position;
			return go;
		}
	}
}
