// The host's scenes and prefabs: only the objects and components the game's scripts find, bind or read,
// under the names they use. Art is blank.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class Scenes
	{
		private static readonly string[] PET_BONES = { "tail2_Joint6", "T_joint_02", "tail2_Joint4" };

		public static void Register()
		{
			Engine.RegisterScene("Boot", Boot);
			Engine.RegisterScene("Intro", Intro);

			for (int i = 0; i < PET_BONES.Length; i++)
			{
				int stage = i;
				Engine.RegisterPrefab("Prefabs/Pets/PetVisualStage" + (stage + 1), () =>
				{
					GameObject visual = new GameObject("PetVisualStage" + (stage + 1));
					visual.AddComponent<Animator>();
					Create(PET_BONES[stage], visual, new Vector3(0, 0.3f, -0.3f));
					return visual;
				});
			}
		}

		// Loader, the managers under the Game object that outlives the scenes, and the avatar.
		private static void Boot()
		{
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

			GameObject avatar = Create("Avatar");
			avatar.AddComponent<Avatar>();
			Create("ToyLocator", avatar, new Vector3(0.2f, 1.3f, 0.4f));
			Create("InteractionLocator", avatar);
			Create("ControllerLocator", avatar, new Vector3(0.2f, 1.2f, 0.2f));

			GameObject head = Create("Camera", avatar, new Vector3(0, 1.6f, 0));
			head.tag = "MainCamera";
			head.AddComponent<Camera>();
			head.AddComponent<AudioListener>();
			Engine.SetField(head.AddComponent<VRInputController>(), "m_layerMask", (LayerMask)~0);

			GameObject fader = Create("Fader", head, new Vector3(0, 0, 0.1f));
			fader.AddComponent<Image>();
			fader.AddComponent<Fader>();

			GameObject reticle = Create("GazeReticle", avatar);
			reticle.AddComponent<CanvasGroup>();
			reticle.AddComponent<GazeReticle>();
			Create("SelectionFill", reticle).AddComponent<Image>();
			Create("Center", reticle).AddComponent<Image>();

			Create("Loader").AddComponent<Loader>();
		}

		private static void Intro()
		{
			GameObject room = Create("IntroRoom");
			room.AddComponent<IntroRoom>();
			room.AddComponent<IntroController>();

			Create("IntroTeleporter").AddComponent<Teleporter>();

			GameObject machine = Create("IntroMachine", null, new Vector3(0.6f, 0, 1.0f));
			machine.AddComponent<IntroMachine>();
			GameObject button = Create("ContinueButton", machine, new Vector3(0, 1.1f, 0));
			PhysicalButton physicalButton = button.AddComponent<PhysicalButton>();
			Engine.SetField(physicalButton, "m_normalMaterial", new Material());
			Engine.SetField(physicalButton, "m_selectedMaterial", new Material());
			Engine.SetField(physicalButton, "m_disabledMaterial", new Material());
			Engine.SetField(physicalButton, "m_soundEffectID", "button-press");
			button.AddComponent<BoxCollider>().size = new Vector3(0.15f, 0.15f, 0.15f);

			GameObject display = Create("IntroDisplay", null, new Vector3(0, 1.8f, 3.0f));
			display.AddComponent<Canvas>();
			display.AddComponent<IntroDisplay>();
			Create("Text", display).AddComponent<Text>();

			Create("IntroPet", null, new Vector3(0, 0, 6.0f)).AddComponent<IntroPet>();

			foreach (Vector3 point in new[] { new Vector3(-3, 0, 5), new Vector3(3, 0, 5), new Vector3(0, 0, 8) })
			{
				Create("PointOfInterest", null, point).tag = "PointOfInterest";
			}
		}

		private static GameObject Create(string name, GameObject parent = null, Vector3 position = default(Vector3))
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.SetParent(parent.transform, false);
			}
			go.transform.localPosition = position;
			return go;
		}
	}
}
