/*
 * Oculus-specific handlers for the menu, loaded and back-button stages of the game state machine.
 * In the menu, the D-pad steps the scenario chooser. On entering the loaded stage, single-player
 * shows the tutorial and camera and then waits for a button press to start play. Multiplayer
 * instead starts online play and shows a matchmaking box until the peer link connects or the mode
 * changes, then switches to playing by itself. BackToMenu turns a debounced back press into a quit
 * prompt, a matchmaking cancel or a return to the menu.
 */
using UnityEngine;
using System.Collections;

public class UIManagerOculus : UIManager
{
	/// <summary>
	/// Holds the Time.time of the last accepted back press.
	/// </summary>
	private float backButtonDebounce = 0;

	public override void EnterMenu()
	{
	}

	public override void UpdateMenu()
	{
		// Right and up both step forward; left and down both step back.
		if (OVRInput.GetDown(OVRInput.Button.DpadRight) || OVRInput.GetDown(OVRInput.Button.DpadUp))
		{
			IController<GameController>.Instance.ScenarioManager.Chooser.SelectNextScenario();
		}
		if (OVRInput.GetDown(OVRInput.Button.DpadLeft) || OVRInput.GetDown(OVRInput.Button.DpadDown))
		{
			IController<GameController>.Instance.ScenarioManager.Chooser.SelectPreviousScenario();
		}

		if (Input.GetButtonDown("Fire1") || OVRInput.GetDown(OVRInput.Button.One))
		{
			IController<GameController>.Instance.ScenarioManager.Chooser.PreviewIsVisible = false;
		}
	}

	public override void ExitMenu()
	{
	}

	public override IEnumerator EnterLoaded(Player player)
	{
		// Sets the headset's CPU and GPU levels before the loaded scene is shown.
		OVRManager.cpuLevel = 2;
		OVRManager.gpuLevel = 2;

		if (IController<GameController>.Instance.SimulationType == SimulationType.SINGLEPLAYER)
		{
			if (player)
			{
				if (Tutorial)
				{
					Instantiate(Tutorial, player.transform);
				}
				player.MainCamera.gameObject.SetActive(true);
			}

			yield return ScreenFade.Instance.FadeIn(1f);
		}
		else if (IController<GameController>.Instance.SimulationType == SimulationType.MULTIPLAYER)
		{
			PlatformManager.Instance.PlayOnline();
			player.MainCamera.gameObject.SetActive(true);
			GameObject messageBox = Instantiate(PlatformManager.Instance.MatchmakingMessageBoxPrefab, player.transform);

			yield return ScreenFade.Instance.FadeIn(0.5f);

			yield return StartCoroutine(WaitForMultiplayerConnect(messageBox.GetComponent<MatchmakingMessageBox>()));
			Debug.Log("P2PManager.P2PConnected = " + PlatformManager.Instance.P2PManager.P2PConnected);

			yield return ScreenFade.Instance.FadeOut(0.5f);

			Destroy(messageBox);


			// Checked again because the wait loop also ends when the mode changes away from
			// multiplayer, and in that case the avatars are not shown.
			if (IController<GameController>.Instance.SimulationType == SimulationType.MULTIPLAYER)
			{
				PlatformManager.Instance.AvatarManager.ShowAvatars();
			}

			// Connected
			yield return ScreenFade.Instance.FadeIn(1f);

			// Multiplayer switches to playing without any input; UpdateLoaded waits for a button
			// press only outside multiplayer.
			IController<GameController>.Instance.ChangeState(GameStateEnum.PLAYING);
		}
	}

	public override void UpdateLoaded()
	{
		if (IController<GameController>.Instance.SimulationType != SimulationType.MULTIPLAYER)
		{
			if (Input.GetButtonDown("Fire1") || OVRInput.GetDown(OVRInput.Button.One))
			{
				IController<GameController>.Instance.ChangeState(GameStateEnum.PLAYING);
			}
		}
	}

	public override void ExitLoaded()
	{
	}

	private IEnumerator WaitForMultiplayerConnect(MatchmakingMessageBox messageBox)
	{
		// Each flag lets its message be written only once; when several conditions hold in the
		// same frame, the text from the later check is the one left showing.
		bool status1Changed = false;
		bool status2Changed = false;
		bool status3Changed = false;

		// Polls every frame until the peers connect or the simulation type is no longer
		// multiplayer.
		while (!PlatformManager.Instance.P2PManager.P2PConnected && IController<GameController>.Instance.SimulationType == SimulationType.MULTIPLAYER)
		{
			if (!status1Changed && PlatformManager.Instance.CurrentState == PlatformManager.MatchState.WAITING_TO_SETUP_MATCH)
			{
				messageBox.Message1.text = Language.Get("PLAYER_FOUND");
				status1Changed = true;
			}
			if (!status2Changed && PlatformManager.Instance.P2PManager.Timeouted)
			{
				messageBox.Message1.text = Language.Get("PLAYER_TIMEOUT");
				status2Changed = true;
			}
			if (!status3Changed && PlatformManager.Instance.P2PManager.Disconnected)
			{
				messageBox.Message1.text = Language.Get("PLAYER_DISCONNECTED");
				status3Changed = true;
			}

			yield return null;
		}
	}

	public override void BackToMenu()
	{
		// Reacts on button release; the state machine's transition flag and a 0.5-second window
		// reject repeats, so presses at 10.0 and 10.3 seconds count once.
		if (Input.GetKeyUp(KeyCode.Escape) || OVRInput.GetUp(OVRInput.Button.Back) || OVRInput.GetUp(OVRInput.Button.Two))
		{
			if (IController<GameController>.Instance.StateMachine.GetCurrentState().InTransition || Time.time - backButtonDebounce < 0.5f)
			{
				return;
			}
			backButtonDebounce = Time.time;

			if (IController<GameController>.Instance.StateMachine.GetCurrentState().State == GameStateEnum.MENU)
			{
				ConfirmQuit();
			}
			else
			{
				// Back presses during loading are ignored.
				if (IController<GameController>.Instance.StateMachine.GetCurrentState().State != GameStateEnum.LOADING)
				{
					Debug.Log(string.Format("BackToMenu() {0}, {1}", IController<GameController>.Instance.SimulationType.ToString(), IController<GameController>.Instance.StateMachine.GetCurrentState().State.ToString()));
					// While a multiplayer match is still unconnected in the loaded stage, back
					// cancels matchmaking instead of going to the menu.
					if (IController<GameController>.Instance.SimulationType == SimulationType.MULTIPLAYER && !IController<GameController>.Instance.PlatformManager.P2PManager.P2PConnected &&
						IController<GameController>.Instance.StateMachine.GetCurrentState().State == GameStateEnum.LOADED)
					{
						IController<GameController>.Instance.PlatformManager.Cancel();
					}
					else
					{
						IController<GameController>.Instance.ChangeState(GameStateEnum.MENU);
					}
				}
			}
		}
	}

	private void ConfirmQuit()
	{
		if (IController<GameController>.Instance.StateMachine.GetCurrentState().InTransition)
		{
			return;
		}
		OVRManager.PlatformUIConfirmQuit();
	}
}
