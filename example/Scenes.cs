// The engine's part for the console start and the tests: the boot objects and the two scenes, built as the
// editor's scenes would be (fields set as the inspector would), a small trigger physics, and a second player.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;
using UnityEngine.VR;
using Oculus.Platform;
using ZenFulcrum.Track;

/// <summary>
/// Shared static state links Boot, Run and the builders to the per-frame physics and the second
/// player. Named holds every object made by Make, and the last object made under a name replaces
/// the one before it.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// The logged-in user's ID. SecondPlayerFrame compares the second player's ID with it to split
	/// the connect and voice roles.
	/// </summary>
	public const ulong MyID = 1000;
	public static readonly Dictionary<string, GameObject> Named = new Dictionary<string, GameObject>();
	public static Scenario[] Scenarios;
	public static Material FadeMaterial;
	public static Material BlinkMaterial;
	/// <summary>
	/// The state last logged by Run, so that each state change is logged once.
	/// </summary>
	public static GameStateEnum? LastState;
	/// <summary>
	/// Holds the pairs that are currently in contact, keyed "triggerInstanceID:bodyInstanceID".
	/// Physics adds a pair when it enters and removes it when it leaves.
	/// </summary>
	private static readonly HashSet<string> touching = new HashSet<string>();
	private static ulong secondPlayer;
	private static bool peerAsked;
	private static bool peerVoice;
	private static float nextPeerPacket;

	/// <summary>
	/// Starts the game as the engine does: the boot objects, then the menu scene (index 0).
	/// </summary>
	public static void Boot(bool oculus, bool debug, bool online = true)
	{
		// These resets let Boot be called again, for example between tests, without keeping
		// objects, contacts or the second player from an earlier run.
		Named.Clear();
		touching.Clear();
		LastState = null;
		secondPlayer = 0;
		// GameController.IsOculus compares this name with "Oculus", and that choice selects the UI
		// manager.
		VRSettings.loadedDeviceName = oculus ? "Oculus" : "OpenVR";
		Debug.isDebugBuild = debug;
		Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
		PlatformService.SetLoggedInUser(MyID, "rider");
		// Only the two paid scenarios built in BuildBoot use these SKUs. Each product gets a price
		// string and a title.
		PlatformService.AddProduct("JUNGLE_FALLS", "$2.99", "Jungle Falls");
		PlatformService.AddProduct("VOLCANO", "$1.99", "Volcano");
		// The builders are passed as callbacks, with index 0 for the menu and index 1 for the
		// ride.
		EngineHost.RegisterScene(0, "Menu", BuildMenu);
		EngineHost.RegisterScene(1, "FinalScene", BuildRide);
		// The boot objects are built before the menu is loaded, because BuildMenu hands the
		// chooser the Scenarios array that BuildBoot fills.
		BuildBoot();
		EngineHost.LoadScene(0);
	}

	/// <summary>
	/// Runs frames for that many seconds: the engine's loop, its trigger physics and the second player.
	/// </summary>
	public static void Run(float seconds)
	{
		// The small tolerance keeps rounding in the sum of 1/60 steps from adding a frame. If each
		// frame moves Time.time on by its step, Run(0.1f) stops after 6 frames even when their sum
		// comes out just under 0.1. A zero or negative duration runs no frame.
		float end = Time.time + seconds;
		while (Time.time < end - 0.0001f)
		{
			// Within each frame the engine runs first, then contacts are tested at the new
			// positions, then the second player acts on the platform state.
			EngineHost.Frame(1f / 60f);
			Physics();
			SecondPlayerFrame();
			GameState state = IController<GameController>.Instance.StateMachine.GetCurrentState();
			if (state != null && state.State != LastState)
			{
				LastState = state.State;
				Debug.Log("== state: " + state.State);
			}
		}
	}

	/// <summary>
	/// The parent is set before the position, so the position is a world position. It defaults to
	/// the origin.
	/// </summary>
	public static GameObject Make(string name, Transform parent, Vector3 position = default(Vector3))
	{
		GameObject gameObject = new GameObject(name);
		gameObject.transform.parent = parent;
		gameObject.transform.position = position;
		Named[name] = gameObject;
		return gameObject;
	}

	/// <summary>
	/// Returns the added component T on a new named object. The collider is marked as a trigger,
	/// which is how Physics tells triggers from bodies.
	/// </summary>
	private static T Trigger<T>(string name, Transform parent, Vector3 position) where T : Component
	{
		GameObject gameObject = Make(name, parent, position);
		gameObject.AddComponent<Collider>().isTrigger = true;
		return gameObject.AddComponent<T>();
	}

	private static AudioSource Audio(GameObject gameObject, float length)
	{
		AudioSource audio = gameObject.AddComponent<AudioSource>();
		audio.clip = AudioClip.Create(gameObject.name, length);
		return audio;
	}

	private static Track MakeTrack(string name, Transform parent, Vector3 position, float speed, float force)
	{
		Track track = Make(name, parent, position).AddComponent<Track>();
		track.acceleration.targetSpeed = speed;
		track.acceleration.maxForce = force;
		// Each track's brakes aim at a speed of 100.
		track.brakes.targetSpeed = 100;
		return track;
	}

	private static LODGroup Lods(GameObject gameObject, int count)
	{
		LODGroup group = gameObject.AddComponent<LODGroup>();
		LOD[] lods = new LOD[count];
		for (int i = 0; i < count; i++)
		{
			// The screen heights fall as 1/(i+2). For a count of 3 the values are 0.5, 0.333 and
			// 0.25. Every level has an empty renderer list.
			lods[i] = new LOD(1f / (i + 2), new Renderer[0]);
		}
		group.SetLODs(lods);
		return group;
	}

	private static void BuildBoot()
	{
		GameObject root = new GameObject("GameController");
		// The root stays inactive until every field has been set at the end of BuildBoot, much as
		// objects in a loaded scene already have their inspector values before they start.
		root.SetActive(false);
		GameController game = root.AddComponent<GameController>();
		game.StateMachine = root.AddComponent<StateMachine>();
		game.ScenarioManager = root.AddComponent<ScenarioManager>();
		game.InAppPurchasedManager = root.AddComponent<InAppPurchasedManagerOculus>();
		game.UIManagerOculus = root.AddComponent<UIManagerOculus>();
		game.UIManagerOpenVR = root.AddComponent<UIManagerOpenVR>();
		GameObject tutorial = EngineHost.NewPrefab("Tutorial");
		tutorial.AddComponent<Animator>();
		tutorial.AddComponent<TutorialUI>();
		game.UIManagerOculus.Tutorial = tutorial;
		game.UIManagerOpenVR.Tutorial = tutorial;

		game.MessageBoxManager = root.AddComponent<MessageBoxManager>();
		game.MessageBoxManager.MessageBox = Make("MessageBox", root.transform);
		game.MessageBoxManager.MessageText = game.MessageBoxManager.MessageBox.AddComponent<Text>();
		// The message box starts hidden. PrintState shows its text only while it is active.
		game.MessageBoxManager.MessageBox.SetActive(false);

		GameObject platform = Make("Platform", root.transform);
		PlatformManager platformManager = platform.AddComponent<PlatformManager>();
		game.PlatformManager = platformManager;
		platformManager.P2PManager = platform.AddComponent<P2PManager>();
		platformManager.VoipManager = platform.AddComponent<VoipManager>();
		platformManager.AvatarManager = platform.AddComponent<AvatarManager>();
		platformManager.MatchmakingManager = platform.AddComponent<MatchmakingManager>();
		platformManager.PrefabLocalAvatar = EngineHost.NewPrefab("LocalAvatar");
		platformManager.PrefabLocalAvatar.AddComponent<OvrAvatar>();
		platformManager.PrefabRemoteAvatar = EngineHost.NewPrefab("RemoteAvatar");
		platformManager.PrefabRemoteAvatar.AddComponent<OvrAvatar>();
		platformManager.MatchmakingMessageBoxPrefab = EngineHost.NewPrefab("MatchmakingMessageBox");
		platformManager.MatchmakingMessageBoxPrefab.AddComponent<MatchmakingMessageBox>().Message1 = platformManager.MatchmakingMessageBoxPrefab.AddComponent<Text>();

		FadeMaterial = new Material("Fade");
		FadeMaterial.color = new Color(0, 0, 0, 0);
		root.AddComponent<ScreenFade>().FadeMaterial = FadeMaterial;
		root.AddComponent<SoundFade>();
		BlinkMaterial = new Material("Blink");
		BlinkMaterial.color = new Color(1, 1, 1, 0);
		root.AddComponent<BlinkEffect>().BlinkMaterial = BlinkMaterial;

		// The first two scenarios are free and have no SKU. Jungle Falls is sold under its own
		// SKU. Volcano is sold too, but is marked as coming soon and has an empty download URL.
		Scenarios = new Scenario[]
		{
			MakeScenario(root.transform, "Alpine Lift", null, true, false, "alpine.bundle"),
			MakeScenario(root.transform, "Lost Mine", null, true, false, "mine.bundle"),
			MakeScenario(root.transform, "Jungle Falls", "JUNGLE_FALLS", false, false, "jungle.bundle"),
			MakeScenario(root.transform, "Volcano", "VOLCANO", false, true, "")
		};
		root.SetActive(true);
	}

	private static Scenario MakeScenario(Transform parent, string name, string sku, bool free, bool soon, string url)
	{
		Scenario scenario = Make(name, parent).AddComponent<Scenario>();
		scenario.Name = name;
		scenario.Description = "A ride through " + name + ".";
		scenario.SKU = sku;
		scenario.Free = free;
		scenario.Soon = soon;
		scenario.DownloadUrl = url;
		// Upper-cases the name and replaces spaces with underscores, so "Alpine Lift" becomes
		// "ALPINE_LIFT". AddSecondPlayer uses this value as the default matchmaking pool.
		scenario.ServerName = name.ToUpper().Replace(' ', '_');
		scenario.PreviewClip = AudioClip.Create(name + " preview", 10);
		// A cart made from this prefab has a non-trigger collider and a rigidbody, which makes it
		// a body for Physics.
		scenario.CartPrefab = EngineHost.NewPrefab(name + " cart");
		scenario.CartPrefab.AddComponent<Collider>();
		scenario.CartPrefab.AddComponent<Rigidbody>();
		scenario.CartPrefab.AddComponent<TrackCart>();
		return scenario;
	}

	private static VRInteractiveItem Button(string name, Transform parent)
	{
		return Make(name, parent).AddComponent<VRInteractiveItem>();
	}

	private static void BuildMenu()
	{
		GameObject root = new GameObject("Menu");
		root.SetActive(false);
		GameObject camera = Make("MenuCamera", root.transform);
		// The tag is what lets Camera.main find this camera. PrintState reads it from there.
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();

		GameObject chooserObject = Make("ScenarioChooser", root.transform);
		chooserObject.AddComponent<Animator>();
		ScenarioChooser chooser = chooserObject.AddComponent<ScenarioChooser>();
		chooser.Title = Make("Title", chooserObject.transform).AddComponent<Text>();
		chooser.Subtitle = Make("Subtitle", chooserObject.transform).AddComponent<Text>();
		chooser.LeftButton = Button("left", chooserObject.transform);
		chooser.RightButton = Button("right", chooserObject.transform);
		chooser.PlayBuyButton = Button("play", chooserObject.transform);
		// PrintState reads the play or buy sprite name from this child.
		Make("PlayBuySprite", chooser.PlayBuyButton.transform).AddComponent<SpriteRenderer>();
		chooser.SingleplayerButton = Button("single", chooserObject.transform);
		chooser.MultiplayerButton = Button("multi", chooserObject.transform);
		chooser.Preview = Button("preview", chooserObject.transform);
		Make("PreviewText", chooser.Preview.transform).AddComponent<Text>();
		chooser.PlayImage = Sprite.Create("Play");
		chooser.BuyImage = Sprite.Create("Buy");
		chooser.BeepSound1 = AudioClip.Create("Beep1", 0.2f);
		chooser.BeepSound2 = AudioClip.Create("Beep2", 0.2f);
		chooser.AudioPreview = Make("AudioPreview", root.transform).AddComponent<AudioSource>();
		chooser.SkyboxPreview = Make("SkyboxPreview", root.transform);
		chooser.Scenarios = Scenarios;
		chooser.StartPoint = Make("StartPoint", root.transform).transform;
		// The start track begins at the origin. StopPoint at z 8 and EndPoint at z 16 fire once a
		// body comes within one unit of them.
		chooser.StartTrack = MakeTrack("StartTrack", root.transform, Vector3.zero, 4, 4);
		Trigger<TriggerStopPoint>("StopPoint", root.transform, new Vector3(0, 0, 8));
		Trigger<TriggerEndPoint>("EndPoint", root.transform, new Vector3(0, 0, 16));
		root.SetActive(true);
	}

	private static void BuildRide()
	{
		GameObject root = new GameObject("FinalScene");
		root.SetActive(false);
		// Each build of the ride sets a new skybox with its atmosphere thickness set to 1.
		// PrintState reads that thickness back.
		RenderSettings.skybox = new Material("Sky");
		RenderSettings.skybox.SetFloat("_AtmosphereThickness", 1);
		// The lift starts at the origin and is slower. The descent starts 200 units ahead and aims
		// at twice the lift's speed.
		Track lift = MakeTrack("Lift", root.transform, Vector3.zero, 10, 2);
		Track descent = MakeTrack("Descent", root.transform, new Vector3(0, 0, 200), 20, 4);

		GameObject playerObject = Make("Player", root.transform);
		playerObject.tag = "Player";
		playerObject.AddComponent<Collider>();
		// The player has a non-trigger collider and a kinematic rigidbody, so Physics counts it as
		// a body.
		playerObject.AddComponent<Rigidbody>().isKinematic = true;
		GameObject cartObject = Make("Cart", playerObject.transform);
		cartObject.AddComponent<Collider>();
		TrackCart cart = cartObject.AddComponent<TrackCart>();
		cart.CurrentTrack = lift;
		// The cart also counts as a body in Physics. Its rigidbody starts with every axis frozen.
		cartObject.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
		Player player = playerObject.AddComponent<Player>();
		player.cart = cart;
		player.CartAnimator = cartObject.AddComponent<Animator>();
		player.LeftCameraSpawpoint = Make("LeftSeat", playerObject.transform, new Vector3(-0.5f, 0, 0)).transform;
		player.RightCameraSpawpoint = Make("RightSeat", playerObject.transform, new Vector3(0.5f, 0, 0)).transform;
		GameObject camera = Make("Camera", playerObject.transform);
		camera.tag = "MainCamera";
		player.MainCamera = camera.AddComponent<Camera>();
		// Renders every layer except SmallObjects, which TriggerLayer adds.
		player.MainCamera.cullingMask = ~LayerMask.GetMask("SmallObjects");
		AQUAS_LensEffects lens = camera.AddComponent<AQUAS_LensEffects>();
		player.ReleasePressure = Audio(cartObject, 1.5f);
		player.timeline = playerObject.AddComponent<PlayableDirector>();
		player.GearVR_YOffset = 1.5f;
		playerObject.AddComponent<PlayerForceLOD>().indexToForce = 1;

		// Every trigger stands off the track: the commands of the start enter them.
		Vector3 side = new Vector3(50, 0, 0);
		// All these triggers share the point 50 units to the side. Some of them carry clips of a
		// few seconds made by Audio.
		Audio(Trigger<Death>("Death", root.transform, side).gameObject, 2);
		Trigger<TriggerFinal>("TriggerFinal", root.transform, side).Delay = 1;
		TriggerFinalTrack finalTrack = Trigger<TriggerFinalTrack>("TriggerFinalTrack", root.transform, side);
		finalTrack.track = lift;
		finalTrack.cart = cart;
		Audio(finalTrack.gameObject, 3);
		SnapToTrack snap = Trigger<SnapToTrack>("SnapToTrack", root.transform, side);
		snap.track = descent;
		Audio(snap.gameObject, 1);
		CartJumping jumping = Trigger<CartJumping>("CartJumping", root.transform, side);
		jumping.cart = cart;
		jumping.isJumping = true;
		Trigger<TriggerEndPoint>("TriggerEndPoint", root.transform, side);
		TriggerCameraFar far = Trigger<TriggerCameraFar>("TriggerCameraFar", root.transform, side);
		far.changeCameraFar = true;
		far.setSkybox = new Material("NightSky");
		TriggerLayer layer = Trigger<TriggerLayer>("TriggerLayer", root.transform, side);
		layer.LayersToRemove = LayerMask.GetMask("Particles");
		layer.LayersToAdd = LayerMask.GetMask("SmallObjects");
		TriggerObject triggerObject = Trigger<TriggerObject>("TriggerObject", root.transform, side);
		triggerObject.Object = Make("Bridge", root.transform);
		triggerObject.ActivateImmediate = true;
		TriggerRenderer triggerRenderer = Trigger<TriggerRenderer>("TriggerRenderer", root.transform, side);
		triggerRenderer.RenderTransform = Make("Forest", root.transform).transform;
		triggerRenderer.ActivateImmediate = true;
		for (int i = 0; i < 3; i++)
		{
			Make("Tree" + i, triggerRenderer.RenderTransform).AddComponent<MeshRenderer>();
		}
		TriggerForceLOD forceLod = Trigger<TriggerForceLOD>("TriggerForceLOD", root.transform, side);
		forceLod.GroupToForce = Make("Town", root.transform).transform;
		Lods(Make("House", forceLod.GroupToForce), 3);
		Lods(Make("Church", forceLod.GroupToForce), 3);
		forceLod.indexToForce = 0;
		// The tower has a trigger collider, so Physics treats it as a trigger as well. It has four
		// LOD levels.
		GameObject tower = Make("Tower", root.transform, side);
		tower.AddComponent<Collider>().isTrigger = true;
		Lods(tower, 4);
		TriggerSound sound = Trigger<TriggerSound>("TriggerSound", root.transform, side);
		Audio(sound.gameObject, 4);
		sound.Blink = true;
		Make("Rocks", sound.transform).AddComponent<Rigidbody>().isKinematic = true;
		TriggerChangeSound changeSound = Trigger<TriggerChangeSound>("TriggerChangeSound", root.transform, side);
		changeSound.audioTofadeOut = Audio(Make("Wind", root.transform), 30);
		changeSound.audioTofadeOut.loop = true;
		changeSound.audioTofadeIn = Audio(Make("River", root.transform), 30);
		changeSound.audioTofadeIn.loop = true;
		Trigger<TriggerTimeline>("TriggerTimeline", root.transform, side).timeline = Make("Birds", root.transform).AddComponent<PlayableDirector>();
		Trigger<WaterfallSpray>("WaterfallSpray", root.transform, side).lensEffect = lens;
		// This trigger stands at (10, 0, 10), which is about 14 units from the origin, so a body
		// starting there does not enter it.
		Trigger<LooktAt>("LooktAt", root.transform, new Vector3(10, 0, 10));
		Make("Lamp", root.transform).AddComponent<Light>().gameObject.AddComponent<LightBlinking>();
		LightningBlink lightning = Make("Storm", root.transform).AddComponent<LightningBlink>();
		lightning.gameObject.AddComponent<AudioSource>();
		lightning.clips = new AudioClip[] { AudioClip.Create("Thunder1", 3), AudioClip.Create("Thunder2", 4) };
		root.SetActive(true);
		// The wind starts only after the scene root has been activated.
		changeSound.audioTofadeOut.Play();
	}

	/// <summary>
	/// Sends OnTriggerEnter to both sides of a contact, as the engine's physics does.
	/// </summary>
	public static void Enter(GameObject trigger, GameObject body)
	{
		// The trigger is told first, with the body's collider, and the body second, with the
		// trigger's collider.
		trigger.SendMessage("OnTriggerEnter", body.GetComponent<Collider>());
		body.SendMessage("OnTriggerEnter", trigger.GetComponent<Collider>());
	}

	public static void Exit(GameObject trigger, GameObject body)
	{
		trigger.SendMessage("OnTriggerExit", body.GetComponent<Collider>());
		body.SendMessage("OnTriggerExit", trigger.GetComponent<Collider>());
	}

	/// <summary>
	/// A moving body (a collider with a rigidbody) enters a trigger when it comes within a unit of it.
	/// </summary>
	private static void Physics()
	{
		// A collider counts as a trigger when isTrigger is set, or as a body when it has no
		// trigger flag and its object has a Rigidbody; any other collider is ignored. For example,
		// a cart at z 7.2 is 0.8 from StopPoint at z 8, so the pair enters once. Later frames skip
		// it because the key is already held, until the distance reaches one unit again.
		List<Collider> triggers = new List<Collider>();
		List<Collider> bodies = new List<Collider>();
		foreach (Collider collider in Object.FindObjectsOfType<Collider>())
		{
			if (collider.isTrigger)
			{
				triggers.Add(collider);
			}
			else if (collider.GetComponent<Rigidbody>() != null)
			{
				bodies.Add(collider);
			}
		}
		foreach (Collider trigger in triggers)
		{
			foreach (Collider body in bodies)
			{
				string key = trigger.GetInstanceID() + ":" + body.GetInstanceID();
				bool inside = Vector3.Distance(trigger.transform.position, body.transform.position) < 1;
				if (inside && touching.Add(key))
				{
					Enter(trigger.gameObject, body.gameObject);
				}
				else if (!inside && touching.Remove(key) && trigger && body)
				{
					Exit(trigger.gameObject, body.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Puts a second player in the pool of the scenario being played (or of the given pool).
	/// </summary>
	public static void AddSecondPlayer(ulong id, string pool = null)
	{
		secondPlayer = id;
		peerAsked = false;
		peerVoice = false;
		// Without a pool name, the current scenario's server name is used, so a scenario must have
		// been chosen to load.
		PlatformService.AddToPool(pool ?? IController<GameController>.Instance.ScenarioManager.CurrentScenarioToLoad.ServerName, id, "player" + id);
	}

	/// <summary>
	/// The second player's copy of the game, by the same rules: the higher ID connects, the lower ID starts voice,
	/// and its avatar's packets come twice a second.
	/// </summary>
	private static void SecondPlayerFrame()
	{
		// Nothing happens until a second player has been added and the platform has a current
		// room.
		if (secondPlayer == 0 || PlatformService.CurrentRoomID == 0)
		{
			return;
		}
		// When the second player's ID is above 1000, it asks once for the peer connection.
		if (secondPlayer > MyID && !peerAsked)
		{
			peerAsked = true;
			PlatformService.PeerConnect(secondPlayer);
		}
		if (Net.IsConnected(secondPlayer))
		{
			// When the second player's ID is below 1000, it starts voice once after the connection
			// is up.
			if (secondPlayer < MyID && !peerVoice)
			{
				peerVoice = true;
				PlatformService.PeerVoipConnect(secondPlayer);
			}
			if (Time.time >= nextPeerPacket)
			{
				// Sends the next avatar packet half a second later, stamped with the current time.
				nextPeerPacket = Time.time + 0.5f;
				OvrAvatarPacket packet = new OvrAvatarPacket();
				packet.time = Time.time;
				PlatformService.PeerSendPacket(secondPlayer, packet.ToBytes());
			}
		}
	}
}
