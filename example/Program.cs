// The start: boots the game on the stand-in engine and maps typed lines to what the headset, the gaze pointer,
// physics and a second player would do. Flags: --openvr (else Oculus), --debug (a debug build), --offline.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;
using ZenFulcrum.Track;

/// <summary>
/// Reads commands from the console one line at a time and turns each into engine input for the
/// running game. Main checks only for blank lines and "quit"; every other line goes to Command.
/// Command acts on the scene through Scenes and then lets frames run so the input takes effect.
/// </summary>
public static class Program
{
	/// <summary>
	/// Each first word of this text has a case in Command's switch. The button names are keys of
	/// Scenes.Named, which Scenes registers when it builds the menu.
	/// </summary>
	const string Help = @"commands:
  wait SECONDS                 run the game for that long
  over|out|click BUTTON        gaze over / out of / click a menu button: left right play single multi preview
  fire                         the Fire1 button (start the ride)
  back                         the Escape key (back)
  ovr BUTTON                   an Oculus button: One Two Back DpadLeft DpadRight DpadUp DpadDown
  enter|exit OBJECT [cart]     the player (or the cart) enters / leaves a trigger, e.g. enter Death
  offtrack                     the ride's cart runs off its track
  player2 ID                   a second player joins the matchmaking pool of the scenario being played
  peer timeout|close           the second player's connection times out / closes
  state                        print the state of the game
  prefs SKU                    print the saved store data of a SKU
  help, quit";

