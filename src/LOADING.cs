/*
 * A state that sets the render scale of the chosen scenario, fades out for one second and waits
 * for its bundle to load. It then moves to LOADED unless a change is already pending.
 */
using System.Collections;
using UnityEngine.VR;

public class LOADING : GameState
{
	public override IEnumerator Enter(GameStateEnum OldState)
	{
		GameController game = IController<GameController>.Instance;
		Scenario scenario = game.ScenarioManager.CurrentScenarioToLoad;
		VRSettings.renderScale = scenario.RenderScale;
		yield return ScreenFade.Instance.FadeOut(1f);
		yield return StartCoroutine(scenario.LoadBundle(true));
		// A bundle that failed to load has already asked for the menu.
		if (!game.StateMachine.ChangePending)
		{
			game.ChangeState(GameStateEnum.LOADED);
		}
	}

	public override IEnumerator Exit(GameStateEnum NewState)
	{
		yield break;
	}

	public override void UpdateState()
	{
	}
}
