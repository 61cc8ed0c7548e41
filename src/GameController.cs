/*
 * Holds the managers and the state machine in one singleton. It starts in BootGame and forwards
 * state changes. Each frame it updates the current state unless that state is in transition. The
 * loaded VR device selects the Oculus or OpenVR UI manager, and that manager's back-to-menu check
 * runs every frame.
 */
using UnityEngine;
using UnityEngine.VR;

public class GameController : IController<GameController>
{
	public MessageBoxManager MessageBoxManager;
	public ScenarioManager ScenarioManager;
	public PlatformManager PlatformManager;
	public InAppPurchasedManager InAppPurchasedManager;
	public UIManagerOculus UIManagerOculus;
	public UIManagerOpenVR UIManagerOpenVR;
	public StateMachine StateMachine;
	public SimulationType SimulationType = SimulationType.SINGLEPLAYER;
	public int LastScenarioIndex = -1;

	public bool IsOculus
	{
		get
		{
			return VRSettings.loadedDeviceName == "Oculus";
		}
	}

	public UIManager UIManager
	{
		get
		{
			return IsOculus ? (UIManager)UIManagerOculus : UIManagerOpenVR;
		}
	}

	void Start()
	{
		StateMachine.ChangeState(GameStateEnum.BootGame);
	}

	public void ChangeState(GameStateEnum state)
	{
		StateMachine.ChangeState(state);
	}

	void Update()
	{
		if (!StateMachine.GetCurrentState().InTransition)
		{
			StateMachine.GetCurrentState().UpdateState();
		}
		UIManager.BackToMenu();
	}
}