	/// <summary>
	/// An absent flag selects the default. Without --openvr the game boots for Oculus, and without
	/// --offline it boots online. The game then runs for one second before the first command is
	/// read.
	/// </summary>
	public static void Main(string[] args)
	{
		Scenes.Boot(!args.Contains("--openvr"), args.Contains("--debug"), !args.Contains("--offline"));
		// This second of frames lets the boot states move on, so the game can reach the menu
		// before anything is typed.
		Scenes.Run(1);
		Console.WriteLine(Help);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// RemoveEmptyEntries drops the empty words that repeated spaces would produce. For
			// example, "  wait   2 " splits into ["wait", "2"].
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				continue;
			}
			// Only a first word of "quit" ends the loop. The end of input, when ReadLine returns
			// null, also ends it.
			if (words[0] == "quit")
			{
				break;
			}
			// Anything thrown by a command is printed after "! " and the loop goes on. This covers
			// a number that does not parse, an unknown name passed to Find and an unknown Oculus
			// button.
			try
			{
				Command(words);
			}
			catch (Exception e)
			{
				Console.WriteLine("! " + e.Message);
			}
		}
	}

	/// <summary>
	/// A missing second word becomes "", and parsing or finding that value fails in the case that
	/// needs it. Cases that end with return skip the 0.1 second run at the bottom; cases that end
	/// with break get it.
	/// </summary>
	static void Command(string[] words)
	{
		string argument = words.Length > 1 ? words[1] : "";
		switch (words[0])
		{
			case "wait":
				// The invariant culture makes "0.5" parse the same way whatever the machine's
				// locale is.
				Scenes.Run(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
				return;
			case "over":
				Find(argument).GetComponent<VRInteractiveItem>().Over();
				break;
			case "out":
				Find(argument).GetComponent<VRInteractiveItem>().Out();
				break;
			case "click":
				Find(argument).GetComponent<VRInteractiveItem>().Click();
				break;
			case "fire":
				Input.Press("Fire1");
				break;
			case "back":
				Input.Press(KeyCode.Escape);
				break;
			case "ovr":
				// The name is matched with case ignored, so "dpadleft" gives DpadLeft. A name that
				// is not a member throws, and Main prints the error.
				OVRInput.Press((OVRInput.Button)Enum.Parse(typeof(OVRInput.Button), argument, true));
				break;
			case "enter":
			case "exit":
				GameObject named = Find(argument);
				// The named object is the trigger and the body is the player, unless the third
				// word is "cart". Scenes.Enter and Scenes.Exit take the trigger first and the body
				// second.
				GameObject body = Find(words.Length > 2 && words[2] == "cart" ? "Cart" : "Player");
				if (words[0] == "enter")
				{
					Scenes.Enter(named, body);
				}
				else
				{
					Scenes.Exit(named, body);
				}
				break;
			case "offtrack":
				// Clearing the cart's track is how this console stands for the cart running off
				// its track.
				Find("Cart").GetComponent<TrackCart>().CurrentTrack = null;
				break;
			case "player2":
				// The ID is parsed as an unsigned number. Scenes compares it with its own ID of
				// 1000 to decide which side connects and which side starts voice.
				Scenes.AddSecondPlayer(ulong.Parse(argument));
				break;
			case "peer":
				// The peer is the first remote player known to the P2P manager, so a second player
				// has to have joined first.
				ulong peer = PlatformManager.P2P.GetFirstRemotePlayer().ID;
				// Any argument other than "close" gives a timeout.
				Oculus.Platform.PlatformService.SetPeerState(peer, argument == "close" ? Oculus.Platform.Models.PeerConnectionState.Closed : Oculus.Platform.Models.PeerConnectionState.Timeout);
				break;
			case "state":
				PrintState();
				return;
			case "prefs":
				// Prints the price and allowed flag read back through PlayerConfiguration. It also
				// prints the raw preference stored under the SKU followed by "_ALLOWED", shown as
				// empty when the key is absent.
				Console.WriteLine(argument + ": price '" + PlayerConfiguration.GetProductPrice(argument) + "', allowed " + PlayerConfiguration.GetProductAllowed(argument) + " (saved as " + PlayerPrefs.GetString(argument + "_ALLOWED", "") + ")");
				return;
			default:
				Console.WriteLine(Help);
				return;
		}
		// Input applies to the next frames, so every command lets a few frames run.
		Scenes.Run(0.1f);
	}

	/// <summary>
	/// The check on gameObject uses Unity's bool conversion. A name still in Named whose object has
	/// been destroyed, such as one from a scene that is no longer loaded, fails the same way as an
	/// unknown name.
	/// </summary>
	static GameObject Find(string name)
	{
		GameObject gameObject;
		if (!Scenes.Named.TryGetValue(name, out gameObject) || !gameObject)
		{
			throw new ArgumentException("there is no " + name + " in this scene");
		}
		return gameObject;
	}

	static string Active(string name)
	{
		GameObject gameObject;
		// Gives "off" when the object or any of its parents is inactive, because activeInHierarchy
		// is used. Gives "none" when the name is unknown or its object is gone.
		return Scenes.Named.TryGetValue(name, out gameObject) && gameObject ? (gameObject.activeInHierarchy ? "on" : "off") : "none";
	}

	/// <summary>
	/// Each block of output is printed only when its objects exist. The camera and message box come
	/// first, then the menu chooser in the menu scene, then the player and scene objects during the
	/// ride, then the multiplayer section.
	/// </summary>
	static void PrintState()
	{
		GameController game = IController<GameController>.Instance;
		GameState state = game.StateMachine.GetCurrentState();
		Console.WriteLine("state " + state.State + (state.InTransition ? " (in transition)" : "") + ", " + game.SimulationType + ", time " + Time.time.ToString("0.00"));
		Console.WriteLine("screen fade alpha " + Scenes.FadeMaterial.color.a.ToString("0.00") + ", blink alpha " + Scenes.BlinkMaterial.color.a.ToString("0.00") + ", listener volume " + AudioListener.volume.ToString("0.00"));
		Camera camera = Camera.main;
		if (camera)
		{
			// When the camera has no parent, the null-conditional yields null and nothing is
			// printed after "under". Only layers with a positive cull distance are listed.
			Console.WriteLine("camera " + camera.name + " under " + camera.transform.parent?.name + ": culling mask " + camera.cullingMask + ", clear " + camera.clearFlags + ", far " + camera.farClipPlane + ", background " + camera.backgroundColor + ", cull distances " + string.Join(",", camera.layerCullDistances.Where(d => d > 0)));
		}
		Console.WriteLine("fog " + RenderSettings.fog + " " + RenderSettings.fogStartDistance.ToString("0.0") + "-" + RenderSettings.fogEndDistance.ToString("0.0") + " density " + RenderSettings.fogDensity.ToString("0.000") + ", skybox " + RenderSettings.skybox?.name);
		if (game.MessageBoxManager.MessageBox.activeSelf)
		{
			Console.WriteLine("message box: " + game.MessageBoxManager.MessageText.text);
		}
		ScenarioChooser chooser = UnityEngine.Object.FindObjectOfType<ScenarioChooser>();
		if (chooser)
		{
			Animator animator = chooser.GetComponent<Animator>();
			Console.WriteLine("menu: '" + chooser.Title.text + "' / '" + chooser.Subtitle.text + "', button " + chooser.PlayBuyButton.GetComponentInChildren<SpriteRenderer>().sprite?.name + ", shown: play " + animator.GetBool("PlayButtonShow") + " single " + animator.GetBool("SinglePlayerButtonShow") + " multi " + animator.GetBool("MultiPlayerButtonShow") + ", preview sound " + (chooser.AudioPreview.isPlaying ? chooser.AudioPreview.clip.name : "off"));
			foreach (TrackCart cart in UnityEngine.Object.FindObjectsOfType<TrackCart>())
			{
				Console.WriteLine("  " + cart.name + " at " + cart.transform.position + ", speed " + cart.GetVelocityOnTrack().magnitude.ToString("0.00"));
			}
			foreach (Scenario scenario in chooser.Scenarios)
			{
				Console.WriteLine("  scenario " + scenario.Name + ": free " + scenario.Free + ", allowed " + scenario.Allowed + ", soon " + scenario.Soon + ", price '" + scenario.Price + "'");
			}
		}
		Player player = UnityEngine.Object.FindObjectOfType<Player>();
		if (player)
		{
			Console.WriteLine("player at " + player.transform.position + ", playing " + player.Playing + ", timeline " + player.timeline.state + ", bars " + string.Join(",", player.CartAnimator.Triggers));
			Console.WriteLine("cart at " + player.cart.transform.position + " on " + (player.cart.CurrentTrack ? player.cart.CurrentTrack.name : "no track") + ", speed " + player.cart.GetVelocityOnTrack().magnitude.ToString("0.00") + ", enabled " + player.cart.enabled + ", jumping " + player.cart.IsJumping + ", constraints " + player.cart.GetComponent<Rigidbody>().constraints);
			// Forest, House, Church, Tower, Rocks, Birds, Camera, LooktAt and Lamp are all built
			// alongside Player when the ride scene is built, so these lookups find their keys. The
			// "/3" matches the three trees placed under Forest.
			Console.WriteLine("objects: bridge " + Active("Bridge") + ", lift track " + Active("Lift") + ", tutorial " + (UnityEngine.Object.FindObjectOfType<TutorialUI>() ? "shown" : "none") + ", trees rendered " + Scenes.Named["Forest"].GetComponentsInChildren<Renderer>().Count(r => r.enabled) + "/3");
			Console.WriteLine("LODs: house " + Scenes.Named["House"].GetComponent<LODGroup>().forcedLOD + ", church " + Scenes.Named["Church"].GetComponent<LODGroup>().forcedLOD + ", tower " + Scenes.Named["Tower"].GetComponent<LODGroup>().forcedLOD);
			Console.WriteLine("sounds: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<AudioSource>().Select(a => a.name + (a.isPlaying ? " playing" : " stopped") + " " + a.volume.ToString("0.00"))));
			Console.WriteLine("rocks kinematic " + Scenes.Named["Rocks"].GetComponent<Rigidbody>().isKinematic + ", birds timeline " + Scenes.Named["Birds"].GetComponent<PlayableDirector>().state + ", lens t " + Scenes.Named["Camera"].GetComponent<AQUAS_LensEffects>().t.ToString("0.00") + " rundown " + Scenes.Named["Camera"].GetComponent<AQUAS_LensEffects>().rundown + ", statue yaw " + Scenes.Named["LooktAt"].transform.eulerAngles.y.ToString("0") + ", lamp " + Scenes.Named["Lamp"].GetComponent<Light>().intensity.ToString("0.00") + ", sky thickness " + RenderSettings.skybox.GetFloat("_AtmosphereThickness").ToString("0.00"));
		}
		P2PManager p2p = PlatformManager.P2P;
		// The multiplayer section is printed while the game is set to multiplayer, and also while
		// any remote player is still known in single-player mode.
		if (game.SimulationType == SimulationType.MULTIPLAYER || p2p.RemotePlayers.Count > 0)
		{
			MatchmakingMessageBox box = UnityEngine.Object.FindObjectOfType<MatchmakingMessageBox>();
			Console.WriteLine("multiplayer: " + game.PlatformManager.CurrentState + ", remote players " + string.Join(",", p2p.RemotePlayers.Keys) + ", server " + (p2p.LocalPlayer != null && p2p.LocalPlayer.IsServer) + ", connected " + p2p.P2PConnected + ", timeout " + p2p.Timeouted + ", disconnected " + p2p.Disconnected + (box ? ", message '" + box.Message1.text + "'" : ""));
			foreach (OvrAvatar avatar in UnityEngine.Object.FindObjectsOfType<OvrAvatar>())
			{
				Oculus.Platform.VoipAudioSourceHiLevel voice = avatar.GetComponent<Oculus.Platform.VoipAudioSourceHiLevel>();
				Console.WriteLine("  avatar of " + avatar.oculusUserID + " under " + avatar.transform.parent?.name + ", recording " + avatar.RecordPackets + ", packets received " + avatar.ReceivedPackets + (voice ? ", voice playing " + voice.Playing : ""));
			}
			Console.WriteLine("  packets sent " + Oculus.Platform.PlatformService.SentPackets.Count);
		}
	}
}
