using System;
using UnityEngine;
using Oculus.Platform;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test boots the game afresh on the example's scenes, as the start does.
/// </summary>
public abstract class GameTest
{
	protected GameTest()
	{
		EngineHost.Reset();
		PlatformService.Reset();
		EngineHost.Echo = false;
		TriggerRenderer.listOfRenderList.Clear();
	}

	protected static GameController Game
	{
		get { return IController<GameController>.Instance; }
	}

	protected static GameStateEnum State
	{
		get { return Game.StateMachine.GetCurrentState().State; }
	}

	protected static ScenarioChooser Chooser
	{
		get { return UnityEngine.Object.FindObjectOfType<ScenarioChooser>(); }
	}

	protected static GameObject Named(string name)
	{
		return Scenes.Named[name];
	}

	protected static void Boot(bool oculus = true, bool debug = false, bool online = true)
	{
		Scenes.Boot(oculus, debug, online);
		Scenes.Run(1);
	}

	protected static void Click(string button, float wait = 0.1f)
	{
		Named(button).GetComponent<VRInteractiveItem>().Click();
		Scenes.Run(wait);
	}

	/// <summary>
	/// Clicks the right arrow that many times, each time until the cart has reached the stop point.
	/// </summary>
	protected static void ShowScenario(int clicks)
	{
		for (int i = 0; i < clicks; i++)
		{
			Click("right", 4);
		}
	}

	/// <summary>
	/// From boot to the loaded ride of the first scenario, alone or with others.
	/// </summary>
	protected static Player Load(bool oculus = true, string mode = "single")
	{
		Boot(oculus);
		ShowScenario(1);
		Click("play");
		if (oculus)
		{
			Click(mode);
		}
		Scenes.Run(4);
		return UnityEngine.Object.FindObjectOfType<Player>();
	}

	protected static void Press(KeyCode key, float wait = 0.2f)
	{
		Input.Press(key);
		Scenes.Run(wait);
	}

	protected static void Enter(string trigger, string body = "Player")
	{
		Scenes.Enter(Named(trigger), Named(body));
	}
}
